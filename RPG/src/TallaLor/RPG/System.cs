/*
 * Holds the game-wide settings record: title, party, name lists for elements, switches and
 * variables, vehicles, music cues, sound list, start position and the terms used in menus.
 * binary_read and binary_write walk the fields in exactly the same order, with every array written
 * as an int count followed by its entries. A field added to one method must be added at the same
 * position in the other, or every later field is misread. Vehicle and Terms follow the same rule
 * inside their own read constructors and binary_write methods.
 */
using System.IO;
using Android.Runtime;

namespace TallaLor.RPG {
    using global::System;

    /// <summary>
    /// Asks the Xamarin linker to keep every member of the class even when no direct reference to
    /// it is found.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class System : IBinarizable {
        /// <summary>
        /// Not part of the binary layout: neither binary_read nor binary_write touches it.
        /// </summary>
        public global::RPG.ShortTable[] passages;
        public string game_title = "";
        public int version_id = 0;
        /// <summary>
        /// Defaults hold only what a freshly built record needs; binary_read replaces each
        /// serialized array with one sized from the stream.
        /// </summary>
        public int[] party_members = new int[]{1};
        public string[] elements = new string[]{"", ""};
        public string[] switches = new string[]{"", ""};
        public string[] variables = new string[]{"", ""};
        public Vehicle boat = new Vehicle();
        public Vehicle ship = new Vehicle();
        public Vehicle airship = new Vehicle();
        /// <summary>
        /// The global:: prefix is needed because inside TallaLor.RPG a bare RPG would resolve to
        /// this namespace rather than the top-level RPG namespace holding the audio classes.
        /// </summary>
        public global::RPG.BGM title_bgm = new global::RPG.BGM();
        public global::RPG.BGM battle_bgm = new global::RPG.BGM();
        public global::RPG.ME battle_end_me = new global::RPG.ME();
        public global::RPG.ME gameover_me = new global::RPG.ME();
        /// <summary>
        /// Loading replaces this with an array sized by a count from the stream, so the 20 applies
        /// only to records built by the parameterless constructor, which fills each slot with a silent cue.
        /// </summary>
        public global::RPG.AudioFile[] sounds = new global::RPG.AudioFile[20];

        /// <summary>
        /// test_battlers is skipped by both serialization methods; only test_troop_id travels in
        /// the binary form.
        /// </summary>
        public TestBattler[] test_battlers = new TestBattler[1];
        public int test_troop_id = 1;

        public int start_map_id = 1;
        public int start_x = 0;
        public int start_y = 0;

        public Terms terms = new Terms();
        public string battler_name = "";
        public int battler_hue = 0;

        public int edit_map_id = 1;

        public System() {
            for (int i = 0; i < sounds.Length; i++)
                sounds[i] = new global::RPG.AudioFile();
        }

        public System(BinaryReader br) {
            binary_read(br);
        }

        /// <summary>
        /// Expects the stream positioned at the record's first field. Each count is read before its
        /// array is allocated, so a count of zero gives an empty array, not null.
        /// </summary>
        public void binary_read(BinaryReader br) {
            game_title = br.ReadString();
            version_id = br.ReadInt32();

            int n = br.ReadInt32();
            party_members = new int[n];
            for(int i = 0; i < n; i++) {
                party_members[i] = br.ReadInt32();
            }

            n = br.ReadInt32();
            elements = new string[n];
            for(int i = 0; i < n; i++) {
                elements[i] = br.ReadString();
            }

            n = br.ReadInt32();
            switches = new string[n];
            for(int i = 0; i < n; i++) {
                switches[i] = br.ReadString();
            }

            n = br.ReadInt32();
            variables = new string[n];
            for(int i = 0; i < n; i++) {
                variables[i] = br.ReadString();
            }
                            
            // Vehicles, music and sounds each consume their own fields from the same reader, so
            // their read order here must match the write order in binary_write.
            boat = new Vehicle(br);
            ship = new Vehicle(br);
            airship = new Vehicle(br);
            title_bgm = new global::RPG.BGM(br);
            battle_bgm = new global::RPG.BGM(br);
            battle_end_me = new global::RPG.ME(br);
            gameover_me = new global::RPG.ME(br);

            // Unlike the records loaded by Content_Load_Binary_D2, sound slots have no presence
            // flag, so every entry is read as a full name, volume and pitch.
            n = br.ReadInt32();
            sounds = new global::RPG.AudioFile[n];
            for(int i = 0; i < n; i++) {
                sounds[i] = new global::RPG.AudioFile(br);
            }

            test_troop_id = br.ReadInt32();

            start_map_id = br.ReadInt32();
            start_x = br.ReadInt32();
            start_y = br.ReadInt32();
            terms = new Terms(br);
            battler_name = br.ReadString();
            battler_hue = br.ReadInt32();
            edit_map_id = br.ReadInt32();
        }

        /// <summary>
        /// Writes the same sequence binary_read consumes; strings use BinaryWriter's
        /// length-prefixed form.
        /// </summary>
        public void binary_write(BinaryWriter bw) {
            int n = 0;

            bw.Write(game_title);
            bw.Write(version_id);

            n = party_members.Length;
            bw.Write(n);
            for (int i = 0; i < n; i++)
                bw.Write(party_members[i]);

            n = elements.Length;
            bw.Write(n);
            for (int i = 0; i < n; i++)
                bw.Write(elements[i]);

            n = switches.Length;
            bw.Write(n);
            for (int i = 0; i < n; i++)
                bw.Write(switches[i]);

            n = variables.Length;
            bw.Write(n);
            for (int i = 0; i < n; i++)
                bw.Write(variables[i]);
                
            boat.binary_write(bw);
            ship.binary_write(bw);
            airship.binary_write(bw);
            title_bgm.binary_write(bw);
            battle_bgm.binary_write(bw);
            battle_end_me.binary_write(bw);
            gameover_me.binary_write(bw);

            // Every slot is written with no presence flag, matching the unconditional read of each
            // entry.
            n = sounds.Length;
            bw.Write(n);
            for (int i = 0; i < sounds.Length; i++) {
                sounds[i].binary_write(bw);
            }
                
            bw.Write(test_troop_id);

            bw.Write(start_map_id);
            bw.Write(start_x);
            bw.Write(start_y);
            terms.binary_write(bw);
            bw.Write(battler_name);
            bw.Write(battler_hue);
            bw.Write(edit_map_id);
        }

        /// <summary>
        /// A vehicle's sprite, music and start position, stored as name, index, BGM and three ints.
        /// </summary>
        public class Vehicle {
            public string character_name = "";
            public int character_index = 0;
            public global::RPG.BGM bgm = new global::RPG.BGM();
            public int start_map_id = 0;
            public int start_x = 0;
            public int start_y = 0;

            /// <summary>
            /// Reads fields in the same order binary_write below writes them; the BGM constructor
            /// consumes its name, volume and pitch from the same reader.
            /// </summary>
            public Vehicle(BinaryReader br) {
                character_name = br.ReadString();
                character_index = br.ReadInt32();
                bgm = new global::RPG.BGM(br);
                start_map_id = br.ReadInt32();
                start_x = br.ReadInt32();
                start_y = br.ReadInt32();
            }

            public Vehicle() { }

            internal void binary_write(BinaryWriter bw) {
                bw.Write(character_name);
                bw.Write(character_index);
                bgm.binary_write(bw);
                bw.Write(start_map_id);
                bw.Write(start_x);
                bw.Write(start_y);
            }
        }

        /// <summary>
        /// The fields are private and never serialized, so values set here exist only in memory.
        /// </summary>
        public class TestBattler {
            int actor_id = 1;
            int level = 1;
            int weapon_id = 0;
            int armor1_id = 0;
            int armor2_id = 0;
            int armor3_id = 0;
            int armor4_id = 0;
        }

        /// <summary>
        /// Display strings for stats, equipment slots, commands and menus, 33 in total. They are
        /// stored as consecutive length-prefixed strings with no count.
        /// </summary>
        public class Terms {
            public string level = "";
            public string level_a = "";
            public string hp = "";
            public string hp_a = "";
            public string mp = "";
            public string mp_a = "";
            public string atk = "";
            public string def = "";
            public string spi = "";
            public string agi = "";
            public string weapon = "";
            public string armor1 = "";
            public string armor2 = "";
            public string armor3 = "";
            public string armor4 = "";
            public string weapon1 = "";
            public string weapon2 = "";
            public string attack = "";
            public string skill = "";
            public string guard = "";
            public string item = "";
            public string equip = "";
            public string status = "";
            public string save = "";
            public string game_end = "";
            public string fight = "";
            public string escape = "";
            public string new_game = "";
            /// <summary>
            /// The @ prefix lets the C# keyword continue serve as a field name.
            /// </summary>
            public string @continue = "";
            public string shutdown = "";
            public string to_title = "";
            public string cancel = "";
            public string gold = "";

            /// <summary>
            /// Reads each string in declaration order. A term inserted in the middle must be
            /// inserted at the same place in binary_write, or every later term shifts by one.
            /// </summary>
            public Terms (BinaryReader br ) {
                level = br.ReadString();
                level_a = br.ReadString();
                hp = br.ReadString();
                hp_a = br.ReadString();
                mp = br.ReadString();
                mp_a = br.ReadString();
                atk = br.ReadString();
                def = br.ReadString();
                spi = br.ReadString();
                agi = br.ReadString();
                weapon = br.ReadString();
                armor1 = br.ReadString();
                armor2 = br.ReadString();
                armor3 = br.ReadString();
                armor4 = br.ReadString();
                weapon1 = br.ReadString();
                weapon2 = br.ReadString();
                attack = br.ReadString();
                skill = br.ReadString();
                guard = br.ReadString();
                item = br.ReadString();
                equip = br.ReadString();
                status = br.ReadString();
                save = br.ReadString();
                game_end = br.ReadString();
                fight = br.ReadString();
                escape = br.ReadString();
                new_game = br.ReadString();
                @continue = br.ReadString();
                shutdown = br.ReadString();
                to_title = br.ReadString();
                cancel = br.ReadString();
                gold = br.ReadString();
            }

            public Terms() { }

            internal void binary_write(BinaryWriter bw) {
                bw.Write(level);
                bw.Write(level_a);
                bw.Write(hp);
                bw.Write(hp_a);
                bw.Write(mp);
                bw.Write(mp_a);
                bw.Write(atk);
                bw.Write(def);
                bw.Write(spi);
                bw.Write(agi);
                bw.Write(weapon);
                bw.Write(armor1);
                bw.Write(armor2);
                bw.Write(armor3);
                bw.Write(armor4);
                bw.Write(weapon1);
                bw.Write(weapon2);
                bw.Write(attack);
                bw.Write(skill);
                bw.Write(guard);
                bw.Write(item);
                bw.Write(equip);
                bw.Write(status);
                bw.Write(save);
                bw.Write(game_end);
                bw.Write(fight);
                bw.Write(escape);
                bw.Write(new_game);
                bw.Write(@continue);
                bw.Write(shutdown);
                bw.Write(to_title);
                bw.Write(cancel);
                bw.Write(gold);
            }
        }
    }
}
