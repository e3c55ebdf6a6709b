/*
 * Describes an enemy group: its members, with their positions and flags, and a list of pages. Each
 * page pairs a battle condition with a span value and a list of event commands. Reading and
 * writing nest in a fixed order. The troop writes its id, name, a member count and the members,
 * then a page count and the pages, and each page writes its condition, span, a command count and
 * the commands. LoadArray reads a count and then that many troops back to back. DigestParameters
 * walks every page and hands each command to that command's own DigestParameters.
 */
using System;
using System.IO;
using Android.Runtime;

namespace RPG
{
    [Serializable]
    [Preserve(AllMembers = true)]
    public class Troop : IBinarizable
    {
        public int id = 0;
        public string name = "";
        public Member[] members;
        public Page[] pages;

        //コンストラクタ
        public Troop()
        {
            // The single page slot is left null and members stays null. binary_write dereferences
            // both arrays and DigestParameters dereferences the pages, so fill them first.
            pages = new Page[1];
        }

        public Troop(BinaryReader br)
        {
            binary_read(br);
        }

        public void binary_read(BinaryReader br)
        {
            id = br.ReadInt32();
            name = br.ReadString();
            // count is reused for the page list once the members are read; all members must come
            // before the page count in the stream.
            int count = br.ReadInt32();
            members = new Member[count];
            for (int i = 0; i < count; i++)
            {
                members[i] = new Member(br);
            }
            count = br.ReadInt32();
            pages = new Page[count];
            for (int i = 0; i < count; i++)
            {
                pages[i] = new Page(br);
            }
        }

        /// <summary>
        /// 初始化事件命令的参数字符串
        /// </summary>
        public void DigestParameters()
        {
            foreach (Page page in pages)
                page.DigestParameters();
        }

        public void binary_write(BinaryWriter bw)
        {
            bw.Write(id);
            bw.Write(name);
            // Write order mirrors binary_read: the count first, then each record, so the reader
            // knows how many to expect.
            int l = members.Length;
            bw.Write(l);
            for (int i = 0; i < l; i++)
                members[i].binary_write(bw);
            l = pages.Length;
            bw.Write(l);
            for (int i = 0; i < l; i++)
                pages[i].binary_write(bw);
        }

        /// <summary>
        /// Returns an array of exactly count troops; a count of 0 yields an empty array.
        /// </summary>
        public static Troop[] LoadArray(BinaryReader br)
        {
            int count = br.ReadInt32();
            Troop[] troops = new Troop[count];
            for (int i = 0; i < count; i++)
            {
                troops[i] = new Troop(br);
            }
            return troops;
        }
    }

    [Serializable]
    public class Member
    {
        public int enemy_id = 1;                // 敌人 ID
        public int x = 0;                   // 位置 X
        public int y = 0;                   // 位置 Y
        public bool hidden = false;              // 出现时隐匿状态
        public bool immortal = false;            // 濒死时 HP 剩余 1

        public Member()
        {

        }

        /// <summary>
        /// Reads enemy_id, x, y, hidden and immortal in that order, the same order binary_write
        /// uses.
        /// </summary>
        public Member(BinaryReader br)
        {
            enemy_id = br.ReadInt32();
            x = br.ReadInt32();
            y = br.ReadInt32();
            hidden = br.ReadBoolean();
            immortal = br.ReadBoolean();
        }

        internal void binary_write(BinaryWriter bw)
        {
            bw.Write(enemy_id);
            bw.Write(x);
            bw.Write(y);
            bw.Write(hidden);
            bw.Write(immortal);
        }
    }

    [Serializable]
    public class Page
    {
       
        /// <summary>
        /// 条件组
        /// </summary>
        [Serializable]
        public class Condition
        {
            public bool turn_ending = false;         // 回合结束时
            // 条件使用フラグ
            public bool turn_valid = false;         // 回合数
            public bool enemy_valid = false;         // 生存敌人
            public bool actor_valid = false;         // 角色 HP 时
            public bool switch_valid = false;         // 开关
            // 回合开始时 比较基准
            public int turn_a = 0;        // 回合数 (第 n 回合之后)
            public int turn_b = 0;        // 回合数 (每 n 回合)
            // 遇敌时
            public int enemy_index = 0;        // 对象敌人 (上边最上方为 0)
            public int enemy_hp = 50;       // 对象敌人 HP
            // 角色出现时
            public int actor_id = 1;        // 对象角色 ID
            public int actor_hp = 50;       // 对象角色 HP
            // 开关时
            public int switch_id = 1;        // 对象开关 ID

            public Condition()
            {
            }

            /// <summary>
            /// All five flags come before the seven ints. Changing the order here without changing
            /// binary_write shifts every later field of the page.
            /// </summary>
            public Condition(BinaryReader br)
            {
                turn_ending = br.ReadBoolean();
                turn_valid = br.ReadBoolean();
                enemy_valid = br.ReadBoolean();
                actor_valid = br.ReadBoolean();
                switch_valid = br.ReadBoolean();
                turn_a = br.ReadInt32();
                turn_b = br.ReadInt32();
                enemy_index = br.ReadInt32();
                enemy_hp = br.ReadInt32();
                actor_id = br.ReadInt32();
                actor_hp = br.ReadInt32();
                switch_id = br.ReadInt32();
            }

            internal void binary_write(BinaryWriter bw)
            {
                bw.Write(turn_ending);
                bw.Write(turn_valid);
                bw.Write(enemy_valid);
                bw.Write(actor_valid);
                bw.Write(switch_valid);
                bw.Write(turn_a);
                bw.Write(turn_b);
                bw.Write(enemy_index);
                bw.Write(enemy_hp);
                bw.Write(actor_id);
                bw.Write(actor_hp);
                bw.Write(switch_id);
            }
        }

        /// <summary>
        /// 条件组
        /// </summary>
        public Condition condition = new Condition();
        public int span = 0;         // 条件满足后的执行条件
        /// <summary>
        /// Starts with one null slot. binary_write and DigestParameters call into every slot, so
        /// the list must hold real commands before either is used.
        /// </summary>
        public EventCommand[] list = new EventCommand[1];  // 指令清单

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public Page()
        {
            
        }

        /// <summary>
        /// Reads the condition block first, then span, then a length-prefixed command list; a count
        /// of 0 yields an empty list.
        /// </summary>
        public Page(BinaryReader br)
        {
            condition = new Condition(br);
            span = br.ReadInt32();
            int count = br.ReadInt32();
            list = new EventCommand[count];
            for (int i = 0; i < count; i++)
            {
                list[i] = new EventCommand(br);
            }
        }

        internal void binary_write(BinaryWriter bw)
        {
            condition.binary_write(bw);
            bw.Write(span);
            int l = list.Length;
            bw.Write(l);
            for (int i = 0; i < l; i++)
            {
                list[i].binary_write(bw);
            }
        }

        /// <summary>
        /// Forwards to each command in list order; Troop.DigestParameters reaches every command of
        /// every page through this method.
        /// </summary>
        public void DigestParameters()
        {
            foreach (EventCommand com in list)
                com.DigestParameters();
        }
    }
}
