/*
 * A named battle clip holding module strings, built from a text row or a binary stream; LoadArray
 * reads a count and then a presence flag per slot, leaving absent slots null.
 */
using System;
using System.IO;

namespace RPG
{
	public class BattleClip : IBinarizable
	{
		public String name="";
		public String[] modules = new String[0];

		public BattleClip()
		{
		}

		public BattleClip(BinaryReader br)
		{
			binary_read(br);
		}

		/// <summary>
		/// Example: {"hit","a","b"} gives name "hit" and modules {"a","b"}; an empty array makes
		/// data[0] throw.
		/// </summary>
		public BattleClip(String[] data)
		{
			name = data[0];
			modules = new String[data.Length - 1];
			for (int i = 1; i < data.Length; i++) modules[i - 1] = data[i];
		}


		public void binary_write(BinaryWriter bw)
		{
			bw.Write(name);
			modules.binary_write(bw);
		}

		public void binary_read(BinaryReader br)
		{
			name = br.ReadString();
			modules = br.ReadArrayString();
		}
		public static BattleClip[] LoadArray(BinaryReader br)
		{
			int count = br.ReadInt32();
			BattleClip[] clips = new BattleClip[count];
			for (int i = 0; i < count; i++)
			{
				if (br.ReadBoolean())
					clips[i] = new BattleClip(br);
			}
			return clips;
		}

		public override string ToString()
		{
			// Only a name set to null falls back to the type name.
			return name ?? base.ToString();
		}
	}


}
