/*
 * Defines the equipment item hierarchy and its binary format, where each subclass appends its own
 * fields after those of its base. BaseItem reads and writes the shared item fields, Equip adds
 * price, slots, a stat change and two length-prefixed integer sets, and Weapon adds its animation
 * fields. The BinaryReader constructors run the most-derived binary_read, which calls up the chain
 * so the bytes are consumed base first. Armor.LoadArray and Weapon.LoadArray read a count followed
 * by a presence flag for each entry.
 */
using System.IO;
namespace RPG
{
    public class BaseItem : IBinarizable
    {
		public int kind;
        public string loc_name_short;
        public int id = 0, icon_index = 0, priority = 0,tokens=0;
        public string name = "", loc_name = "", description = "", note = "",category="";
        public BaseItem()
        {
            this.id = 0; this.name = ""; this.loc_name = ""; this.icon_index = 0; this.description = ""; this.note = "";
        }
        public BaseItem(BinaryReader br) {
            this.binary_read(br);
        }
        #region Load
        /// <summary>
        /// Reads id, name, loc_name, icon_index, description, note, kind, priority, tokens and
        /// category, in exactly the order binary_write emits them.
        /// </summary>
        public virtual void binary_read(BinaryReader br)
        {
            this.id = br.ReadInt32();
            this.name = br.ReadString(); this.loc_name = br.ReadString();
            // loc_name_short is assigned only when loc_name is longer than 20 characters;
            // otherwise it keeps its previous value, null for a fresh item.
            if (loc_name.Length > 20) loc_name_short = loc_name.LimitLength(16, true);
            this.icon_index = br.ReadInt32();
            this.description = br.ReadString();
            this.note = br.ReadString();
            this.kind=br.ReadInt32();
            this.priority=br.ReadInt32();
            this.tokens=br.ReadInt32();
            this.category = br.ReadString();
        }
        #endregion

        #region Write
        public virtual void binary_write(BinaryWriter bw)
        {
            bw.Write(this.id);
            bw.Write(this.name); bw.Write(this.loc_name);
            bw.Write(this.icon_index);
            bw.Write(this.description);
            bw.Write(this.note);
            bw.Write(this.kind);
            bw.Write(this.priority);
            bw.Write(this.tokens);
            bw.Write(this.category);
        }
        #endregion



        /// <summary>
        /// Weapons always use slot 0 and every other item uses kind + 1, so an item of kind 2 goes
        /// to slot 3.
        /// </summary>
        public int equip_slot { 
            get {
                return (this is Weapon ? 0 : this.kind + 1); 
            } 
        }
        /// <summary>
        /// Falls back to the type name when name is empty; otherwise prints loc_name before the
        /// type name, for example "Longsword :RPG.Weapon".
        /// </summary>
        public override string ToString(){
            return this.name.Length == 0 ? base.ToString() : string.Format("{1} :{0}", base.ToString(), this.loc_name);
        }
    }
    public class Equip : BaseItem, IBinarizable
    {
		public int price = 0;
		public int enchant_slots;
        public int param_index, param_change;
        public int[] element_set;
        public int[] state_set;
        
        public Equip() {}
        /// <summary>
        /// The parameterless base constructors run first and set defaults, then the virtual
        /// binary_read overwrites them.
        /// </summary>
        public Equip(BinaryReader br) {
            this.binary_read(br);
        }
        #region Write
        /// <summary>
        /// After the base fields, each integer set is written as its length followed by its
        /// elements, so {3, 5} becomes 2, 3, 5. Both arrays must be non-null, and the parameterless
        /// constructor leaves them unset.
        /// </summary>
        public override void binary_write(BinaryWriter bw)
        {
            base.binary_write(bw);
            bw.Write(this.price);
            bw.Write(this.enchant_slots);
            bw.Write(this.param_index);
            bw.Write(this.param_change);

            int numelemset = this.element_set.Length;
            bw.Write(numelemset);
            for(int i = 0; i < numelemset; i++)
                bw.Write(this.element_set[i]);
            numelemset = this.state_set.Length;
            bw.Write(numelemset);
            for(int i = 0; i < numelemset; i++)
                bw.Write(this.state_set[i]);
        }
        #endregion
        #region Load
        public override void binary_read(BinaryReader br)
        {
            base.binary_read(br);
            this.price = br.ReadInt32();
            this.enchant_slots = br.ReadInt32();
            this.param_index = br.ReadInt32();
            this.param_change = br.ReadInt32();
            // A stored count of 0 yields an empty array, not null.
            int numelemset = br.ReadInt32();
            this.element_set = new int[numelemset];
            for(int i = 0; i < numelemset; i++)
                this.element_set[i] = br.ReadInt32();
            numelemset = br.ReadInt32();
            this.state_set = new int[numelemset];
            for(int i = 0; i < numelemset; i++)
                this.state_set[i] = br.ReadInt32();
        }
        #endregion
    }
    public class Armor : Equip, IBinarizable
    {

        public Armor() {}
        public Armor(BinaryReader br) {
            this.binary_read(br);
        }
        /// <summary>
        /// Expects a count and then one boolean per entry: true is followed by an Armor record,
        /// false leaves a null entry. Count 3 with flags true, false, true yields [Armor, null,
        /// Armor].
        /// </summary>
        public static Armor[] LoadArray(BinaryReader br) {
            int num = br.ReadInt32();
			Armor[] ret = new Armor[num];
			for (int i = 0; i < num; i++)
				if (br.ReadBoolean())
					ret[i] = new Armor(br);
			return ret;
        }
    }
    public class Weapon : Equip, IBinarizable
    {
        public int animation_id=0;
        public string animation_effect="Attack";
        public int ranged_bullet_icon;
        public Weapon() {}
        public Weapon(BinaryReader br) {
            this.binary_read(br);
        }
        #region Write
        /// <summary>
        /// Weapon fields follow all Equip fields, with animation_effect written last as a string.
        /// </summary>
        public override void binary_write(BinaryWriter bw)
        {
            base.binary_write(bw);
            bw.Write(this.animation_id);
            bw.Write(this.ranged_bullet_icon);
            bw.Write(this.animation_effect);
        }
        #endregion
        #region Load
        public override void binary_read(BinaryReader br)
        {
            base.binary_read(br);
            this.animation_id = br.ReadInt32();
            this.ranged_bullet_icon = br.ReadInt32();
            this.animation_effect = br.ReadString();
        }
        /// <summary>
        /// Same layout as Armor.LoadArray, but each present entry is a Weapon record.
        /// </summary>
        public static Weapon[] LoadArray(BinaryReader br) {
            int num=br.ReadInt32();
			Weapon[] ret = new Weapon[num];
			for (int i = 0; i < num; i++)
				if (br.ReadBoolean())
					ret[i] = new Weapon(br);
			return ret;
        }
        #endregion
    }
}
