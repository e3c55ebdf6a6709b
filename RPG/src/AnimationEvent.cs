/*
 * Holds one timed event on a battle animation timeline. It has a type, start and end times, start
 * and end positions each tagged as absolute or relative, rotations, an animation index, a damage
 * multiplier, a target index and a two-value zoom. Events come from a row of text tokens, from
 * another event, from explicit values or from a binary stream. binary_write and binary_read move
 * the same fields in the same order. LoadArray reads a count and then a presence flag before each
 * event, leaving absent slots null. The state field is never stored, so a loaded event keeps its
 * Idle default.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace RPG
{
    /// <summary>
    /// A class to hold information about animation events. These occur while an animation is playing.
    /// </summary>
    [Serializable]
    public class AnimationEvent : IBinarizable
    {
        public string keyname;
        public string name;
        public float startTime;
        public float endTime;
        public EventState state = EventState.Idle;
        public EventType type;
        public RelativeTo startPosRelativeTo = RelativeTo.Absolute;
        public RelativeTo endPosRelativeTo = RelativeTo.Absolute;
        // start pos of the event
        public Vector3 startPos = Vector3.Zero;
        // end pos of the event - final position
        // Vector3.zero means nothing
        public Vector3 endPos = Vector3.Zero;
        public float startRot = 0;
        public float endRot = 0;
        public int animationIndex = 0;
        public float damageMultiplier = 1;
        public int targetIndex = 1;
        /// <summary>
        /// Defaults to a fresh two-element array per event. binary_write reads both elements, so
        /// any array assigned later must hold at least two.
        /// </summary>
        public int[] zoom = new int[] { 150, 150 };


        // create a new event
        public AnimationEvent(string name,
            float start,
            float end,
            EventType type,
            RelativeTo startPosRelativeTo,
            RelativeTo endPosRelativeTo,
            Vector3 startPos,
            Vector3 endPos,
            float startRot,
            float endRot,
            int animationIndex,
            float damageMultiplier,
            int targetIndex,
            int[] zoom)
        {
            this.name = name;
            this.startTime = start;
            this.endTime = end;
            this.type = type;
            this.startPosRelativeTo = startPosRelativeTo;
            this.endPosRelativeTo = endPosRelativeTo;
            this.startPos = startPos;
            this.endPos = endPos;
            this.startRot = startRot;
            this.endRot = endRot;
            this.animationIndex = animationIndex;
            this.damageMultiplier = damageMultiplier;
            this.targetIndex = targetIndex;
            this.zoom = zoom;
        }

        /// <summary>
        /// Copies field by field. The zoom array is shared rather than cloned, so changing an
        /// element through one event changes it in the other too.
        /// </summary>
        public AnimationEvent(AnimationEvent eve)
        {
            this.keyname = eve.keyname;
            this.name = eve.name;
            this.startTime = eve.startTime;
            this.endTime = eve.endTime;
            this.type = eve.type;
            this.startPosRelativeTo = eve.startPosRelativeTo;
            this.endPosRelativeTo = eve.endPosRelativeTo;
            this.startPos = eve.startPos;
            this.endPos = eve.endPos;
            this.startRot = eve.startRot;
            this.endRot = eve.endRot;
            this.animationIndex = eve.animationIndex;
            this.damageMultiplier = eve.damageMultiplier;
            this.targetIndex = eve.targetIndex;
            this.zoom = eve.zoom;
        }

        // paramterless constructor for ResourceCompiler
        public AnimationEvent() { }

        /// <summary>
        /// Consumes 19 tokens in a fixed order: keyname, name, start, duration, the two relative-to
        /// names, three start coordinates, three end coordinates, start and end rotation, animation
        /// index, damage multiplier, target index and two zoom values. Too few tokens makes Dequeue
        /// throw InvalidOperationException.
        /// </summary>
        public AnimationEvent(String[] values)
        {
            Queue<String> queue = new Queue<string>(values);
            keyname = queue.Dequeue();
            name = queue.Dequeue();
            // The type comes from the name token, matched case-insensitively against EventType; a
            // name that matches no member makes Enum.Parse throw ArgumentException.
            type = (EventType)Enum.Parse(typeof(EventType), name, true);
            startTime = floatParseOrNaN(queue.Dequeue())/60;
            // set the end time using duration
            endTime = startTime + floatParseOrNaN(queue.Dequeue()) / 60;
            startPosRelativeTo = (RelativeTo)Enum.Parse(typeof(RelativeTo), queue.Dequeue(), true);
            endPosRelativeTo = (RelativeTo)Enum.Parse(typeof(RelativeTo), queue.Dequeue(), true);
            float x, y, z;
            x = floatParseOrNaN(queue.Dequeue());
            y = floatParseOrNaN(queue.Dequeue());
            z = floatParseOrNaN(queue.Dequeue());
            startPos = new Vector3(x,y,z);
            x = floatParseOrNaN(queue.Dequeue());
            y = floatParseOrNaN(queue.Dequeue());
            z = floatParseOrNaN(queue.Dequeue());
            endPos = new Vector3(x,y,z);
            startRot = floatParseOrNaN(queue.Dequeue());
            endRot = floatParseOrNaN(queue.Dequeue());
            // Integer tokens use int.Parse and throw FormatException on bad text, unlike the float
            // tokens, which become NaN.
            animationIndex = int.Parse(queue.Dequeue());
            damageMultiplier = floatParseOrNaN(queue.Dequeue());
            targetIndex = int.Parse(queue.Dequeue());
            // Array initializer elements are evaluated left to right, so the first of the two
            // tokens becomes zoom[0].
            zoom = new int[] {int.Parse(queue.Dequeue()), int.Parse(queue.Dequeue()) };
        }

        /// <summary>
        /// Returns NaN for null or unparseable text. The invariant culture is used, so the decimal
        /// separator is '.' whatever the device setting.
        /// </summary>
        private float floatParseOrNaN(string v)
        {
            float result = 0f;

            if (!float.TryParse(v, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out result))
                result = float.NaN;
            return result;
        }

        /// <summary>
        /// writes an animationevent passed to it.
        /// these are really evnet commands bascially
        /// damages and moves are their types
        /// keyname is the animation that plays whne the character gets a command.
        /// </summary>
        /// <param name="bw"></param>
        public void binary_write(BinaryWriter bw)
        {
            // write the names
            bw.Write(keyname);
            // BinaryWriter throws on a null string, so keyname and name must be set before
            // writing; only the text-token and copy constructors and binary_read assign keyname.
            bw.Write(name);
            // write the types values are (MOVE,DAMAGE)
            bw.Write((int)type);
            // write the start and end times
            bw.Write(startTime);
            // Times are written as the already-scaled floats, so a read event does not divide by
            // 60 again.
            bw.Write(endTime);
            // write the position ralitive type
            // abslute is the position on the screen
            // relative is relative to the caracters current position
            bw.Write((int)startPosRelativeTo);
            // write the relative destination type (MOVE TYPES ONLY)
            // do nothing on damage type occurances
            bw.Write((int)endPosRelativeTo);
            // write the source x,y,z
            // z is probably never used unless you want the character to fly up under the map
            bw.Write(startPos.X);
            bw.Write(startPos.Y);
            bw.Write(startPos.Z);
            // dest x,y,z (z is probably unused in all cases)
            bw.Write(endPos.X);
            bw.Write(endPos.Y);
            bw.Write(endPos.Z);
            // write the start and end rotation values
            // rotation values are uhhh used for adjusting the angle the touhser is facing
            bw.Write(startRot);
            bw.Write(endRot);
            // index in the animatino thats currently playing (can be null "-1")
            bw.Write(animationIndex);
            // modifyer for the damage calculations used only in the relavent type
            bw.Write(damageMultiplier);
            // who the target of the event is in the battle.
            bw.Write(targetIndex);
            // how much zoom the camera will have when this timeline event occurs
            bw.Write(zoom[0]);
            // Exactly two zoom values are written, whatever the array's length.
            bw.Write(zoom[1]);
        }

        public void binary_read(BinaryReader br)
        {
            // read the name of the animation thats currently playing
            keyname = br.ReadString();
            // what is this event
            name = br.ReadString();
            // get the enum value for the type
            type = (EventType)br.ReadInt32();
            // start and end time
            startTime = br.ReadSingle();
            endTime = br.ReadSingle();
            // startpos ralitive type (not read in a vecotr type cause this is relative info test)
            startPosRelativeTo = (RelativeTo) br.ReadInt32();
            // end pos ralitve to (only used in moves)
            endPosRelativeTo = (RelativeTo) br.ReadInt32();
            // start pos x,y,z
            // load a vec3 with the data
            startPos = new Vector3(br.ReadSingle(), br.ReadSingle(), br.ReadSingle());
            // for any move eventsthe end position of the character's animation, null for others
            endPos = new Vector3(br.ReadSingle(), br.ReadSingle(), br.ReadSingle());
            // starting rotaiton and final rotation values
            startRot = br.ReadSingle();
            endRot = br.ReadSingle();
            // startign animaiton, init to "-1" otherwise, meaning dont check the timeline for an animatin
            // this is used as an identifier to say "play this animation at this point"
            animationIndex = br.ReadInt32();
            // what a damage event should be multiped by,possible skills down the line
            // this would be redundant as there is already a "times damage takne" variable
            damageMultiplier = br.ReadSingle();
            // who is being attacked or assisted by the effects. used in damage,status and (assisted moves)
            targetIndex = br.ReadInt32();
            // how much zoom
            zoom = new int[2];
            // A new array is always allocated, so a loaded event never shares zoom with another
            // event.
            zoom[0] = br.ReadInt32();
            zoom[1] = br.ReadInt32();
        }

        /// <summary>
        /// Example: a count of 2 followed by false, then true and an event, yields {null, event}.
        /// Each present event is built empty and then filled by binary_read.
        /// </summary>
        public static AnimationEvent[] LoadArray(BinaryReader br)
        {
            int l = br.ReadInt32();
            AnimationEvent[] events = new AnimationEvent[l];
            for (int i = 0; i < l; i++)
            {
                bool hasval = br.ReadBoolean();
                if (hasval)
                {
                    events[i] = new AnimationEvent();
                    events[i].binary_read(br);
                }
            }
            return events;
        }
    }
}
