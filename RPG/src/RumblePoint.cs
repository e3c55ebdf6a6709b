/*
 * Pairs an event_id with a value F and stores both as two 32-bit ints, F first.
 */
using System;
using System.IO;

namespace RPG
{
    public class RumblePoint
    {
        public int F = 0;
        public int event_id = 0;

        public RumblePoint()
        {

        }

        public RumblePoint(BinaryReader br)
        {
            F = br.ReadInt32();
            event_id = br.ReadInt32();
        }

        /// <summary>
        /// The first argument becomes event_id and the second becomes F, which is the reverse of
        /// the stream order.
        /// </summary>
        public RumblePoint(Int32 event_id, Int32 F)
        {
            this.event_id = event_id;
            this.F = F;
        }

        internal void binary_write(BinaryWriter bw)
        {
            bw.Write(F);
            bw.Write(event_id);
        }
    }
}
