/*
 * Perk adds a rank level, an RP cost and a list of effects to BaseItem's fields, and reads and
 * writes them in binary after the base fields. Each effect is an EffectType code plus its own
 * integer parameters. The layout is rank_level, rp_cost, the effect count, then for each effect
 * its type, its parameter count and the parameters.
 */
using System;

namespace RPG{
public class Perk: BaseItem, IBinarizable {
	public Int32 rank_level;
	public Int32 rp_cost;


	public Perk.PerkEffect[] effects = new Perk.PerkEffect[0];

	public Perk() { }
	/// <summary>
	/// Reads the whole record at once, so the reader must be positioned at data in the layout
	/// binary_write produces.
	/// </summary>
	public Perk(global::System.IO.BinaryReader br) { binary_read(br); }
	public override void binary_read(global::System.IO.BinaryReader br)
	{
		base.binary_read(br);
		this.rank_level = br.ReadInt32();
		this.rp_cost = br.ReadInt32();
		Int32 n = br.ReadInt32();
		// The arrays are sized from the counts in the stream, so the five-entry default of
		// PerkEffect is replaced, and a count of zero gives an empty array.
		effects = new PerkEffect[n];
		for(Int32 i = 0; i<n;i++)
		{
			effects[i] = new PerkEffect(); 
			// The cast does no check, so a number outside 1 to 44 is kept as an unnamed EffectType
			// and written back unchanged.
			effects[i].type = (EffectType) br.ReadInt32();
			Int32 n2 = br.ReadInt32();
			effects[i].parameters= new Int32[n2];
			for( Int32 j = 0; j < n2; j++)
				effects[i].parameters[j] = br.ReadInt32();
		}
	}
	public override void binary_write(global::System.IO.BinaryWriter bw)
	{
		base.binary_write(bw);
		bw.Write(rank_level);
		bw.Write(rp_cost);
		Int32 n = effects.Length;
		bw.Write(n);
		for(Int32 i = 0; i<n;i++)
		{
			bw.Write((Int32)this.effects[i].type);
			// Each effect needs a non-null parameters array. Its length goes first so that
			// binary_read can size the array: two parameters are written as 2, then both values.
			Int32 n2 = effects[i].parameters.Length;
			bw.Write(n2);
			for(Int32 j = 0; j < n2; j++)
				bw.Write(effects[i].parameters[j]);
		}
	}

	public enum EffectType: Int32 {
		Resources = 1,
		IcreasedTheft = 2,
		CheaperSkills = 3,
		StrongerStates = 4,
		StartingTokens = 5,
		MorePerkResources = 6,
		StateImmunity = 7,
		RitornoDiFiamma = 8,
		SkillFailChance = 9,
		StartingSummon = 10,
		ResourceRecycling = 11,
		InitiativeBoost = 12,
		AnonimousClasses = 13,
		ElementChange = 14,
		DeathSkill = 15,
		ChainReaction = 16,
		StrongerStateRemovals = 17,
		StateChange = 18,
		PriceySkills = 19,
		IncreasedWeaknesses = 20,
		skillOnSkill = 21,
		SkillModifier = 22,
		SkillListById = 23,
		SkillListByQuery = 24,
		AlternativeCostumes = 25,
		PerkSubstitution = 26,
		CharModifier = 27,
		EnemyEquippedPower = 28,
		CopyPerk = 29,
		ResourceView = 30,
		ResourceBonus = 31,
		PerkEliminationWithCost = 32,
		SkillPreTurn = 33,
		EnemyResourceModifier = 34,
		NoPreview = 35,
		SummonsNotDead = 36,
		MPtoHP = 37,
		SleepAfterTouch = 38,
		FriendUpgrated = 39,
		UnknownPerks = 40,
		PerkEliminationWithMinorLevel = 41,
		CharUpgradeWithLowHP_or_MP = 42,
		PartyMemberLost = 43,
		CasterBleeding = 44
	}
	public class PerkEffect {		
		public EffectType type = Perk.EffectType.Resources;
		public Int32[] parameters = new Int32[5];

		public PerkEffect() { }
	}
}
}
