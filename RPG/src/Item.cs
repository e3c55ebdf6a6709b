/*
 * Defines items that can be used in battle or from the menu. UsableItem adds targeting, timing,
 * damage and state data on top of BaseItem, and Item adds price, recovery and stat-change data on
 * top of that. Serialization is layered: each override writes or reads its base class's part first
 * and then its own fields, so the byte order is always base part, then UsableItem, then Item. The
 * targeting properties all come from the single scope code, and battle_ok and menu_ok come from
 * the occasion code, each by a lookup in a fixed set of values.
 */
using System.IO;
using System.Linq;

namespace RPG
{
    public class UsableItem : BaseItem, IBinarizable
    {
        // Usable Items
        public int rage_all = 0;
        public int rage_target = 0;

        //Base
        public int scope = 0;
        /// <summary>
        /// Sets where the item can be used: 0 allows both battle and menu, 1 allows battle only, 2
        /// allows menu only, and any other value allows neither.
        /// </summary>
        public int occasion = 0;
        public int speed = 0;
        public int animation_id = 0;
        public int common_event_id = 0;

        //Damage
        public int base_damage = 0;
        public float variance = 20f;
        public float atk_f = 0f;
        public bool physical_attack = false;
        public bool damage_to_mp = false;
        public bool absorb_damage = false;
        public bool ignore_defense = false;
        /// <summary>
        /// element_set and the two state sets start empty, since binary_write reads their Length.
        /// </summary>
        public int[] element_set = new int[0];
        public int[] plus_state_set = new int[0];
        public int[] minus_state_set = new int[0];

        //Trigger
        public int stun = 0;

        public UsableItem()
        {
        }

        public UsableItem(BinaryReader br)
        {
            binary_read(br);
        }

        /// <summary>
        /// Each targeting property tests scope against its own set, so one code can satisfy several
        /// of them. Scope 3 is for_opponent, for_one, dual and need_selection. Scope 17 is
        /// for_friend, for_friend_summon and for_all_summons, but not for_one.
        /// </summary>
        static int[] for_opponent_array = new int[] { 1, 2, 3, 4, 5, 6 };
        public bool for_opponent { get { return for_opponent_array.Contains(scope); } }

        static int[] for_friend_array = new int[] { 7, 8, 9, 10, 11 ,16,17};
        public bool for_friend { get { return for_friend_array.Contains(scope); } }

        static int[] for_dead_friend_array = new int[] { 9, 10 };
        public bool for_dead_friend { get { return for_dead_friend_array.Contains(scope); } }

        /// <summary>
        /// Scope 11 is also in for_friend_array and for_one_array, so a self-targeted item also
        /// counts as a single friendly target.
        /// </summary>
        public bool for_user { get { return 11 == scope; } }
        public bool is_summon { get { return 15 == scope; } }

        static int[] for_one_array = new int[] { 1, 3, 4, 7, 9, 11,16 };
        public bool for_one { get { return for_one_array.Contains(scope); } }

        /// <summary>
        /// Scopes 5 and 6 also belong to for_opponent and for_random, so for_two and for_three
        /// describe random picks among opponents.
        /// </summary>
        public bool for_two { get { return 5 == scope; } }

        public bool for_three { get { return scope == 6; } }

        static int[] for_random_array = new int[] { 4, 5, 6 };
        public bool for_random { get { return for_random_array.Contains(scope); } }

        static int[] for_all_array = new int[] { 2, 8, 10 };
        public bool for_all { get { return for_all_array.Contains(scope); } }

        public bool dual { get { return scope == 3; } }

        /// <summary>
        /// Only scopes whose target is picked directly (1, 3, 7, 9, 16) need selection; the random,
        /// all-target, self and dead-all scopes do not.
        /// </summary>
        static int[] need_selection_array = new int[] { 1, 3, 7, 9,16 };
        public bool need_selection { get { return 
                    need_selection_array.Contains(scope); } }

        static int[] battle_ok_array = new int[] { 0, 1 };
        public bool battle_ok { get { return battle_ok_array.Contains(occasion); } }

        static int[] menu_ok_array = new int[] { 0, 2 };
        public bool menu_ok { get { return menu_ok_array.Contains(occasion); } }

        /// <summary>
        /// Scope 16 targets one summon and 17 targets all summons. Both also count as for_friend.
        /// </summary>
        public bool for_friend_summon { get { return scope == 16 || scope == 17; } }
        public bool for_all_summons { get { return scope == 17; } }

        public override void binary_write(BinaryWriter bw)
        {
            // Base fields go first. binary_read calls base.binary_read at the same point, which
            // keeps the two sequences aligned.
            base.binary_write(bw);
            bw.Write(rage_all);
            bw.Write(rage_target);
            bw.Write(scope);
            bw.Write(occasion);
            bw.Write(speed);
            bw.Write(animation_id);
            bw.Write(common_event_id);
            bw.Write(base_damage);
            bw.Write(variance);
            bw.Write(atk_f);
            bw.Write(physical_attack);
            bw.Write(damage_to_mp);
            bw.Write(absorb_damage);
            bw.Write(ignore_defense);
            // Each int array is written as its length followed by its elements, so an empty array
            // writes only the count 0.
            int length = element_set.Length;
            bw.Write(length);
            for (int i = 0; i < length; i++)
                bw.Write(element_set[i]);
            length = plus_state_set.Length;
            bw.Write(length);
            for (int i = 0; i < length; i++)
                bw.Write(plus_state_set[i]);
            length = minus_state_set.Length;
            bw.Write(length);
            for (int i = 0; i < length; i++)
                bw.Write(minus_state_set[i]);
            bw.Write(stun);
        }

        public override void binary_read(BinaryReader br)
        {
            base.binary_read(br);
            rage_all = br.ReadInt32();
            rage_target = br.ReadInt32();
            scope = br.ReadInt32();
            occasion = br.ReadInt32();
            speed = br.ReadInt32();
            animation_id = br.ReadInt32();
            common_event_id = br.ReadInt32();
            base_damage = br.ReadInt32();
            variance = br.ReadSingle();
            atk_f = br.ReadSingle();
            physical_attack = br.ReadBoolean();
            damage_to_mp = br.ReadBoolean();
            absorb_damage = br.ReadBoolean();
            ignore_defense = br.ReadBoolean();
            int length;
            length = br.ReadInt32();
            element_set = new int[length];
            for (int i = 0; i < length; i++)
                element_set[i] = br.ReadInt32();
            length = br.ReadInt32();
            plus_state_set = new int[length];
            for (int i = 0; i < length; i++)
                plus_state_set[i] = br.ReadInt32();
            length = br.ReadInt32();
            minus_state_set = new int[length];
            for (int i = 0; i < length; i++)
                minus_state_set[i] = br.ReadInt32();
            stun = br.ReadInt32();
        }
    }

    public class Item : UsableItem, IBinarizable
    {
        public int price = 0;
        public bool consumable = true;
        public int hp_recovery_rate = 0;
        public int hp_recovery = 0;
        public int mp_recovery_rate = 0;
        public int mp_recovery = 0;
        public int parameter_type = 0;
        public int parameter_points = 0;
        public int unlocks = -1;
        public bool isRation = false;
        public AnimationType animation_type = AnimationType.Throw;
        public int item_max_change_id = -1;
        public int item_max_change_count = 0;

        public Item()
        {
            // Makes a new item a single friendly target that needs selection (scope 7 is in
            // for_friend, for_one and need_selection).
            scope = 7;
            price = 0;
            consumable = true;
            hp_recovery_rate = 0;
            hp_recovery = 0;
            mp_recovery_rate = 0;
            mp_recovery = 0;
            parameter_type = 0;
            parameter_points = 0;
        }

        #region Binary
        public override void binary_write(BinaryWriter bw)
        {
            // The write order differs from the declaration order: isRation comes before
            // animation_type and unlocks. binary_read follows this written order.
            base.binary_write(bw);
            bw.Write(price);
            bw.Write(consumable);
            bw.Write(hp_recovery_rate);
            bw.Write(hp_recovery);
            bw.Write(mp_recovery_rate);
            bw.Write(mp_recovery);
            bw.Write(parameter_type);
            bw.Write(parameter_points);
            bw.Write(isRation);
            // The enum is stored as its Int32 value and cast back from Int32 on read.
            bw.Write((int)animation_type);
            bw.Write(unlocks);
            bw.Write(item_max_change_id);
            bw.Write(item_max_change_count);
        }

        /// <summary>
        /// Does not chain to Item(), so scope is not set to 7 here. binary_read then fills every
        /// field from the stream, including scope.
        /// </summary>
        public Item(BinaryReader br)
        {
            binary_read(br);
        }

        public override void binary_read(BinaryReader br)
        {
            base.binary_read(br);
            price = br.ReadInt32();
            consumable = br.ReadBoolean();
            hp_recovery_rate = br.ReadInt32();
            hp_recovery = br.ReadInt32();
            mp_recovery_rate = br.ReadInt32();
            mp_recovery = br.ReadInt32();
            parameter_type = br.ReadInt32();
            parameter_points = br.ReadInt32();
            isRation = br.ReadBoolean();
            animation_type = (AnimationType)br.ReadInt32();
            unlocks = br.ReadInt32();
            item_max_change_id = br.ReadInt32();
            item_max_change_count = br.ReadInt32();
        }

        /// <summary>
        /// Unlike Enemy.LoadArray there is no per-slot flag: every slot is read, so the array
        /// contains no null entries.
        /// </summary>
        public static Item[] LoadArray(BinaryReader br)
        {
            int length = br.ReadInt32();
            Item[] result = new Item[length];
            for (int i = 0; i < length; i++)
            {
                result[i] = new Item(br);
            }
            return result;
        }
        #endregion
    }
}
