/*
 * Describes one status effect as a flat run of fields: its display text, stat-change rates,
 * release rules, slip damage amounts and particle ids. LoadArray reads a count, then a presence
 * flag for each slot, followed by the record only when the flag is true, so absent slots stay null
 * in the returned array. binary_read and binary_write must walk the fields in the same order, and
 * each int array is carried as its length followed by its items. [Preserve] keeps every member
 * when the Android linker strips unused code.
 */
using System.IO;
using Android.Runtime;

namespace RPG
{
    [Preserve(AllMembers = true)]
    public class State : IBinarizable
    {
        /// <summary>
        /// Example: a count of 3 followed by true, record, false, true, record yields a three-slot
        /// array whose middle slot is null.
        /// </summary>
        public static State[] LoadArray(BinaryReader br)
        {
            int l = br.ReadInt32();
            State[] states = new State[l];
            for (int i = 0; i < l; i++)
            {
                bool hasval = br.ReadBoolean();
                if (hasval)
                    states[i] = new State(br);
            }
            return states;
        }

        public int id = 0;                      // 作業用 ID
        public string name = "";                    // 名前
        public int icon_index = 0;                // アイコン ID

        public int restriction = 0;               // 行動制限
        public int priority = 5;                  // 優先度
        public string loc_name = "";                // 解除条件文
        /// <summary>
        /// parameters, element_set and state_set start null, and binary_write reads their Length,
        /// so all three must be assigned before a State built with the parameterless constructor is
        /// written.
        /// </summary>
        public int[] parameters;             // 能力値変化率
        public int parameter_change = 0;          // 能力値変化係数 (%)
        public bool nonresistance = false;        // 必ずかかるフラグ
        public bool offset_by_opposite = false;   // 対抗ステート相殺フラグ
        public bool slip_damage = false;          // スリップダメージ有りフラグ
        public bool reduce_hit_ratio = false;     // 命中率低下フラグ
        public bool battle_only = true;          // 戦闘のみ解除フラグ
        public bool release_by_damage = false;    // ダメージで解除フラグ
        public int hold_turn = 0;                 // 最大保持ターン数
        public int auto_release_prob = 0;         // 解除ターンのランダム性 (%)
        public string message1 = "";                // 解除条件
        public string message2 = "";                // スキル用メッセージ (~が~)
        public string message3 = "";                // スキル用メッセージ (~は~)
        public string message4 = "";                // メッセージ (解除時)
        public int[] element_set;            // 有効属性セット
        public int[] state_set;              // 相殺ステートセット
        public string note = "";                    // メモ
        // スリップダメージ追加項目
        public int slip_damage_ratio = 0;         // 割合ダメージ (%)
        public int slip_damage_fixed = 0;         // 固定ダメージ
        public int slip_damage_ratio_mp = 0;      //消費
        public int slip_damage_fixed_mp = 0;      //消費

        public int particle_id=0;
        public int particle_generator_id = 0;

        public State()
        {

        }

        /// <summary>
        /// Used by LoadArray once the presence flag has been read; the reader must sit on the id
        /// field.
        /// </summary>
        public State(BinaryReader br)
        {
            binary_read(br);
        }

        public void binary_read(BinaryReader br)
        {
            id = br.ReadInt32();
            name = br.ReadString();
            icon_index = br.ReadInt32();
            restriction = br.ReadInt32();
            priority = br.ReadInt32();
            loc_name = br.ReadString();
            // Arrays are length-prefixed: a count of 2 followed by 10 and 20 gives parameters {10,
            // 20}, and a count of 0 gives an empty array rather than null.
            int l = br.ReadInt32();
            parameters = new int[l];
            for (int i = 0; i < l; i++)
                parameters[i] = br.ReadInt32();
            parameter_change = br.ReadInt32();
            nonresistance = br.ReadBoolean();
            offset_by_opposite = br.ReadBoolean();
            slip_damage = br.ReadBoolean();
            reduce_hit_ratio = br.ReadBoolean();
            battle_only = br.ReadBoolean();
            release_by_damage = br.ReadBoolean();
            hold_turn = br.ReadInt32();
            auto_release_prob = br.ReadInt32();
            message1 = br.ReadString();
            message2 = br.ReadString();
            message3 = br.ReadString();
            message4 = br.ReadString();
            element_set = new int[br.ReadInt32()];
            for (int i = 0; i < element_set.Length; i++)
                element_set[i] = br.ReadInt32();
            state_set = new int[br.ReadInt32()];
            for (int i = 0; i < state_set.Length; i++)
                state_set[i] = br.ReadInt32();
            note = br.ReadString();
            // The four slip-damage ints and the two particle ids come after note, so any new field
            // must be added at the same point in both methods or every later read shifts.
            slip_damage_ratio = br.ReadInt32();
            slip_damage_fixed = br.ReadInt32();
            slip_damage_ratio_mp = br.ReadInt32();
            slip_damage_fixed_mp = br.ReadInt32();

            this.particle_id = br.ReadInt32();
            this.particle_generator_id = br.ReadInt32();
        }

        /// <summary>
        /// Writes exactly what binary_read consumes. BinaryWriter throws on a null string, so name,
        /// loc_name, the four messages and note must not be null.
        /// </summary>
        public void binary_write(BinaryWriter bw)
        {
            bw.Write(id);
            bw.Write(name);
            bw.Write(icon_index);
            bw.Write(restriction);
            bw.Write(priority);
            bw.Write(loc_name);
            bw.Write(parameters.Length);
            for (int i = 0; i < parameters.Length; i++)
                bw.Write(parameters[i]);
            bw.Write(parameter_change);
            bw.Write(nonresistance);
            bw.Write(offset_by_opposite);
            bw.Write(slip_damage);
            bw.Write(reduce_hit_ratio);
            bw.Write(battle_only);
            bw.Write(release_by_damage);
            bw.Write(hold_turn);
            bw.Write(auto_release_prob);
            bw.Write(message1);
            bw.Write(message2);
            bw.Write(message3);
            bw.Write(message4);
            // foreach writes items in index order, matching the indexed loop in binary_read.
            bw.Write(element_set.Length);
            foreach (int i in element_set)
                bw.Write(i);
            bw.Write(state_set.Length);
            foreach (int i in state_set)
                bw.Write(i);
            bw.Write(note);

            bw.Write(slip_damage_ratio);
            bw.Write(slip_damage_fixed);
            bw.Write(slip_damage_ratio_mp);
            bw.Write(slip_damage_fixed_mp);

            bw.Write(this.particle_id);
            bw.Write(this.particle_generator_id);
        }
    }
}
