/*
 * Holds one map's entry in a tree of maps. Each entry links to its parent through parent_id, has
 * an order among its siblings, and keeps the folder's expanded flag and scroll offsets.
 * binary_write and binary_read move the same six fields in the same order. LoadArray reads a count
 * and then that many entries back to back.
 */
using System.IO;

namespace RPG
{
  /// <summary>
  /// Class used to contain all of the map names and additional information.
  /// used in the editor to create the list of maps that are used. 
  /// ex. the heirarchy. layout a list of mapID's so that they follow a tree structure.
  /// </summary>
    public class MapInfo : IBinarizable
    {
        public int map_id;                                    // パスマップの ID
        public string name = "";                                // パスマップの名前
        public int parent_id = 0;                             // 親ノードの ID (0 = ルートノード)
        public int order = 0;                                 // 兄弟ノードの中での順番
        public bool expanded = false;                             // フォルダ展開中フラグ
        public int scroll_x = 0;                              // 横スクロール位置
        public int scroll_y = 0;

        public MapInfo()
        {

        }

        /// <summary>
        /// Fills the entry straight from the stream, so the reader must sit at the start of an
        /// entry.
        /// </summary>
        public MapInfo(BinaryReader br)
        {
            binary_read(br);
        }

        public void binary_write(BinaryWriter bw)
        {
            bw.Write(name);
            bw.Write(parent_id);
            bw.Write(order);
            bw.Write(expanded);
            bw.Write(scroll_x);
            bw.Write(scroll_y);
        }

        /// <summary>
        /// Read order must match binary_write exactly: a string name, two ints, a bool, then two
        /// ints.
        /// </summary>
        public void binary_read(BinaryReader br)
        {
            name = br.ReadString();
            parent_id = br.ReadInt32();
            order = br.ReadInt32();
            expanded = br.ReadBoolean();
            scroll_x = br.ReadInt32();
            scroll_y = br.ReadInt32();
        }

        public static MapInfo[] LoadArray(BinaryReader br)
        {
            int count = br.ReadInt32();
            MapInfo[] mapinfos = new MapInfo[count];
            for (int i = 0; i < count; i++)
                mapinfos[i] = new MapInfo(br);
            return mapinfos;
        }
        }
}
