/*
 * Carries an animation's setting and event list, taken from an AnimatiOne or left at defaults.
 */
using System.Collections.Generic;
using System.Xml.Serialization;


namespace RPG
{
    public class AnimatiOneS
    {
        public AnimationSetting setting;
        public List<AnimationEvent> events = new List<AnimationEvent>();
        public AnimatiOneS()
        {

        }

        /// <summary>
        /// The events list is shared with ani rather than duplicated, so edits through either
        /// object affect both.
        /// </summary>
        public AnimatiOneS(AnimatiOne ani)
        {
            events = ani.events;
            setting = ani.setting;

        }


    }
}
