/*
 * Keeps registries of battle animation definitions and turns a clip name into a flat, ordered list
 * of animation events. init must run first: it fills one dictionary of single events by keyname
 * and one of clips by name. Parse strips an optional parenthesized integer suffix from the name,
 * looks the clip up, and GetList expands the clip's module names, recursing into nested clips and
 * adding single events, so the result holds only events. The New* factories build individual
 * AnimationEvent definitions in code and label them with a shared running counter. AnimatiOne
 * wraps the resulting list together with its parameters and a setting object.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using System.Linq;
using System.Text.RegularExpressions;

namespace RPG {
	/// <summary>
	/// Animation Events
	/// </summary>
	public class Animations {
        /// <summary>
        /// Shared by all factories and never reset. The factories that increment it give each event
        /// a distinct label such as "Move 3"; the others reuse the current value.
        /// </summary>
        static int progN=0;//progressive number
		/// <summary>
		/// Single events keyed by AnimationEvent.keyname; a later entry with the same key replaces
		/// an earlier one.
		/// </summary>
		public static Dictionary<string, AnimationEvent> DefElement;
		/// <summary>
		///  Precise animation delta-time
		/// </summary>
		const float dt = (1f / 60);// 0.01666f = 1/60 sec
		/// <summary>
		/// Clips keyed by BattleClip.name; GetList looks here before DefElement when it resolves
		/// module names.
		/// </summary>
		public static Dictionary<string, BattleClip> DefAanimation;
        /// <summary>
        /// Must run before Parse or GetList, which read both dictionaries. Null array entries are
        /// skipped, and each call replaces both dictionaries rather than adding to them.
        /// </summary>
        public static void init(AnimationEvent[] ae_input, BattleClip[] bc_input) {
			DefElement = new Dictionary<string, AnimationEvent>();
			for (int i = 0; i < ae_input.Length; i++)
				if (ae_input[i] != null)
					DefElement[ae_input[i].keyname] = ae_input[i];
			DefAanimation = new Dictionary<string, BattleClip>();
			for (int i = 0; i < bc_input.Length; i++)
				if (bc_input[i] != null)
					DefAanimation[bc_input[i].name] = bc_input[i];
		}

		#region Parse
		/// <summary>
		/// Parses the specified clip name.
		/// (see RPG.AnimationEvent)
		/// </summary>
		/// <param name="clipName">Animation clip name (like a method signature).</param>
		/// <returns>Complete animation (with paint elements) </returns>
		/// <seealso cref="RPG.AnimatiOne"/>
		public static AnimatiOne Parse(string clipName) {
			// Captures the first parenthesized run of digits, commas and semicolons. For example,
			// "Slash(3;5)" matches "(3;5)" at index 5, with group 1 "3;5".
			var match = Regex.Match(clipName, @"\(([\d,\;]+)\)");

			// Regex.Match returns a non-null Match even when nothing matches, so an empty Value is
			// what marks no match. Remove cuts from the opening parenthesis to the end of the
			// string, turning "Slash(3;5)" into "Slash".
			if (match != null && match.Value.Length > 0 )
				clipName = clipName.Remove(match.Index);

			// The dictionary indexer throws KeyNotFoundException for an unknown clip name.
			var battleClip = DefAanimation[clipName];
			
			AnimatiOne animation = new AnimatiOne(GetList(battleClip));

			// Splits group 1 on ';' or ',' and parses each piece, so "3;5" and "3,5" give {3, 5}.
			// Without a suffix, parameters stays null.
			if (match != null && match.Groups.Count > 1 && match.Groups[1].Value.Length > 0)
				animation.parameters = match.Groups[1].Value.Split(';', ',').Select(s => int.Parse(s)).ToArray();

			return animation;
		}

		/// <summary>
		/// Expands a clip depth-first in module order. A module naming another clip is replaced by
		/// that clip's whole expansion; a module naming a single event adds a new AnimationEvent
		/// built from its definition. Empty module names are ignored, a name found in neither
		/// dictionary throws MissingMemberException, and a name present in both resolves to the
		/// clip.
		/// </summary>
		private static List<AnimationEvent> GetList(BattleClip p) {
			List<AnimationEvent> list = new List<AnimationEvent>();
			for (int i = 0; i < p.modules.Length; i++) {
				if (p.modules[i].Length > 0)
					if (DefAanimation.ContainsKey(p.modules[i]))
						list.AddRange(GetList(DefAanimation[p.modules[i]]));
					else if (DefElement.ContainsKey(p.modules[i]))
						list.Add(new AnimationEvent(DefElement[p.modules[i]]));
					else throw new System.MissingMemberException(string.Format("Animation or Element \"{0}\" could not be found", p.modules[i]));
			}
			return list;

		}
		#endregion

		#region Objects


		/// <summary>
		/// Moves the sprite from [0] to [1] position in duration.
		/// </summary>
		/// <param name="start">TIme value in battle processor</param>
		/// <param name="duration">Duration the of of animation. (Duration of the animation)</param>
		/// <param name="startPos">The start position. in vectors </param>
		/// <param name="endPos">The end position. in vectors </param>
		/// <returns>AnimationEvent.move</returns>
		public static AnimationEvent NewMove(float start, float duration, RelativeTo startPosRelativeTo, RelativeTo endPosRelativeTo, Vector3 startPos, Vector3 endPos, float startRot, float endRot) {
			// Each event ends at start + duration; start 0.5 and duration 0.25 give an end time of
			// 0.75. The last argument is the zoom array, {100, 100} in most factories here.
			progN++;
			return new AnimationEvent("Move " +  progN , start, start + duration, EventType.Move, startPosRelativeTo, endPosRelativeTo, startPos, endPos, startRot, endRot, 0, 0, 1, new int[] { 100, 100 });
		}
        /// <summary>
        /// Same as the full overload, with both rotations fixed at 0.
        /// </summary>
        public static AnimationEvent NewMove(float start, float duration, RelativeTo startPosRelativeTo, RelativeTo endPosRelativeTo, Vector3 startPos, Vector3 endPos) {
            progN++;
            return new AnimationEvent("Move " + progN, start, start + duration, EventType.Move, startPosRelativeTo, endPosRelativeTo, startPos, endPos, 0f, 0f, 0, 0, 1, new int[] { 100, 100 });
        }
        /// <summary>
        /// Both positions are taken relative to the Hero, and rotation is 0.
        /// </summary>
        public static AnimationEvent NewMove(float start, float duration, Vector3 startPos, Vector3 endPos) {
            progN++;
            return new AnimationEvent("Move " + progN, start, start + duration, EventType.Move, RelativeTo.Hero, RelativeTo.Hero, startPos, endPos,  0f, 0f,  0, 0, 1, new int[] { 100, 100 }); }
        /// <summary>
        /// Starts at time 0, so duration is also the end time.
        /// </summary>
        public static AnimationEvent NewMove( float duration,Vector3 startPos, Vector3 endPos) {
            progN++;
            return new AnimationEvent("Move " + progN, 0f, duration, EventType.Move,  RelativeTo.Hero, RelativeTo.Hero, startPos, endPos, 0f, 0f, 0, 0, 1, new int[] { 100, 100 }); }

        /// <summary>
        /// Builds a zero-length event at time 0 that carries only its type. The counter is read
        /// without being advanced, so the "NAME" label repeats the last number issued.
        /// </summary>
        public static AnimationEvent NewOption(EventType type) {
			return new AnimationEvent("NAME " + progN, 0f, 0f, type, RelativeTo.Hero, RelativeTo.Hero, Vector3.Zero, Vector3.Zero, 0f, 0f, 0, 0, 0, new int[] { 100, 100 });
		}

		/// <summary>
		/// Delegates with index 0. The index fills the same argument that NewDamage uses for
		/// targetIndex and that most other factories set to 1.
		/// </summary>
		public static AnimationEvent NewReturn(float start, float duration) {
			return NewReturn(start, duration, 0);
		}
		public static AnimationEvent NewReturn(float start, float duration, int index) {
			progN++;
			return new AnimationEvent("Return " + progN, start, start + duration, EventType.Return, RelativeTo.Hero, RelativeTo.Hero, Vector3.Zero, Vector3.Zero, 0f, 0f, 0, 0, index, new int[] { 100, 100 });
		}

        /// <summary>
        /// Carries no positions or rotations, only the type and the time window.
        /// </summary>
        public static AnimationEvent NewMirror(float start, float duration)
        {
            progN++;
            return new AnimationEvent("Mirror " + progN, start, start + duration , EventType.EnableMirror, RelativeTo.Hero, RelativeTo.Hero, Vector3.Zero, Vector3.Zero, 0f, 0f, 0, 0, 1, new int[] { 100, 100 });
        }
		public static AnimationEvent NewFace(float start, float duration) {
			progN++;
			return new AnimationEvent("Face " + progN, start, start + duration, EventType.FaceCamera, RelativeTo.Hero, RelativeTo.Hero, Vector3.Zero, Vector3.Zero,  0f, 0f,  0, 0, 1, new int[] { 100, 100 });
		}


		public static AnimationEvent NewAttack(float start, float duration, Vector3 startPos, Vector3 endPos, float startRot, float endRot) {
			progN++;
			return new AnimationEvent("Attack " + progN, start, start + duration, EventType.WeaponAttack, RelativeTo.Hero, RelativeTo.Hero, startPos, endPos, startRot, endRot, 0, 0, 1, new int[] { 100, 100 });
		}
		public static AnimationEvent NewAttack(float start, float duration, Vector3 startPos, Vector3 endPos, float startRot, float endRot, int[] zoom) {
			progN++;
			return new AnimationEvent("Attack " + progN, start, start + duration, EventType.WeaponAttack, RelativeTo.Hero, RelativeTo.Hero, startPos, endPos, startRot, endRot, 0, 0, 1, zoom);
		}
		/// <summary>
		/// Uses fixed start and end offsets relative to the Hero; only the timing and rotation
		/// vary.
		/// </summary>
		public static AnimationEvent NewAttack(float start, float duration, float startRot, float endRot) {
			progN++;
			return new AnimationEvent("Attack " + progN, start, start + duration, EventType.WeaponAttack, RelativeTo.Hero, RelativeTo.Hero, new Vector3(12, -6, -5), new Vector3(24, 12, -5), startRot, endRot, 0, 0, 1, new int[] { 100, 100 });
		}
		/// <summary>
		/// Same as the fixed-offset NewAttack, but with its own pair of fixed offsets.
		/// </summary>
		public static AnimationEvent NewAttackBackStab(float start, float duration, float startRot, float endRot) {
			progN++;
			return new AnimationEvent("Attack " + progN, start, start + duration, EventType.WeaponAttack, RelativeTo.Hero, RelativeTo.Hero, new Vector3(10, 4, -16), new Vector3(16, 16, -16), startRot, endRot, 0, 0, 1, new int[] { 100, 100 });
		}

		/// <summary>
		/// Start and end share the same position and rotation. Zoom defaults to {-1, -1} here
		/// instead of {100, 100}.
		/// </summary>
		public static AnimationEvent NewWeaponDisplay(float start, float duration, Vector3 startPos, float startRot) {
			progN++;
			return new AnimationEvent("DisplayW " + progN, start, start + duration, EventType.WeaponDisplay, RelativeTo.Hero, RelativeTo.Hero, startPos, startPos, startRot, startRot, 0, 0, 1, new int[] { -1, -1 });
		}
		public static AnimationEvent NewWeaponDisplay(float start, float duration, Vector3 startPos, float startRot, int[] zoom) {
			progN++;
			return new AnimationEvent("DisplayW " + progN, start, start + duration, EventType.WeaponDisplay, RelativeTo.Hero, RelativeTo.Hero, startPos, startPos, startRot, startRot, 0, 0, 1, zoom);
		}
		
        /// <summary>
        /// Fills both positions and both rotations with float.NaN. NaN compares unequal to
        /// everything, itself included, so code reading these values must test them with
        /// float.IsNaN.
        /// </summary>
        public static AnimationEvent NewWeaponDisplay(float start, float duration) {
			progN++;
			return new AnimationEvent("DisplayW " + progN, start, start + duration, EventType.WeaponDisplay, RelativeTo.Hero, RelativeTo.Hero, new Vector3(float.NaN, float.NaN, float.NaN), new Vector3(float.NaN, float.NaN, float.NaN), float.NaN, float.NaN, 0, 0, 1, new int[] { -1, -1 });
		}




		/// <summary>
		/// trailIcon is stored negated in the argument NewDamage uses for damageMultiplier, so
		/// trailIcon 7 becomes -7. targetIndex takes the slot other factories fill with 1. This
		/// factory and the animation, damage, shake and stay factories do not advance progN.
		/// </summary>
		public static AnimationEvent NewWeaponThrow(float start, float duration, RelativeTo startPosRelativeTo, RelativeTo endPosRelativeTo, Vector3 startPos, Vector3 endPos, float startRot, float endRot, int animationIndex, int targetIndex, int[] zoom, int trailIcon) {
			return new AnimationEvent("ThrowW " + progN, start, start + duration, EventType.WeaponThrow, startPosRelativeTo, endPosRelativeTo, startPos, endPos, startRot, endRot, animationIndex, -trailIcon, targetIndex, zoom);
		}
		public static AnimationEvent NewWeaponThrow(float start, float duration, RelativeTo startPosRelativeTo, RelativeTo endPosRelativeTo, Vector3 startPos, Vector3 endPos, float startRot, float endRot, int animationIndex) {
			return new AnimationEvent("ThrowW " + progN, start, start + duration, EventType.WeaponThrow, startPosRelativeTo, endPosRelativeTo, startPos, endPos, startRot, endRot, animationIndex, 0, 1, new int[] { 100, 100 });
		}

		/// <summary>
		/// Both ends use startPosRelativeTo; the start rotation is startRot and the end rotation is
		/// 0. The next overload passes -1 as animationIndex.
		/// </summary>
		public static AnimationEvent NewAnimation(float start, float duration, RelativeTo startPosRelativeTo, Vector3 startPos, float startRot, int animationIndex) {
			return new AnimationEvent("Animation " + progN, start, start + duration, EventType.Animation, startPosRelativeTo, startPosRelativeTo, startPos, Vector3.Zero, startRot, 0, animationIndex, 0, 1, new int[] { 100, 100 });
		}
		public static AnimationEvent NewAnimation(float start, float duration, RelativeTo startPosRelativeTo, Vector3 startPos, float startRot) {
			return new AnimationEvent("Animation " + progN, start, start + duration, EventType.Animation, startPosRelativeTo, startPosRelativeTo, startPos, Vector3.Zero, startRot, 0, -1, 0, 1, new int[] { 100, 100 });
		}

		/// <summary>
		/// Always lasts 0.5, so a start of 1.0 ends at 1.5. The event runs from the Hero to the
		/// Target.
		/// </summary>
		public static AnimationEvent NewDamage(float start, RelativeTo startPosRelativeTo, float damageMultiplier, int targetIndex) {
			return new AnimationEvent("Damage " + progN, start, start + 0.5f, EventType.DealDamage, RelativeTo.Hero, RelativeTo.Target, Vector3.Zero, Vector3.Zero, 0, 0, -1, damageMultiplier, targetIndex, new int[] { 100, 100 });
		}

		/// <summary>
		/// Strength and speed are packed into X and Y of the start position, so strength 4 and
		/// speed 20 become (4, 20, 0).
		/// </summary>
		public static AnimationEvent NewShake(float start, float duration, float strenght, float speed) {
			return new AnimationEvent("Shake " + progN, start, start + duration, EventType.Shake, RelativeTo.Hero, RelativeTo.Target, new Vector3(strenght, speed, 0f), Vector3.Zero, 0, 0, -1, 0, 1, new int[] { 100, 100 });
		}
	
		/// <summary>
		/// Fixed window from 0 to 0.1 with no movement.
		/// </summary>
		public static AnimationEvent NewStay(){
            return new AnimationEvent("Stay " + progN, 0f, 0.1f, EventType.Stay, RelativeTo.Hero, RelativeTo.Hero, Vector3.Zero, Vector3.Zero, 0f, 0f, 0, 0, 1, new int[] { 100, 100 });
		}
		}
		#endregion
#region AnimatiOne
/// <summary>
/// Contains an animation and the options applied to each moment
/// </summary>
/// <seealso cref="RPG.AnimationEvent"/>
public class AnimatiOne {
	/// <summary>
	/// Flattened events in play order, as Parse produces them.
	/// </summary>
	public System.Collections.Generic.List<AnimationEvent> events = new List<AnimationEvent>();

	/// <summary>
	/// Integers from the clip name's parenthesized suffix; null when the name has none.
	/// </summary>
	public int[] parameters;
	public AnimationSetting setting;//Trans & Rot

	public AnimatiOne() {
		this.setting = new AnimationSetting();
		this.events = new List<AnimationEvent>();
	}

	/// <summary>
	/// Keeps the given list itself rather than a copy, so later changes to that list show up in the
	/// animation.
	/// </summary>
	public AnimatiOne(System.Collections.Generic.List<AnimationEvent> events) {
		this.events = events;
		this.setting = new AnimationSetting();
	}
}
public class AnimationSetting {
	/// <summary>
	/// Both start at 0 in every new AnimatiOne, because each constructor creates its own
	/// AnimationSetting.
	/// </summary>
	public int currentDistanceX = 0, currentDistanceY = 0;
	public AnimationSetting() {
	}
}
#endregion
}
