/*
 * Holds one enemy definition and moves it to and from a flat binary stream. binary_read and
 * binary_write walk the same field order, and the nested DropItem and Action records, the element
 * Table and the state array are written inline where they occur. LoadArray reads a count and then
 * a presence flag per slot. binary_clone reuses the write/read pair through a memory stream to
 * build an independent copy. The level value has no slot of its own in the stream; it is carried
 * as an extra tag string and split back out while reading.
 */
using System.Collections.Generic;
using System.IO;
using System;

namespace RPG
{
    public class Enemy : IBinarizable
    {
        public int id = 0;
        public string name = "";
        public string battler_name = "";
        public string loc_name = "";
        public int battler_hue = 0;
        public int might = 1;
        public int luck = 1;
        public int charisma = 1;
        public int skill = 1;
        public int health = 1;
        public int constitution = 1;
        public int reflex = 1;
        public int agility = 1;
        public int exp = 0;
        public int gold = 0;
        public DropItem[] drop_items = new DropItem[0];
        public bool nomana = false;
        public bool levitate = false;
        public bool has_critical = false;
        public Table element_ranks = new Table(1);
        /// <summary>
        /// Empty on a freshly constructed Enemy until binary_read assigns it.
        /// </summary>
        public int[] state_resists = new int[0];
        /// <summary>
        /// A default Enemy holds one default action, since binary_write calls binary_write on every
        /// slot.
        /// </summary>
        public Action[] actions = new Action[] { new Action() };
        public string note = "";
        public int weapon = -1;
        public bool hiddenHp;
        public int priority;
        public List<string> tags = new List<string>();
        /// <summary>
        /// Stored in the stream only as a tag of the form LvL:n, so only its whole part survives a
        /// write and read.
        /// </summary>
        public float level;

        public Enemy()
        {
        }

        public Enemy(BinaryReader br)
        {
            binary_read(br);
        }

        public void binary_read(BinaryReader br)
        {
            id = br.ReadInt32();
            // An id above 999 acts as a marker: the real id follows in the next Int32, and one
            // more Int32 is read and dropped. binary_write always writes id as a single Int32.
            if (id > 999)
            {
                id = br.ReadInt32();
                br.ReadInt32();
            }
            name = br.ReadString();
            loc_name = br.ReadString();
            battler_name = br.ReadString();
            battler_hue = br.ReadInt32();
            might = br.ReadInt32();
            luck = br.ReadInt32();
            charisma = br.ReadInt32();
            skill = br.ReadInt32();
            health = br.ReadInt32();
            constitution = br.ReadInt32();
            reflex = br.ReadInt32();
            agility = br.ReadInt32();
            exp = br.ReadInt32();
            gold = br.ReadInt32();
            // Count-prefixed; each DropItem constructor consumes exactly five Int32 values.
            drop_items = new DropItem[br.ReadInt32()];
            for (int i = 0; i < drop_items.Length; i++)
                drop_items[i] = new DropItem(br);
            nomana = br.ReadBoolean();
            levitate = br.ReadBoolean();
            has_critical = br.ReadBoolean();
            element_ranks = new Table(br);
            // ReadArrayInt32 has to consume exactly what the int[] binary_write call in
            // binary_write produced, because every field after it is read by position.
            state_resists = br.ReadArrayInt32();
            int length = br.ReadInt32();
            actions = new Action[length];
            for (int i = 0; i < length; i++)
                actions[i] = new Action(br);
            note = br.ReadString();

            weapon = br.ReadInt32();
            hiddenHp = br.ReadBoolean();
            priority = br.ReadInt32();
            // The count includes the level entry that binary_write appends after the real tags.
            length = br.ReadInt32();
            tags = new List<string>(length);
            for (int i = 0; i < length; i++)
            {
                string t = br.ReadString();
                // A string starting with LvL: sets level from the text after the four-character
                // prefix instead of joining tags, and TryParse leaves level at 0 when that text is
                // not a number. Example: count 3 with boss, LvL:4, fly gives tags [boss, fly] and
                // level 4.
                if (t.StartsWith("LvL:"))
                    float.TryParse(t.Substring(4), out level);
                else
                    tags.Add(t);
            }
        }

        public void binary_write(BinaryWriter bw)
        {
            bw.Write(id);
            bw.Write(name);
            bw.Write(loc_name);
            bw.Write(battler_name);
            bw.Write(battler_hue);
            bw.Write(might);
            bw.Write(luck);
            bw.Write(charisma);
            bw.Write(skill);
            bw.Write(health);
            bw.Write(constitution);
            bw.Write(reflex);
            bw.Write(agility);
            bw.Write(exp);
            bw.Write(gold);
            bw.Write(drop_items.Length);
            for (int i = 0; i < drop_items.Length; i++)
                drop_items[i].binary_write(bw);
            bw.Write(nomana);
            bw.Write(levitate);
            bw.Write(has_critical);
            element_ranks.binary_write(bw);
            state_resists.binary_write(bw);
            int length = actions.Length;
            bw.Write(length);
            for (int i = 0; i < length; i++)
                actions[i].binary_write(bw);
            bw.Write(note);

            bw.Write(weapon);
            bw.Write(hiddenHp);
            bw.Write(priority);
            length = tags.Count;
            // One more than tags.Count, to cover the LvL: entry written after the loop.
            bw.Write(length + 1);
            for (int i = 0; i < length; i++)
                bw.Write(tags[i]);
            // The cast truncates toward zero, so a level of 2.9 is written as LvL:2 and reads back
            // as 2.
            bw.Write("LvL:" + (int)level);
        }

        /// <summary>
        /// Each entry is preceded by a Boolean. A false flag leaves that slot null and reads
        /// nothing more, so callers get null elements there. A count of 0 yields an empty array.
        /// </summary>
        public static Enemy[] LoadArray(BinaryReader br)
        {
            int length = br.ReadInt32();
            Enemy[] result = new Enemy[length];
            for (int i = 0; i < length; i++)
            {
                if (br.ReadBoolean())
                    result[i] = new Enemy(br);
            }
            return result;
        }

        /// <summary>
        /// Round-trips through binary_write and binary_read, so the copy owns fresh arrays, a fresh
        /// list, and new Action and DropItem instances. Anything the format drops is dropped here
        /// too, such as the fractional part of level.
        /// </summary>
        public Enemy binary_clone()
        {
            using (MemoryStream memoryStream = new MemoryStream())
            {
                BinaryWriter writer = new BinaryWriter(memoryStream);
                binary_write(writer);
                // Flush pushes any buffered bytes into the stream, and the rewind then lets the
                // reader start at the first byte that was written.
                writer.Flush();
                memoryStream.Position = 0;

                BinaryReader reader = new BinaryReader(memoryStream);
                Enemy e = new Enemy();
                e.binary_read(reader);
                return e;
            }
        }

        #region SubClasses
        /// <summary>
        /// One entry in the enemy's battle action list. Its ten Int32 fields are stored in
        /// declaration order by both binary_read and binary_write.
        /// </summary>
        public class Action : IBinarizable
        {
            public int kind = 0;
            public int basic = 0;
            public int skill_id = 1;
            public int condition_type = 0;
            public int condition_param1 = 0;
            public int condition_param2 = 100;

            public int condition_type_Target = 0;
            public int condition_param1_Target = 0;
            public int condition_param2_Target = 100;
            public int rating = 5;

            public Action()
            {
            }

            public Action(BinaryReader br)
            {
                binary_read(br);
            }

            public void binary_read(BinaryReader br)
            {
                kind = br.ReadInt32();
                basic = br.ReadInt32();
                skill_id = br.ReadInt32();
                condition_type = br.ReadInt32();
                condition_param1 = br.ReadInt32();
                condition_param2 = br.ReadInt32();
                condition_type_Target = br.ReadInt32();
                condition_param1_Target = br.ReadInt32();
                condition_param2_Target = br.ReadInt32();
                rating = br.ReadInt32();
            }

            public void binary_write(BinaryWriter bw)
            {
                bw.Write(kind);
                bw.Write(basic);
                bw.Write(skill_id);
                bw.Write(condition_type);
                bw.Write(condition_param1);
                bw.Write(condition_param2);
                bw.Write(condition_type_Target);
                bw.Write(condition_param1_Target);
                bw.Write(condition_param2_Target);
                bw.Write(rating);
            }

            /// <summary>
            /// kind 1 marks a skill action that uses skill_id; any other kind is shown through
            /// basic in ToString.
            /// </summary>
            public bool skill { get { return kind == 1; } }

            /// <summary>
            /// Every field is an int, so MemberwiseClone gives a fully independent copy.
            /// </summary>
            public Action clone()
            {
                return (Action)MemberwiseClone();
            }

            /// <summary>
            /// Example: rating 5, kind 1, skill_id 3 and the default conditions give rate 5 do
            /// Skill(3) if (0,0,100|0,0,100).
            /// </summary>
            public override string ToString()
            {
                string t = "Basic(" + basic + ")";
                if (skill)
                    t = "Skill(" + skill_id + ")";
                return string.Format("rate {7} do {6} if ({0},{1},{2}|{3},{4},{5})", condition_type, condition_param1, condition_param2
                                                        , condition_type_Target, condition_param1_Target, condition_param2_Target, t, rating);
            }
        }

        /// <summary>
        /// A drop entry serialized as five Int32 values. The reading constructor and binary_write
        /// must keep the same order.
        /// </summary>
        public class DropItem
        {
            public int kind = 0;
            public int item_id = 1;
            public int times_item = 1;
            public int chance = 100;
            public int times_chance = 1;

            public DropItem()
            {
            }
            public DropItem(BinaryReader br)
            {
                kind = br.ReadInt32();
                item_id = br.ReadInt32();
                times_item = br.ReadInt32();
                chance = br.ReadInt32();
                times_chance = br.ReadInt32();
            }
            internal void binary_write(BinaryWriter bw)
            {
                bw.Write(kind);
                bw.Write(item_id);
                bw.Write(times_item);
                bw.Write(chance);
                bw.Write(times_chance);
            }
        }
        #endregion
    }
}
