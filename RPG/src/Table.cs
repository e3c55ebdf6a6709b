/*
 * Provides fixed-size three-dimensional grids of cells, as ints in Table and as shorts in
 * ShortTable, each stored in one flat array with x varying fastest, then y, then z. Both indexers
 * compute the flat position the same way, and both return -1 or drop the write when an index
 * reaches its size. Both types save the three sizes, a cell count and then every cell as a 32-bit
 * int, so either can read the other's stream. GenerateRandom and GenerateSerial build width by
 * height by 3 grids that fill only layer 0, and ToShortTable converts an int grid to a short one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Android.Runtime;

namespace RPG
{
    [Serializable]
    [Preserve(AllMembers = true)]
    public class ShortTable : IBinarizable
    {
        public int sizex;                // 第一元次元の要素数
        public int sizey;                // 第二元次元の要素数
        public int sizez;                // 第三元次元の要素数
        public short[] data = new short[0];        // 配列

        public ShortTable()
        {
        }

        public ShortTable(int size)
            : this(size, 1, 1)
        {
        }

        public ShortTable(int sizex, int sizey) :
            this(sizex, sizey, 1)
        {
        }

        /// <summary>
        /// Allocates sizex*sizey*sizez cells, all zero. The one- and two-argument constructors
        /// chain here with the missing sizes set to 1.
        /// </summary>
        public ShortTable(int sizex, int sizey, int sizez)
        {
            data = new short[sizex * sizey * sizez];
            this.sizex = sizex;
            this.sizey = sizey;
            this.sizez = sizez;
        }

        public ShortTable(BinaryReader br)
        {
            binary_read(br);
        }

        /// <summary>
        /// The flat position is i + j*sizex + k*sizey*sizex; with sizes 4, 3, 2 the cell [1, 2, 1]
        /// is at 1 + 8 + 12 = 21.
        /// </summary>
        public short this[int i, int j, int k]
        {
            get
            {
                if (i < sizex && j < sizey && k < sizez)
                {
                    return data[i + (j * sizex) + (k * sizey * sizex)];
                }
                return -1;
            }
            set
            {
                if (i < sizex && j < sizey && k < sizez)
                {
                    data[i + (j * sizex) + (k * sizey * sizex)] = value;
                }
            }
        }

        public void binary_write(BinaryWriter bw)
        {
            bw.Write(sizex);
            bw.Write(sizey);
            bw.Write(sizez);
            // Each short is widened to a 32-bit int, so a ShortTable stream has the same layout as
            // a Table stream.
            bw.Write(data.Length);
            for (int i = 0; i < data.Length; i++)
                bw.Write((int)data[i]);
        }

        public void binary_read(BinaryReader br)
        {
            sizex = br.ReadInt32();
            sizey = br.ReadInt32();
            sizez = br.ReadInt32();
            int l = br.ReadInt32();
            data = new short[l];
            for (int i = 0; i < l; i++)
                data[i] = (short)br.ReadInt32();
        }

        internal static ShortTable GenerateRandom(Random rangen, int width, int height)
        {
            // The one-argument constructor sizes data to width*height*3, and the next lines
            // relabel it as width by height by 3; the cell count already matches.
            int z = width * height * 3;
            var t = new ShortTable(z);
            t.sizex = width;
            t.sizey = height;
            t.sizez = 3;
            for (int i = 0; i < width; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    // Only layer k = 0 is filled, with values from 0 to 5887; layers 1 and 2 stay
                    // zero.
                    for (int k = 0; k < 1; k++)
                    {
                        t[i, j, k] = (short)(rangen.Next(5888));
                    }
                }
            }
            return t;
        }

        internal static ShortTable GenerateSerial(int width, int height)
        {
            int z = width * height * 3;
            var t = new ShortTable(z);
            t.sizex = width;
            t.sizey = height;
            t.sizez = 3;
            for (int i = 0; i < width; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    for (int k = 0; k < 1; k++)
                    {
                        // Each cell in layer 0 gets its own flat position; with width 4, the cell
                        // at i = 1, j = 2 gets 9.
                        t[i, j, k] = (short)(i + (j * width));
                    }
                }
            }
            return t;
        }

        /// <summary>
        /// Scans the half-open ranges [min, max) on each axis and returns true at the first cell
        /// the predicate accepts. It returns false if no cell is accepted or any range is empty. It
        /// indexes data directly, without the indexer's -1 guard, so the ranges must lie within the
        /// sizes.
        /// </summary>
        public bool test(int xmin, int xmax, int ymin, int ymax, int zmin, int zmax, Predicate<short> predicate)
        {
            for (int i = xmin; i < xmax; i++)
            {
                for (int j = ymin; j < ymax; j++)
                {
                    for (int k = zmin; k < zmax; k++)
                    {
                        if (predicate(data[i + (j * sizex) + (k * sizey * sizex)]))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
    }


    [Preserve(AllMembers = true)]
    public class Table : IBinarizable
    {
        public int sizex;                // 第一元次元の要素数
        public int sizey;                // 第二元次元の要素数
        public int sizez;                // 第三元次元の要素数
        public int[] data = new int[0];        // 配列


        public Table()
        {
        }

        public Table(int size)
        {
            data = new int[size];
            sizex = size;
            sizey = 1;
            sizez = 1;

        }

        public Table(int sizex, int sizey)
        {
            data = new int[sizex * sizey];
            this.sizex = sizex;
            this.sizey = sizey;
            this.sizez = 1;
        }

        /// <summary>
        /// Copies the cells into a new array, so later writes to either table do not affect the
        /// other; the sizes are taken from the source.
        /// </summary>
        public Table(Table table)
        {
            data = new int[table.sizex * table.sizey * table.sizez];
            sizex = table.sizex;
            sizey = table.sizey;
            sizez = table.sizez;
            table.data.CopyTo(data, 0);

        }

        public int this[int i, int j, int k]
        {
            get
            {
                if (i < sizex && j < sizey && k < sizez)
                {
                    return data[i + (j * sizex) + (k * sizey * sizex)];
                }
                return -1;
            }
            set
            {
                if (i < sizex && j < sizey && k < sizez)
                {
                    data[i + (j * sizex) + (k * sizey * sizex)] = value;
                }
            }
        }

        public void binary_write(BinaryWriter bw)
        {
            bw.Write(sizex);
            bw.Write(sizey);
            bw.Write(sizez);
            bw.Write(data.Length);
            for (int i = 0; i < data.Length; i++)
                bw.Write(data[i]);
        }

        public Table(BinaryReader br)
        {
            binary_read(br);
        }

        public void binary_read(BinaryReader br)
        {
            sizex = br.ReadInt32();
            sizey = br.ReadInt32();
            sizez = br.ReadInt32();
            int l = br.ReadInt32();
            // When the stored count differs from sizex*sizey*sizez, that int is kept as the first
            // cell and the remaining cells are read. This lets a stream holding only the sizes
            // followed by the cells load too: sizes 2, 2, 1 followed by 7, 8, 9, 10 gives data {7,
            // 8, 9, 10}.
            if (l != (sizex * sizey * sizez))
            {
                int x = l;
                l = sizex * sizey * sizez;

                data = new int[l];
                data[0] = x;
                
                for (int i = 1; i < l; i++)
                    data[i] = br.ReadInt32();
            }
            else
            {
                data = new int[l];
                for (int i = 0; i < l; i++)
                    data[i] = br.ReadInt32();
            }
        }

        internal static Table GenerateRandom(Random rangen, int width, int height)
        {
            int z = width * height * 3;
            var t = new Table(z);
            t.sizex = width ;
            t.sizey = height ;
            t.sizez = 3 ;
            for (int i = 0; i < width ; i++)
            {
                for (int j = 0; j < height ; j++)
                {
                    for (int k = 0; k < 1; k++)
                    {
                        t[i, j, k] = rangen.Next(5888);
                    }
                }
            }
            return t;
        }

        internal static Table GenerateSerial(int width, int height)
        {
            int z = width * height * (3);
            var t = new Table(z);
            t.sizex = width;
            t.sizey = height;
            t.sizez = 3 ;
            for (int i = 0; i < width ; i++)
            {
                for (int j = 0; j < height ; j++)
                {
                    for (int k = 0; k < 1; k++)
                    {
                        t[i, j, k] = (i + (j * width));
                    }
                }
            }
            return t;
        }

        /// <summary>
        /// Converts cell by cell through both indexers; each value is cast to short, keeping its
        /// low 16 bits.
        /// </summary>
        public ShortTable ToShortTable()
        {
            var table = new ShortTable(sizex, sizey, sizez);
            for (int i = 0; i < sizex; i++)
                for (int j = 0; j < sizey; j++)
                    for (int l = 0; l < sizez; l++)
                        table[i, j, l] = (short)this[i, j, l];
            return table;
        }

        /// <summary>
        /// Builds the text by concatenation with a comma after every cell, so data {1, 2} prints as
        /// [1,2,] and an empty table prints as [].
        /// </summary>
        public override string ToString()
        {
            string str = "[";
            foreach (int i in data)
                str += i.ToString() + ",";
            str += "]";
            return str;
        }
    }
}
