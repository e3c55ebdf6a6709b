/*
 * Defines the hero record: name, class, level and experience settings, sprite and face, a
 * per-level stat table, starting equipment and a set of flags. binary_read and binary_write walk
 * the same field order, and LoadArray reads an int count followed by that many records with no
 * presence flags.
 */
using System.IO;
using Android.Runtime;

namespace RPG {
    using global::System;

    [Preserve(AllMembers = true)]
    public class Actor : IBinarizable {
        public int id = 0;
        public string name = "";
        public int class_id = 1;
        public int initial_level = 1;
        public int exp_basis = 25;
        public int exp_inflation = 35;
        public string character_name = "";
        public int character_index = 0;
        public string face_name = "";
        public int face_index = 0;
        /// <summary>
        /// Six stat values for each of 100 levels; the constructor addresses them in data as stat +
        /// 6 * level.
        /// </summary>
        public Table parameters = new Table(6, 100);
        public int weapon_id = 0;
        public int armor1_id = 0;
        public int armor2_id = 0;
        public int armor3_id = 0;
        public int armor4_id = 0;
        public bool two_swords_style = false;
        public bool fix_equipment = false;
        public bool auto_battle = false;
        public bool super_guard = false;
        public bool pharmacology = false;
        public bool critical_bonus = false;

        /// <summary>
        /// Fills a default growth curve using integer division. For level index 10 the six values
        /// are 400+500=900, 80+100=180, 15+50/4=27, 27 again, 20+50/2=45 and 45.
        /// </summary>
        public Actor() {
            for (int i = 0; i < 100; i++) {
                parameters.data[6 * i] = 400 + i * 50;
                parameters.data[1 + 6 * i] = 80 + i * 10;
                parameters.data[2 + 6 * i] = 15 + i * 5 / 4;
                parameters.data[3 + 6 * i] = 15 + i * 5 / 4;
                parameters.data[4 + 6 * i] = 20 + i * 5 / 2;
                parameters.data[5 + 6 * i] = 20 + i * 5 / 2;
            }
        }

        public Actor(BinaryReader br)
        {
            binary_read(br);
        }

        public void binary_read(BinaryReader br)
        {
            id = br.ReadInt32();

            name = br.ReadString();
            class_id = br.ReadInt32();
            initial_level = br.ReadInt32();
            exp_basis = br.ReadInt32();
            exp_inflation = br.ReadInt32();
            character_name = br.ReadString();
            character_index = br.ReadInt32();
            face_name = br.ReadString();
            face_index = br.ReadInt32();
            // Replaces the default curve with a table read from the stream at this position.
            parameters = new Table(br);
            weapon_id = br.ReadInt32();
            armor1_id = br.ReadInt32();
            armor2_id = br.ReadInt32();
            armor3_id = br.ReadInt32();
            armor4_id = br.ReadInt32();
            // Six flags follow as single bytes, the BinaryReader encoding for booleans, in the
            // order binary_write emits them.
            two_swords_style = br.ReadBoolean();
            fix_equipment = br.ReadBoolean();
            auto_battle = br.ReadBoolean();
            super_guard = br.ReadBoolean();
            pharmacology = br.ReadBoolean();
            critical_bonus = br.ReadBoolean();
        }

        /// <summary>
        /// Mirrors binary_read. The id is written first, so each record in a LoadArray stream
        /// starts with it.
        /// </summary>
        public void binary_write(BinaryWriter bw) {
            bw.Write(id);
            
            bw.Write(name);
            bw.Write(class_id);
            bw.Write(initial_level);
            bw.Write(exp_basis);
            bw.Write(exp_inflation);
            bw.Write(character_name);
            bw.Write(character_index);
            bw.Write(face_name);
            bw.Write(face_index);
            this.parameters.binary_write(bw);
            bw.Write(weapon_id);
            bw.Write(armor1_id);
            bw.Write(armor2_id);
            bw.Write(armor3_id);
            bw.Write(armor4_id);
            bw.Write(two_swords_style);
            bw.Write(fix_equipment);
            bw.Write(auto_battle);
            bw.Write(super_guard);
            bw.Write(pharmacology);
            bw.Write(critical_bonus);
        }
        
        /// <summary>
        /// Reads an int count, then that many records back to back; a count of zero yields an empty
        /// array.
        /// </summary>
        public static Actor[] LoadArray(BinaryReader br) {
            var n = br.ReadInt32();
            Actor[] re = new Actor[n];
            for (int i = 0; i < n; i++)
                re[i] = new Actor(br);
            return re;
        }
    }
}
