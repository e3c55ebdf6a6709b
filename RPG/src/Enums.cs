/*
 * Enumerations shared by the other files. Several are stored as plain integers (EventType and
 * RelativeTo by AnimationEvent, TouchMode by AccountPreferences), so each member's number is part
 * of saved data, and inserting a member before others changes what stored numbers mean.
 */
using System;

namespace RPG{
public enum AnimationType: Int32 {
		Spell,
		Attack,
		Throw,
		Ranged,
		Contact,
		Launch,
		Custom,
		Summon,
		Guard
	}
	/// <summary>
	/// Each member is a single bit, so values can be combined with | even without the Flags
	/// attribute.
	/// </summary>
	public enum SkillSpecialEffect: Int32 {
		None = 0x00,
		NoHate = 0x01,
		Hide = 0x02,
		Hunt = 0x04,
		Escape = 0x08,
		Counter = 0x10,
		Retarget = 0x20,
		Scan = 0x40,
		Mime = 0x80
	}
	public enum EventType: Int32 {
		Move,
		Stay,
		Return,
		EnableMirror,
		WeaponAttack,
		WeaponDisplay,
		WeaponThrow,
		Animation,
		Picture,
		DealDamage,
		FaceCamera,
		Shake,
		Jump,
		OnAllTargetParallel,
		OnAllTargetSerial,
		AnimationWave,
		AnimationExplosion,
		StartEvade,
		Trailing,
		RecPosition
	}

	public enum EventState: Int32 {
		Idle = 0,
		Running = 1,
		Terminated = 2
	}
	public enum RelativeTo: Int32 {
		Absolute,
		Hero,
		Target,
		Party,
		TargetParty,
		EveryBody
	}
	public enum ParticleGeneratorType: Int32 {
		Point,
		Null
	}
	public enum CrashPhase {
		None,
		Startup,
		GamePlay,
		Sleep
	}
	public enum TouchMode
	{
		OnScreen = 0,
		TwoFingers = 1,
		OneFinger = 2
	}
	[Serializable]
	public struct MapInfosArray {
		public MapInfo[] MapInfoArray;
	}
	[Flags]
	public enum Features : byte {
		None = 0,
		MenuBack = 1,
		FrameBufferScaling = 2,
		Lighting = 4,
		MaxiTiles = 8,
		/// <summary>
		/// 15 is 1|2|4|8, every feature bit at once.
		/// </summary>
		All = 15
	}
		


	[Flags]
	public enum InputMode
	{
		None = 0,
		Gamepad = 1,
		Keyboard = 2,
		Touch = 4,
		/// <summary>
		/// 7 is 1|2|4, all three input bits.
		/// </summary>
		All = 7
	}

}
