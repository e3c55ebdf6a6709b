/*
 * Defines animation records: two sprite sheets with hues, a screen position, frames of cell data,
 * and timings that fire a sound and a flash on a given frame. Each type reads itself from a
 * BinaryReader and writes the same field sequence back, with frames and timings stored as an int
 * count followed by the entries. LoadArray reads a count, then that many animations.
 */
using System.IO;
using Android.Runtime;

namespace RPG {
    using global::System;

    [Preserve(AllMembers = true)]
    public class Animation : IBinarizable {
        public int id = 0;
        public string name = "";
        public string animation1_name = "";
        public int animation1_hue = 0;
        public string animation2_name = "";
        public int animation2_hue = 0;
        public int position = 1;        // 0:high, 1:middle, 2:low, 3:screen
        /// <summary>
        /// frame_max is stored separately from the frames array, and nothing here keeps the two
        /// equal.
        /// </summary>
        public int frame_max = 1;
        public Frame[] frames = new Frame[] { new Frame() };

        public Timing[] timings = new Timing[0];

        public Animation()
        {

        }

        public Animation(BinaryReader br)
        {
            binary_read(br);
        }

        public void binary_read(BinaryReader br)
        {
            id = br.ReadInt32();

            name = br.ReadString();
            animation1_name = br.ReadString();
            animation1_hue = br.ReadInt32();
            animation2_name = br.ReadString();
            animation2_hue = br.ReadInt32();
            position = br.ReadInt32();
            frame_max = br.ReadInt32();

            var n = br.ReadInt32();
            frames = new Frame[n];
            for (int i = 0; i < n; i++)
                frames[i] = new Frame(br);

            // A count of zero leaves an empty array, so after loading timings is never null.
            n = br.ReadInt32();
            timings = new Timing[n];
            for (int i = 0; i < n; i++)
                timings[i] = new Timing(br);
        }

        public void binary_write(BinaryWriter bw) {
            bw.Write(id);
            
            bw.Write(name);
            bw.Write(animation1_name);
            bw.Write(animation1_hue);
            bw.Write(animation2_name);
            bw.Write(animation2_hue);
            bw.Write(position);
            bw.Write(frame_max);

            var n = frames.Length;
            bw.Write(n);
            for (int i = 0; i < n; i++)
                frames[i].binary_write(bw);

            n = timings.Length;
            bw.Write(n);
            for (int i = 0; i < n; i++)
                timings[i].binary_write(bw);
        }
        
        public static Animation[] LoadArray(BinaryReader br) {
            var n = br.ReadInt32();
            Animation[] re = new Animation[n];
            for (int i = 0; i < n; i++) {
                re[i] = new Animation(br);
            }
            return re;
        }
    }

    public class Frame {
        public int cell_max = 0;
        /// <summary>
        /// A zero-sized table, replaced by the one read from the stream when a frame is loaded.
        /// </summary>
        public Table cell_data = new Table(0, 0);
        
        public Frame() {

        }

        public Frame(BinaryReader br) {
            cell_max = br.ReadInt32();
            cell_data = new Table(br);
        }

        internal void binary_write(BinaryWriter bw) {
            bw.Write(cell_max);
            cell_data.binary_write(bw);
        }
    }

    public class Timing {
        public SE SE;
        public int frame = 0;
        public int flash_scope = 0; // 0:no flash, 1:target, 2:screen, 3:hide target
        /// <summary>
        /// A MyColor holds red, green, blue and alpha floats, read and written as four singles.
        /// </summary>
        public MyColor flash_color = new MyColor(255,255,255,255);
        public int flash_duration = 5;

        public Timing() {
            
        }

        /// <summary>
        /// The frame number is read first, then the sound, matching binary_write; the sound's name,
        /// volume and pitch come straight from this reader.
        /// </summary>
        public Timing(BinaryReader br) {
            frame = br.ReadInt32();
            this.SE = new SE(br);
            flash_scope = br.ReadInt32();
            flash_color = new MyColor(br);
            flash_duration = br.ReadInt32();
        }

        /// <summary>
        /// Needs SE set, since it is written unconditionally with no presence flag.
        /// </summary>
        internal void binary_write(BinaryWriter bw) {
            bw.Write(frame);
            this.SE.binary_write(bw);
            bw.Write(flash_scope);
            flash_color.binary_write(bw);
            bw.Write(flash_duration);
        }
    }
}
