/*
 * Defines a map area: a rectangle on a map, the troops that can be encountered there, a sort order
 * and an expected level. binary_write and binary_read share one layout, and LoadArray reads an int
 * count followed by that many areas.
 */
using System.IO;
using Microsoft.Xna.Framework;
using Android.Runtime;

namespace RPG {
    using global::System;

    [Preserve(AllMembers = true)]
    public class Area : IBinarizable {
        public int id = 0;
        public string name = "";
        public int map_id = 0;
        public Rectangle rect = new Rectangle(0,0,0,0);
        public int[] encounter_list;
        public int order = 0;
        public int expected_level = 1;

        public Area()
        {

        }

        /// <summary>
        /// The rectangle goes out as four ints, X, Y, Width and Height, since BinaryWriter has no
        /// overload for it.
        /// </summary>
        public void binary_write(BinaryWriter bw) {
            bw.Write(id);
            bw.Write(name);
            bw.Write(map_id);
            bw.Write(rect.X);
            bw.Write(rect.Y);
            bw.Write(rect.Width);
            bw.Write(rect.Height);
            bw.Write(encounter_list.Length);
            foreach (var o in encounter_list)
                bw.Write(o);
            bw.Write(order);
            bw.Write(expected_level);
        }

        public Area(BinaryReader br) {
            binary_read(br);
        }

        public void binary_read(BinaryReader br) {
            id = br.ReadInt32();
            name = br.ReadString();
            map_id = br.ReadInt32();
            // Rectangle is a struct with public fields, so it is rebuilt field by field in the
            // same order it was written.
            rect = new Rectangle();
            rect.X = br.ReadInt32();
            rect.Y = br.ReadInt32();
            rect.Width = br.ReadInt32();
            rect.Height = br.ReadInt32();

            var n = br.ReadInt32();
            encounter_list = new int[n];
            for (int i = 0; i < encounter_list.Length; i++)
                encounter_list[i] = br.ReadInt32();

            order = br.ReadInt32();
            expected_level = br.ReadInt32();
        }

        public static Area[] LoadArray(BinaryReader br) {
            var n = br.ReadInt32();
            Area[] re = new Area[n];
            for (int i = 0; i < n; i++)
                re[i] = new Area(br);
            return re;
        }
    }
}
