/*
 * Defines the class record, its skill learnings and a float RGBA color. Class stores position,
 * allowed weapon and armor ids, element and state rank tables, and the skills learned by level.
 * binary_read and binary_write use one layout in which each id list and the learnings are prefixed
 * by an int count, and LoadArray reads a count, then that many classes. Learning is a level and
 * skill id pair, and MyColor is four floats written as singles.
 */
using System.IO;
using Android.Runtime;

namespace RPG {
    using global::System;

    [Preserve(AllMembers = true)]
    public class Class : IBinarizable {
        public int id = 0;
        public string name = "";
        public int position = 0; // 0:frontline, 1:rearguard
        public int[] weapon_set = new int[0];
        public int[] armor_set = new int[0];
        /// <summary>
        /// Replaced by tables read from the stream on load; the size passed here only shapes a
        /// freshly built class.
        /// </summary>
        public Table element_ranks = new Table(1);  
        public Table state_ranks = new Table(1);    
        public Learning[] learnings = new Learning[0];
        public bool skill_name_valid = false;
        public string skill_name = "";

        public Class() {
            
        }

        public Class(BinaryReader br) {
            binary_read(br);
        }

        public void binary_read(BinaryReader br) {
            id = br.ReadInt32();
            name = br.ReadString();
            position = br.ReadInt32();
            // The count is read inline as the array size, so the loop bound and the stream count
            // agree; a zero count gives an empty array.
            weapon_set = new int[br.ReadInt32()];
            for (int i = 0; i < weapon_set.Length; i++ )
                weapon_set[i] = br.ReadInt32();
            armor_set = new int[br.ReadInt32()];
            for (int i = 0; i < armor_set.Length; i++)
                armor_set[i] = br.ReadInt32();
            element_ranks = new Table(br);
            state_ranks = new Table(br);
            learnings = new Learning[br.ReadInt32()];
            for (int i = 0; i < learnings.Length; i++)
                learnings[i] = new Learning(br);
            skill_name_valid = br.ReadBoolean();
            skill_name = br.ReadString();
        }

        /// <summary>
        /// Writes each list length before its items, so binary_read can size the arrays before
        /// reading them.
        /// </summary>
        public void binary_write(BinaryWriter bw) {
            bw.Write(id);
            bw.Write(name);
            bw.Write(position);
            bw.Write(weapon_set.Length);
            for (int i = 0; i < weapon_set.Length; i++)
                bw.Write(weapon_set[i]);
            bw.Write(armor_set.Length);
            for (int i = 0; i < armor_set.Length; i++)
                bw.Write(armor_set[i]);
            element_ranks.binary_write(bw);
            state_ranks.binary_write(bw);
            bw.Write(learnings.Length);
            for (int i = 0; i < learnings.Length; i++)
                learnings[i].binary_write(bw);
            bw.Write(skill_name_valid);
            bw.Write(skill_name);
        }

        public static Class[] LoadArray(BinaryReader br) {
            var n = br.ReadInt32();
            var re = new Class[n];
            for (int i = 0; i < n; i++)
                re[i] = new Class(br);
            return re;
        }
    }

    public class Learning {
        public int level = 1;
        public int skill_id = 1;

        public Learning() {
            
        }

        /// <summary>
        /// Reads level before skill id, the same order binary_write uses.
        /// </summary>
        public Learning(BinaryReader br) {
            level = br.ReadInt32();
            skill_id = br.ReadInt32();
        }

        internal void binary_write(BinaryWriter bw) {
            bw.Write(level);
            bw.Write(skill_id);
        }
    }

    [Preserve(AllMembers = true)]
    [Serializable]
    public class MyColor {
        public float red = 1f;
        public float green = 1f;
        public float blue = 1f;
        public float alpha = 1f;

        public MyColor() { }

        public MyColor(float red, float green, float blue, float alpha) {
            this.red = red;
            this.green = green;
            this.blue = blue;
            this.alpha = alpha;
        }

        /// <summary>
        /// Reads four singles in red, green, blue, alpha order, the same order binary_write uses.
        /// </summary>
        public MyColor(BinaryReader br) {
            red = br.ReadSingle();
            green = br.ReadSingle();
            blue = br.ReadSingle();
            alpha = br.ReadSingle();
        }

        /// <summary>
        /// Each access builds a new instance, so changes to the copy never reach the original.
        /// </summary>
        public MyColor Clone { get { return new MyColor(red, green, blue, alpha); } }

        public void binary_write(BinaryWriter bw)
        {
            bw.Write(red);
            bw.Write(green);
            bw.Write(blue);
            bw.Write(alpha);
        }
    }
}
