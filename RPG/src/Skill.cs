/*
 * Holds one ability's cost, slot, triggers, tags, animation, price and effect settings on top of
 * the fields it inherits from UsableItem. binary_write lets the base class write first and then
 * appends these fields in a fixed order, and binary_read consumes them in that same order, so the
 * two must change together or every later field is misread. Arrays are stored as a count followed
 * by their elements, and the optional auto_cast action follows a boolean flag. LoadArray reads a
 * counted list whose entries may each be absent.
 */
using System;
using System.IO;

namespace RPG
{
    public class Skill : UsableItem, IBinarizable
    {
        public int resource_type = 0;
        public int resource_cost = 0;
        /// <summary>
        /// A value of 1 marks the skill as passive; isPassive and triggered_by_targeting both test
        /// for it.
        /// </summary>
        public int slot = 0;
        public int skill_test;
        public int[] trigger = new int[0];
        public string tagtest = "";
        public string[] tags = new string[0];
        public string animation_aperture = "";
        public string animation_effect = "";
        public int ranged_bullet_icon = 0;
        public Enemy.Action auto_cast = null;

        public int pp = 1;
        public int mp_cost = 0;
        public int hit = 100;
        public string message1 = "";
        public string message2 = "";
        public int price = 0;
        public AnimationType animation_type = AnimationType.Spell;
        public SkillSpecialEffect SpecialEffect = SkillSpecialEffect.None;
        public int[] effect_icons = new int[0];

        public Skill() { }
        public Skill(string name, int icon_indx)
        {
            // The given name also serves as the localized name.
            this.name = name;
            this.loc_name = name;
            this.icon_index = icon_indx;
        }

        // Constructors
        public Skill(BinaryReader br) { binary_read(br); }

        public override void binary_read(BinaryReader br)
        {
            base.binary_read(br);

            mp_cost = br.ReadInt32();
            hit = br.ReadInt32();
            message1 = br.ReadString();
            message2 = br.ReadString();
            price = br.ReadInt32();
            resource_type = br.ReadInt32();
            resource_cost = br.ReadInt32();
            slot = br.ReadInt32();
            skill_test = br.ReadInt32();
            trigger = br.ReadArrayInt32();
            tagtest = br.ReadString();
            animation_aperture = br.ReadString();
            animation_effect = br.ReadString();
            ranged_bullet_icon = br.ReadInt32();
            animation_type = (AnimationType)br.ReadInt32();
            SpecialEffect = (SkillSpecialEffect)br.ReadInt32();
            // A stored count of zero yields an empty array, not null.
            int e = br.ReadInt32();
            effect_icons = new int[e];
            for (int i = 0; i < e; i++) effect_icons[i] = br.ReadInt32();
            int t = br.ReadInt32();
            tags = new string[t];
            for (int i = 0; i < t; i++) tags[i] = br.ReadString();
            // A false flag leaves auto_cast as it was, which is null for a newly built Skill.
            if (br.ReadBoolean()) auto_cast = new Enemy.Action(br);
        }

        public static Skill[] LoadArray(BinaryReader br)
        {
            int len = br.ReadInt32();
            Skill[] A = new Skill[len];
            for(int i=0; i<len; i++)
            {
                // A false flag leaves that element null, so callers must check each entry; for
                // example, a count of 3 with flags true, false, true gives [skill, null, skill].
                if (br.ReadBoolean()) A[i] = new Skill(br);
            }
            return A;
        }

        public override void binary_write(BinaryWriter bw)
        {
            base.binary_write(bw);

            bw.Write(mp_cost);
            bw.Write(hit);
            bw.Write(message1);
            bw.Write(message2);
            bw.Write(price);
            bw.Write(resource_type);
            bw.Write(resource_cost);
            bw.Write(slot);
            bw.Write(skill_test);
            trigger.binary_write(bw);
            bw.Write(tagtest);
            bw.Write(animation_aperture);
            bw.Write(animation_effect);
            bw.Write(ranged_bullet_icon);
            bw.Write((int)animation_type);
            bw.Write((int)SpecialEffect);
            bw.Write(effect_icons.Length);
            foreach (int i in effect_icons) bw.Write(i);
            // tags starts empty, since its Length is written here.
            bw.Write(tags.Length);
            foreach (string t in tags) bw.Write(t);
            if(auto_cast!=null) {
                bw.Write(true);
                auto_cast.binary_write(bw);
            } else {
                bw.Write(false);
            }
        }


        public bool isEmptySkill()
        {
            return (name == " - EMPTY - " || name == "");
        }

        public bool triggered_by_targeting
        {
            // The short-circuit means trigger is indexed only for passive skills, which therefore
            // need at least two trigger entries.
            get { return slot == 1 && trigger[1] == 1; }
        }

        public bool isPassive
        { 
            get { return slot == 1; }
        }

        public bool no_hate
        {
            // SpecialEffect is treated as a bit set, so NoHate can be combined with other effects.
            get { return (SpecialEffect & SkillSpecialEffect.NoHate) != 0; }
        }

        public Skill Clone()
        {
            // The copy is shallow, so trigger, tags, effect_icons and auto_cast stay shared with
            // the original.
            return (Skill)this.MemberwiseClone();
        }
    }
}
