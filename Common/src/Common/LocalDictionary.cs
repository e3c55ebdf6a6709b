/*
 * Holds string keys mapped to string arrays, loaded from an indented text format or a
 * count-prefixed binary format and written back in either. In the text format, an unindented line
 * starts a key and each following line indented by a tab or eight spaces adds a value. remap
 * rewrites every value through a character table and marks the dictionary with a REMAPPED key.
 * TryGetInt and TryGetBool read one parsed value by key and index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace Common
{
	public class LocalDictionary : Dictionary<string, string[]>, IBinarizable
	{
		public LocalDictionary() { }
		public LocalDictionary(BinaryReader br) {
			binary_read(br);
		}
		public LocalDictionary(TextReader tr) {

			// parse the file here, and then read all the data.
			string row0 = tr.ReadLine();

			string key = "";
			var sublist = new List<string>();

			for (; row0 != null; row0 = tr.ReadLine()) {
				if (!string.IsNullOrEmpty(row0)) {
					// An eight-space line gets a tab prefix so the next branch treats it as a
					// value, where TrimStart then drops the spaces: "        hi" is stored as
					// "hi".
					if (row0.StartsWith("        "))
					{
						row0.Remove(0, "        ".Length);
						row0 = "\t" + row0;
					}
					if (row0[0] == '\t') {
						row0 = row0.Remove(0, 1).TrimStart(' ');
						sublist.Add(row0);
					}
					// if it's a new field
					else {
						// wrap up the previous field
						if (key != "") {
							// Values that appear before the first key gather under the empty key
							// and are discarded here. A repeated key replaces its earlier values.
							this[key] = sublist.ToArray();
						}

						// Spaces inside a key are removed, so "my key" is stored as "mykey".
						key = row0.Replace(" ", "");
						sublist.Clear();
					}
				}
			}

			// wrap up the last field
			if (key != "") {
				this[key] = sublist.ToArray();
			}
		}
		public void binary_write(BinaryWriter bw) {
			var n = Keys.Count;
			// write the file in the established format
			bw.Write(n);
			foreach (string key in Keys) {
				// wrap up the new field
				bw.Write(key);
				string[] values = this[key];
				bw.Write(values.Length);
				for (int i = 0; i < values.Length; i++) {
					bw.Write(values[i]);
				}
			}
		}
		public void binary_read(BinaryReader br) {

			int n = br.ReadInt32();
			for (int i = 0; i < n; i++) {
				string key = br.ReadString();
				var length = br.ReadInt32();
				string[] values = new string[length];
				for (int j = 0; j < length; j++) {
					values[j] = br.ReadString();
				}
				// Entries are added onto whatever the dictionary already holds, replacing keys
				// with the same name.
				this[key] = values;
			}
		}

		// use map concept to remap into readable text
		public void remap(List<char> map) {

			if (ContainsKey("REMAPPED")) throw new Exception("File already remapped");

			// Character map[i] becomes the character with code i + 32, so map ['x','y'] turns "xy"
			// into " !". Characters absent from the map but below its highest code become '\0',
			// and any above that code throw IndexOutOfRangeException.
			int offset = 32;
			// build reverse map
			var remap_from = map.Select(c => (int)c).ToArray();
			var rev_map = new int[remap_from.Max() + 1];
			for (int i = 0; i < remap_from.Length; i++)
				rev_map[remap_from[i]] = i + offset;

			foreach (var kv in this.ToList()) {
				var values = new string[kv.Value.Length];
				for (int i = 0; i < kv.Value.Length; i++) {
					// replace all the chars in the string
					var row = kv.Value[i];
					// Null rows stay null in the rebuilt array.
					if (row == null) continue;
					var nuovastr = "";
					foreach (char c in row) {
						nuovastr += ((char)rev_map[c]).ToString();
					}
					values[i] = nuovastr;
				}
				this[kv.Key] = values;
			}
			this["REMAPPED"] = new string[] { "TRUE" };
		}

		public void text_write(TextWriter dic_writer) {
			foreach (var pair in this) {
				dic_writer.WriteLine(pair.Key);
				foreach (var value in pair.Value)
					dic_writer.WriteLine("\t" + value);
			}
		}
		public void WriteNoKeys(StreamWriter sw) {
			// Writes only the values, sorted by key, with a blank line before each key's group, so
			// the output cannot be parsed back into keys.
			foreach (var kv in this.OrderBy(k => k.Key)) {
				sw.WriteLine("");
				foreach (var value in kv.Value) {
					if (value.Contains('\n')) {
						foreach (string subline in value.Split('\n'))
							sw.WriteLine(subline);
					} else {
						sw.WriteLine(value);
					}
				}
			}
		}

		public void Write(StreamWriter sw) {
			foreach (var kv in this.OrderBy(k => k.Key)) {
				sw.WriteLine(kv.Key);
				foreach (var value in kv.Value) {
					// Multi-line values are split into separate tab-indented lines, so reading the
					// output back yields one value per subline.
					if (value.Contains('\n')) {
						foreach (string subline in value.Split('\n'))
						{
							sw.Write('\t');
							sw.WriteLine(subline);
						}
					} else {
						sw.Write('\t');
						sw.WriteLine(value);
					}
				}
			}
		}

		public void TryGetInt(string key, int sub_index, ref int output) {
			string[] subentry = null;
			var old_val = output;
			if (!this.TryGetValue(key, out subentry))
				return;
			if (subentry.Length <= sub_index)
				return;
			// TryParse sets output to 0 on failure, so the old value is restored. A missing key or
			// a too-short array also leaves output unchanged.
			if (!Int32.TryParse(subentry[sub_index], out output))
				output = old_val;
		}
		public void TryGetBool(string key, int sub_index, ref bool output) {
			string[] subentry = null;
			var old_val = output;
			if (!this.TryGetValue(key, out subentry))
				return;
			if (subentry.Length <= sub_index)
				return;
			if (!Boolean.TryParse(subentry[sub_index], out output))
				output = old_val;
		}
	}
}
