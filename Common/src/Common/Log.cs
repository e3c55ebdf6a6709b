/*
 * Buffers log lines in memory and appends them to a file through a FileManager, either as
 * length-prefixed binary strings or as plain text lines. A write happens once buffer_size lines
 * have accumulated or on Flush. After each write, a file over 512 KB is renamed to an _old
 * sibling, replacing any earlier one, so the next write starts a fresh file. MemoryLog keeps raw
 * texts in a list and NullLog drops them; neither touches a file.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace Common
{
	public class Log
	{
		public string file_name;
		bool binary_mode;
		FileManager file_manager = null;
		public int buffer_size = 20;
		public List<string> _buffer = new List<string>(10);
		public bool category_and_date = true;

		long max_log_size = 524288; // = 512 KB

		public Log(FileManager fm, string file_name) : this(fm, file_name, true, true, true) { }
		public Log(FileManager fm, string file_name, bool binary_mode) : this(fm, file_name, binary_mode, true, true) { }
		public Log(FileManager fm, string file_name, bool binary_mode, bool category_and_date, bool append_mode) {
			file_manager = fm;
			this.binary_mode = binary_mode;
			this.file_name = file_name;
			this.category_and_date = category_and_date;
			// With append_mode false, an existing file is deleted so the log starts empty.
			if (!append_mode && file_manager != null && file_manager.FileExists(file_name))
				file_manager.DeleteFile(file_name);
		}
		public List<string> readDataFromFile() {
			Flush();
			var fulllog = new List<string>();
			if (!file_manager.FileExists(file_name)) {
				log("Il file di Log non esiste");
				return fulllog;
			}
			// Reads the binary form only. Each ReadString returns one entry with its trailing
			// newline, and inserting at index 0 puts the newest entry first.
			using (BinaryReader br = file_manager.OpenStreamBinaryRead(file_name)) {
				while (br.BaseStream.Position != br.BaseStream.Length) {
					fulllog.Insert(0, br.ReadString());
				}
			}
			return fulllog;
		}

		public void log(string format, params object[] args) => log(string.Format(format, args), Category.General);
		public void log(string text) => log(text, Category.General);
		public void log(StringBuilder sb) => log(sb.ToString());
		public void log(object text) => log(text.ToString(), Category.General);

		public enum Category { General, Proc, Error, All };

		public virtual void log(string text, Category cat) {
			// Lines look like "ERROR: <time UTC> text", with the UTC time formatted using the
			// invariant culture.
			if (category_and_date)
				_buffer.Add(string.Format("{0}: <{1} UTC> {2}", cat.ToString().ToUpper(), Time.systemClock.Now.UtcDateTime.ToString(CultureInfo.InvariantCulture), text));
			else
				_buffer.Add(string.Format("{0}", text));

			// With the default size of 20, the 20th buffered line triggers a write.
			if (_buffer.Count >= buffer_size) Flush();
		}
		public void error(string text) => error(text, null);
		public void error(string text, Exception e) {
			log(text, Category.Error);
			if (!(e is null))
				log(e.Message, Category.Error);
		}

		public void logToFile(string text) {
			this._buffer.Add(text);
			this.Flush();
		}

		public virtual void Flush() {
			transferDataToFile();
			_buffer.Clear();
		}

		public virtual void transferDataToFile() {
			lock (_buffer) {
				if (_buffer.Count <= 0) return;
				using (var file = file_manager.OpenStreamWrite(file_name, FileMode.Append)) {
					if (binary_mode) {
						file.Position = file.Length;
						BinaryWriter binaryWriter = new BinaryWriter(file);
						foreach (string tow in _buffer.ToArray()) {
							// Each entry is stored as one length-prefixed string ending in a
							// newline, which readDataFromFile reads back entry by entry.
							binaryWriter.Write(tow + "\n");
						}
						binaryWriter.Flush();
					} else {
						file.Position = file.Length;
						StreamWriter sw = new StreamWriter(file);
						foreach (string tow in _buffer.ToArray()) {
							sw.WriteLine(tow);
						}
						sw.Flush();
					}
					file.Close();
				}
				_buffer.Clear();
			}
			// Rotation example: "logs/game.log" over 512 KB is renamed to "logs/game_old.log",
			// overwriting any file already there.
			if (file_manager.FileExists(file_name) && file_manager.GetFileSize(file_name) > max_log_size) {
				var nome = Path.GetFileNameWithoutExtension(file_name);
				var ext = Path.GetExtension(file_name);
				file_manager.RenameFile(file_name, Path.Combine(Path.GetDirectoryName(file_name), nome + "_old" + ext), true);
			}
		}
		public void Close() {
			transferDataToFile();
		}
	}
	public class MemoryLog : Log
	{
		List<string> fullFile = new List<string>();
		/// <summary>
		/// A null file manager does no harm here, because the constructor checks it before deleting
		/// and these overrides never write.
		/// </summary>
		public MemoryLog() : base(null, null, false, false, false) { }

		public override void log(string text, Category cat) {
			fullFile.Add(text);
		}
		public override void Flush() { }

		public override void transferDataToFile() { }
	}

	public class NullLog : Log
	{
		public NullLog() : base(null, null, false, false, false) { }
		public override void log(string text, Category cat) { }
		public override void Flush() { }
		public override void transferDataToFile() { }
	}
}
