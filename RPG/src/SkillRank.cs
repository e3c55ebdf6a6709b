/*
 * Holds one rank of a skill's costs and effects, built either from a queue of text fields or from
 * a binary stream. The text constructor dequeues eleven fields in a fixed order, parsing plain
 * numbers and semicolon-separated lists. binary_read and binary_write share a layout of eight
 * Int32 values followed by three count-prefixed int arrays.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;

namespace RPG
{
    class SkillRank : IBinarizable
    {
        public int resource_cost;
        public int mp_cost;
        public int hit;
        public int speed;
        public int animation_id;
        public int common_event_id;
        public int atk_f;
        public int base_damage;
        public int[] element_set;
        public int[] plus_state_set;
        public int[] minus_state_set;

        /// <summary>
        /// Every number goes through int.Parse, so a blank or non-numeric entry throws
        /// FormatException. Running out of entries makes Dequeue throw InvalidOperationException.
        /// </summary>
        public SkillRank(Queue<string> data)
        {
            resource_cost = int.Parse(data.Dequeue());
            mp_cost = int.Parse(data.Dequeue());
            hit = int.Parse(data.Dequeue());
            speed = int.Parse(data.Dequeue());
            animation_id = int.Parse(data.Dequeue());
            common_event_id = int.Parse(data.Dequeue());
            atk_f = int.Parse(data.Dequeue());
            base_damage = int.Parse(data.Dequeue());
            // Empty pieces are dropped, so an empty field becomes [] and 1;;2 becomes [1, 2].
            this.element_set = data.Dequeue().Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(x => int.Parse(x)).ToArray();
            // A single field carries both state lists, split by sign: 3;-5;0 gives plus_state_set
            // [3, 0] and minus_state_set [5], with the sign removed.
            var temp = data.Dequeue().Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(x => int.Parse(x)).ToArray();
            this.plus_state_set = temp.Where(x => x >= 0).ToArray();
            this.minus_state_set = temp.Where(x => x < 0).Select(x => -x).ToArray();
            var temp2 = data.Dequeue().Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(x => int.Parse(x)).ToArray();
        }

        public SkillRank(BinaryReader br)
        {
            binary_read(br);
        }

        /// <summary>
        /// Writes the eight scalars and then the three arrays, each preceded by its length, in the
        /// order binary_read expects.
        /// </summary>
        public void binary_write(BinaryWriter bw)
        {
            bw.Write(resource_cost);
            bw.Write(mp_cost);
            bw.Write(hit);
            bw.Write(speed);
            bw.Write(animation_id);
            bw.Write(common_event_id);
            bw.Write(atk_f);
            bw.Write(base_damage);
            bw.Write(element_set.Length);
            foreach (int i in element_set)
                bw.Write(i);
            bw.Write(plus_state_set.Length);
            foreach (int i in plus_state_set)
                bw.Write(i);
            bw.Write(minus_state_set.Length);
            foreach (int i in minus_state_set)
                bw.Write(i);
        }
        public void binary_read(BinaryReader br)
        {
            resource_cost = br.ReadInt32();
            mp_cost = br.ReadInt32();
            hit = br.ReadInt32();
            speed = br.ReadInt32();
            animation_id = br.ReadInt32();
            common_event_id = br.ReadInt32();
            atk_f = br.ReadInt32();
            base_damage = br.ReadInt32();
            element_set = new int[br.ReadInt32()];
            for (int i = 0; i < element_set.Length; i++)
                element_set[i] = br.ReadInt32();
            plus_state_set = new int[br.ReadInt32()];
            for (int i = 0; i < plus_state_set.Length; i++)
                plus_state_set[i] = br.ReadInt32();
            minus_state_set = new int[br.ReadInt32()];
            for (int i = 0; i < minus_state_set.Length; i++)
                minus_state_set[i] = br.ReadInt32();
        }
    }
}
