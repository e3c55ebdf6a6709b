/*
 * Exercises the Common library's storage, text, timing and helper code through its public calls
 * and asserts what each returns. The storage tests cover a file manager over the user's isolated
 * store and a cached folder that mounts on demand. The other tests cover the line-based
 * dictionary, the buffered log, the clock-driven scheduler, statistics, clocks and coroutines, the
 * XML dictionary, binary writer and reader pairs, and small helpers. Several tests change static
 * state such as Time.systemClock, Time settings, MyDebug handlers, InsightsPool and an environment
 * variable. Where a test puts that state back at its end, it does so because later tests read the
 * same statics.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using Common;
using Xunit;

namespace Tests
{
	/// <summary>A platform's mount-on-demand folder, as its caller hands one in: mounting is counted.</summary>
	class MountedFolder : FileManager_CachedStorageFolder
	{
		/// <summary>
		/// Mounted reports this field. mounts and unmounts count the overridden calls, so the tests
		/// can check when the base class mounts and releases the folder.
		/// </summary>
		public bool mounted;
		public int mounts, unmounts;
		public MountedFolder(string root) : base("game", root, false) { }
		protected override bool Mounted => mounted;
		/// <summary>
		/// Calls the base Mount first, then marks the folder mounted and counts the mount.
		/// </summary>
		protected override bool Mount(bool for_writing) { base.Mount(for_writing); mounted = true; mounts++; return true; }
		/// <summary>
		/// Counts an unmount only when something was mounted, so a release of an already unmounted
		/// folder is not counted.
		/// </summary>
		protected override void Unmount(bool backup) { if (mounted) unmounts++; mounted = false; }
		protected override string MountFailure => "not mounted";
		protected override string MountPoint => BaseFolder + "/";
	}

	public class CommonTests
	{
		/// <summary>
		/// Round-trips files, listings, a zip and a delete through the isolated user store.
		/// </summary>
		[Fact]
		public void IsolatedStorageManagerWorksInTheUserStore()
		{
#pragma warning disable CS0612
			// Turns off the obsolete-member warning for this one construction.
			var fm = new FileManager_IsolatedStorage();
#pragma warning restore CS0612
			// A fresh folder name for each run keeps leftovers in the shared user store from
			// clashing with this run.
			string folder = "t" + Guid.NewGuid().ToString("N");
			fm.writeTextToFile(folder + "/a.txt", "iso");
			fm.writeTextToFile(folder + "/sub/b.txt", "b");
			fm.writeTextToFile(folder + "/sub/deep/d.txt", "d");
			Assert.True(fm.FileExists(folder + "/a.txt"));
			Assert.Equal("iso", Encoding.ASCII.GetString(fm.getBytes(folder + "/a.txt")));
			// GetFiles answers with names relative to the folder, so "a.txt" and not the full
			// path.
			Assert.Equal(new[] { "a.txt" }, fm.GetFiles(folder, "*.txt"));
			Assert.Equal(3, fm.GetFileSize(folder + "/a.txt"));
			fm.writeAllText(folder + "/sub/w.txt", new StringBuilder("w"));
			Assert.Equal(new[] { "b.txt", "w.txt" }, fm.GetFiles(folder + "/sub", "*").OrderBy(s => s));
			// With the recursive flag, subfolders come back relative to the folder, one level down
			// as "sub/deep".
			Assert.Equal(new[] { "sub", "sub/deep" }, fm.GetSubfolders(folder, true).OrderBy(s => s));
			// The zip is listed and deleted before the asserts on its entries, so a failed assert
			// leaves no zip behind in the store.
			new ZipManager_SharpZipLib(fm).packFolders(folder + ".zip", new List<string> { folder }, true);
			new ZipManager_SharpZipLib(fm).getExtractedSize(folder + ".zip", out List<string> entries);
			fm.DeleteFile(folder + ".zip");
			Assert.Contains(folder + "/sub/w.txt", entries);
			Assert.Contains(folder + "/sub/deep/d.txt", entries);
			fm.RenameFile(folder + "/a.txt", folder + "/c.txt");
			Assert.False(fm.FileExists(folder + "/a.txt"));
			// DeleteDirectory removes the folder together with its files and nested folders, as
			// the last assert checks.
			fm.DeleteDirectory(folder);
			Assert.False(fm.DirectoryExists(folder));
			Assert.False(fm.FileExists(folder + "/sub/b.txt"));
		}

		[Fact]
		public void CachedFolderMountsOnDemandAndUnmountsWhenStreamsClose()
		{
			string root = TempDir.Make();
			File.WriteAllText(Path.Combine(root, "old.txt"), "12345");
			var fm = new MountedFolder(root);
			// Construction mounts once and releases again: the folder starts unmounted with one
			// unmount already counted.
			Assert.False(fm.mounted);
			Assert.Equal(1, fm.unmounts);

			var stream = fm.OpenStreamWrite("new.txt", FileMode.Create);
			Assert.True(fm.mounted);
			// Ending storage access while a stream is still open leaves the folder mounted. Once
			// the stream is disposed, the call with true unmounts it.
			fm.EndStorageAccess(StorageAccessRequest.SaveGame, false);
			Assert.True(fm.mounted);
			stream.Write(new byte[] { 1, 2, 3 });
			stream.Dispose();
			fm.EndStorageAccess(StorageAccessRequest.SaveGame, true);
			Assert.False(fm.mounted);
			Assert.Equal(3, new FileInfo(Path.Combine(root, "new.txt")).Length);
			Assert.Equal(3, fm.GetFileSize("new.txt"));
			// The second size query is answered from the cache, so the mount count stays the same.
			int mounts = fm.mounts;
			Assert.Equal(3, fm.GetFileSize("new.txt"));
			Assert.Equal(mounts, fm.mounts);
			// the caches answer by the caller's name: a rewrite drops the size, a delete both entries
			using (var rewrite = fm.OpenStreamWrite("new.txt", FileMode.Create))
				rewrite.Write(new byte[10]);
			Assert.Equal(10, fm.GetFileSize("new.txt"));
			// The last write time is cached, so a date changed on disk behind the manager is not
			// seen.
			File.SetLastWriteTime(Path.Combine(root, "new.txt"), new DateTime(2001, 1, 1));
			Assert.NotEqual(2001, fm.GetLastWriteTime("new.txt").Year);
			fm.DeleteFile("new.txt");
			// After the delete the cached entries are gone, and the size lookup reaches the
			// missing file and throws.
			Assert.Throws<FileNotFoundException>(() => fm.GetFileSize("new.txt"));
			// append mode adds to the end of what is there
			foreach (var part in new[] { "ab", "cd" })
				using (var append = fm.OpenStreamWrite("log.txt", FileMode.Append))
					append.Write(Encoding.ASCII.GetBytes(part));
			Assert.Equal("abcd", File.ReadAllText(Path.Combine(root, "log.txt")));
		}

		[Fact]
		public void DictionaryTextParsesWritesAndConverts()
		{
			// Each key stands alone on its line, and its values follow indented by a tab or by
			// eight spaces.
			string text = "name\n\tHero\n        Second\nflag\n\ttrue\ncount\n\tlots\n\t12\n";
			var dict = new LocalDictionary(new StringReader(text));
			Assert.Equal(new[] { "Hero", "Second" }, dict["name"]);

			var tw = new StringWriter();
			dict.text_write(tw);
			// Writing normalizes both indents to tabs. Carriage returns are stripped so the
			// comparison also holds with Windows newlines.
			Assert.Equal(text.Replace("        ", "\t"), tw.ToString().Replace("\r", ""));
			var ms = new MemoryStream();
			using (var sw = new StreamWriter(ms, Encoding.ASCII, 1024, true))
			{
				new LocalDictionary { { "b", new[] { "two\nlines" } }, { "a", new[] { "one" } } }.Write(sw);
				new LocalDictionary { { "k", new[] { "v" } } }.WriteNoKeys(sw);
			}
			// Write puts the keys in order, a before b, and splits a value with a newline into two
			// indented lines. WriteNoKeys leaves an empty line where the key was.
			Assert.Equal("a\n\tone\nb\n\ttwo\n\tlines\n\nv\n", Encoding.ASCII.GetString(ms.ToArray()).Replace("\r", ""));

			var back = new LocalDictionary(new BinaryReader(new MemoryStream(Bytes(dict.binary_write))));
			Assert.Equal(dict["count"], back["count"]);

			int number = 5;
			// A value that does not parse ("lots" at index 0) leaves the ref untouched. So do an
			// index past the end and a missing key.
			dict.TryGetInt("count", 0, ref number);
			Assert.Equal(5, number);
			dict.TryGetInt("count", 1, ref number);
			Assert.Equal(12, number);
			dict.TryGetInt("count", 9, ref number);
			dict.TryGetInt("missing", 0, ref number);
			Assert.Equal(12, number);
			bool flag = false;
			dict.TryGetBool("flag", 0, ref flag);
			Assert.True(flag);
			// "Hero" is not a bool, so the flag keeps its earlier true.
			dict.TryGetBool("name", 0, ref flag);
			Assert.True(flag);

			var mapped = new LocalDictionary { { "x", new[] { "ba" } } };
			// Each character becomes its index in the list plus 32: "ba" maps to 33 then 32.
			mapped.remap(new List<char> { 'a', 'b' });
			Assert.Equal(new string(new[] { (char)33, (char)32 }), mapped["x"][0]);
			// A character that is absent from the list throws.
			Assert.Throws<Exception>(() => mapped.remap(new List<char> { 'a' }));
		}

		/// <summary>
		/// Runs a writer against a memory stream and returns the bytes it wrote.
		/// </summary>
		static byte[] Bytes(Action<BinaryWriter> write)
		{
			var ms = new MemoryStream();
			write(new BinaryWriter(ms));
			return ms.ToArray();
		}

		[Fact]
		public void LogWritesCategoriesFlushesReadsNewestFirstAndRotates()
		{
			var fm = new FileManager_StorageFolder(TempDir.Make());
			// Refreshes the shared clock so the log's timestamps come from the current time.
			Time.systemClock.Update();
			// With buffer_size 2 the first line stays in memory, which is why no file exists yet.
			// The error entry then writes both out.
			var log = new Log(fm, "game.log") { buffer_size = 2 };
			log.log("first");
			Assert.False(fm.FileExists("game.log"));
			log.error("broken", new InvalidOperationException("why"));
			// Entries come back newest first: the error entry at index 0, the earlier GENERAL
			// entry last.
			var lines = log.readDataFromFile();
			Assert.Equal(3, lines.Count);
			Assert.StartsWith("ERROR: <", lines[0]);
			Assert.EndsWith("> why\n", lines[0]);
			Assert.StartsWith("GENERAL: <", lines[2]);
			Assert.EndsWith("> first\n", lines[2]);

			// This log writes the formatted text alone, with no category or time prefix, as the
			// read-back shows.
			var text = new Log(fm, "plain.txt", false, false, false);
			text.log("{0}+{1}", 1, 2);
			text.Close();
			Assert.Equal("1+2\n", File.ReadAllText(fm.getWinPath("plain.txt")).Replace("\r", ""));
			// A log whose file does not exist reads as an empty list.
			Assert.Empty(new Log(fm, "none.log").readDataFromFile());

			// Ten 60000-character lines, about 600000 bytes, pass the size limit. The file is
			// moved to big_old.log and the current one stays under 524288 bytes.
			var big = new Log(fm, "logs/big.log", true, false, true) { buffer_size = 1 };
			for (int i = 0; i < 10; i++)
				big.log(new string('x', 60000));
			Assert.True(fm.FileExists("logs/big_old.log"));
			Assert.True(fm.GetFileSize("logs/big.log") < 524288);

			// MemoryLog and NullLog reach no file: nothing is buffered for one, and Close has nothing to write
			foreach (var quiet in new Log[] { new MemoryLog(), new NullLog() })
			{
				quiet.log("kept in memory");
				quiet.Close();
				Assert.Empty(quiet._buffer);
			}
		}

		[Fact]
		public void SchedulerRunsDelayedPeriodicRetriedAndRequestedTasks()
		{
			// Tasks run only after Start and never while paused; the test drives every step
			// through the shared system clock.
			var scheduler = new Scheduler(0);
			var start = DateTimeOffset.UtcNow;
			Time.systemClock.Now = start;
			var runs = new List<string>();
			bool succeed = false;
			scheduler.Schedule(new ScheduledTask("periodic", () => runs.Add("periodic"), 10, 60));
			scheduler.Schedule(new ScheduledTask("once", () => runs.Add("once"), 5, 0));
			scheduler.Schedule(new ScheduledTask("retry", o => { runs.Add("retry"); return succeed; }, 20, 0, 30));

			Time.systemClock.Now = start.AddSeconds(100);
			// Before Start, Update runs nothing even though all three tasks are due.
			scheduler.Update();
			Assert.Empty(runs);
			scheduler.Start();
			for (int i = 0; i < 6; i++)
				scheduler.Update();
			// The tasks run in the order of their delays: 5 s, 10 s and 20 s.
			Assert.Equal(new[] { "once", "periodic", "retry" }, runs);

			// the failed task is retried 30 s later, the periodic one runs again after 60 s
			runs.Clear();
			succeed = true;
			// The retry failed at 100 s and is due again at 130 s. The periodic task is not due
			// until 160 s.
			Time.systemClock.Now = start.AddSeconds(135);
			for (int i = 0; i < 6; i++)
				scheduler.Update();
			Assert.Equal(new[] { "retry" }, runs);
			Time.systemClock.Now = start.AddSeconds(200);
			for (int i = 0; i < 6; i++)
				scheduler.Update();
			Assert.Equal(new[] { "retry", "periodic" }, runs);
			// A request does not run the task at once, and an unknown name is ignored: the count
			// stays at 3.
			scheduler.Request("periodic");
			scheduler.Request("unknown");
			Assert.Equal(3, runs.Count);
			scheduler.Pause();
			Time.systemClock.Now = start.AddSeconds(1000);
			scheduler.Update();
			Assert.Equal(3, runs.Count);

			// a requested task moves back in the order, so the one due next still runs on time
			var ordered = new Scheduler(0);
			ordered.Start();
			runs.Clear();
			Time.systemClock.Now = start;
			ordered.Schedule(new ScheduledTask("first", () => runs.Add("first"), 10, 60));
			ordered.Schedule(new ScheduledTask("second", () => runs.Add("second"), 20, 60));
			// The requested task runs on the next Update, ahead of "second" (due at 20 s). By 30 s
			// both have run once.
			ordered.Request("first");
			Time.systemClock.Now = start.AddSeconds(30);
			ordered.Update();
			Assert.Equal(new[] { "first", "second" }, runs);
			// Hands the clock back to real time for later tests.
			Time.systemClock.Update();
		}

		[Fact]
		public void StatisticsClocksAndCoroutines()
		{
			var stats = new Statistical();
			// With no measures the mean is NaN.
			Assert.True(double.IsNaN(stats.mean));
			foreach (var v in new[] { 2.0, 4, 4, 4, 5, 5, 7, 9 })
				stats.addMeasure(v);
			// The eight values sum to 40, so the mean is 5. Their population deviation is 2, so 8
			// lies (8 - 5) / 2 = 1.5 deviations out.
			Assert.Equal(5, stats.mean);
			Assert.Equal(2, stats.dev, 1);
			Assert.Equal(1.5, stats.Discordancy(8), 1);
			// The comma is replaced so the check holds under cultures that use a decimal comma.
			Assert.Equal("5.0 +- 2.0", stats.ToString().Replace(',', '.'));

			// With refresh_frames 3 the clock moves only on every third Time.Update, counted from
			// frames 0.
			Time.refresh_frames = 3;
			Time.frames = 0;
			Time.NetworkCompensation = 3600;
			var before = Time.systemClock.Now;
			Time.Update();
			Time.Update();
			Assert.Equal(before, Time.systemClock.Now);
			Time.Update();
			Assert.NotEqual(before, Time.systemClock.Now);
			// A compensation of 3600 seconds puts the network clock one hour behind the system
			// clock, and Compensate subtracts that hour.
			Assert.Equal(1, (Time.systemClock.Now - Time.networkClock.Now).TotalHours, 1);
			Assert.Equal(Time.systemClock.Now.AddHours(-1), Time.networkClock.Compensate(Time.systemClock.Now));
			// Resets the shared Time settings for later tests.
			Time.NetworkCompensation = 0;
			Time.refresh_frames = 20;

			var steps = new List<string>();
			// A yielded IEnumerator runs as a sub coroutine to its end before the outer routine
			// resumes, which takes four updates here.
			CoroutineManager.Add(Routine(steps));
			for (int i = 0; i < 4; i++)
				CoroutineManager.Update();
			Assert.Equal(new[] { "start", "inner 1", "inner 2", "end" }, steps);
			// a routine that ends on a plain step leaves the list
			var plain = new Steps();
			CoroutineManager.Add(plain);
			for (int i = 0; i < 5; i++)
				CoroutineManager.Update();
			// MoveNext is called a third time, returns false, and the routine is never moved again
			// in the remaining updates.
			Assert.Equal(3, plain.moves);
			// a routine may start another during Update, and a sub coroutine's own sub coroutine runs too
			steps.Clear();
			var started = new List<string>();
			CoroutineManager.Add(Nested(steps, started));
			for (int i = 0; i < 6; i++)
				CoroutineManager.Update();
			Assert.Equal(new[] { "start", "inner 1", "inner 2", "end", "done" }, steps);
			Assert.Equal(new[] { "inner 1", "inner 2" }, started);
			Time.systemClock.Update();
			// The pause enumerator stays true until 0.05 s have passed on the refreshed system
			// clock. The 80 ms sleep passes that.
			var pause = CoroutineManager.Pause(0.05f);
			Assert.True(pause.MoveNext());
			System.Threading.Thread.Sleep(80);
			Time.systemClock.Update();
			Assert.False(pause.MoveNext());
		}

		class Steps : IEnumerator
		{
			public int moves;
			/// <summary>
			/// True on moves 1 and 2, false from the third call on.
			/// </summary>
			public bool MoveNext() { return ++moves <= 2; }
			public object Current { get { return null; } }
			public void Reset() { }
		}

		static IEnumerator Routine(List<string> steps)
		{
			steps.Add("start");
			yield return Inner(steps);
			steps.Add("end");
		}

		static IEnumerator Nested(List<string> steps, List<string> started)
		{
			CoroutineManager.Add(Inner(started));
			yield return Routine(steps);
			steps.Add("done");
		}

		static IEnumerator Inner(List<string> steps)
		{
			steps.Add("inner 1");
			yield return null;
			steps.Add("inner 2");
		}

		/// <summary>
		/// SDictionary serializes through XmlSerializer as a field of a public class.
		/// </summary>
		public class Holder { public SDictionary<string, int> values = new SDictionary<string, int>(); }

		[Fact]
		public void XmlDictionaryRoundTrips()
		{
			var serializer = new XmlSerializer(typeof(Holder));
			var holder = new Holder();
			holder.values["a"] = 1;
			holder.values["b"] = 2;
			var sw = new StringWriter();
			serializer.Serialize(sw, holder);
			var back = (Holder)serializer.Deserialize(new StringReader(sw.ToString()));
			Assert.Equal(holder.values, back.values);
			// An empty values element reads back as an empty dictionary, not null.
			var empty = (Holder)serializer.Deserialize(new StringReader("<Holder><values /></Holder>"));
			Assert.Empty(empty.values);
		}

		[Fact]
		public void BinaryWritersAreReadBackByTheirReaders()
		{
			var ms = new MemoryStream();
			var bw = new BinaryWriter(ms);
			// Each collection is read back below by its paired reader, in the same order. Null
			// strings survive in dictionaries and lists.
			new Dictionary<int, string> { { 1, "one" }, { 2, null } }.binary_write(bw);
			new Dictionary<string, int> { { "x", 7 } }.binary_write(bw);
			new Dictionary<int, int> { { 3, 4 } }.binary_write(bw);
			new Dictionary<int, bool> { { 5, true } }.binary_write(bw);
			new[] { true, false }.binary_write(bw);
			new long[] { long.MaxValue }.binary_write(bw);
			new[] { 1, 2 }.binary_write(bw);
			new[] { "s", "" }.binary_write(bw);
			new List<string> { "l", null }.binary_write(bw);
			new List<float> { 1.5f }.binary_write(bw);
			new List<int> { 9 }.binary_write(bw);
			// A hand-written count of 1 and one long read back as the list { -9 }: a list is an
			// Int32 count followed by its items.
			bw.Write(1); bw.Write(-9L);
			new List<bool> { true }.binary_write(bw);
			bw.Write((byte)7);
			ms.Position = 0;
			var br = new BinaryReader(ms);
			Assert.Equal(new Dictionary<int, string> { { 1, "one" }, { 2, null } }, br.ReadDictionaryInt32String());
			Assert.Equal(7, br.ReadDictionaryStringInt32()["x"]);
			Assert.Equal(4, br.ReadDictionaryInt32Int32()[3]);
			Assert.True(br.ReadDictionaryInt32Bool()[5]);
			Assert.Equal(new[] { true, false }, br.ReadArrayBool());
			Assert.Equal(new[] { long.MaxValue }, br.ReadArrayInt64());
			Assert.Equal(new[] { 1, 2 }, br.ReadArrayInt32());
			Assert.Equal(new[] { "s", "" }, br.ReadArrayString());
			Assert.Equal(new List<string> { "l", null }, br.ReadListString());
			Assert.Equal(new List<float> { 1.5f }, br.ReadListSingle());
			Assert.Equal(new List<int> { 9 }, br.ReadListInt32());
			Assert.Equal(new List<long> { -9 }, br.ReadListInt64());
			// IsEOF stays false until the last byte has been read.
			Assert.False(br.IsEOF());
			Assert.Equal(new List<bool> { true }, br.ReadListBool());
			Assert.False(br.IsEOF());
			br.ReadByte();
			Assert.True(br.IsEOF());

			var color = new Microsoft.Xna.Framework.Color(1, 2, 3, 4);
			ms = new MemoryStream();
			color.binary_write(new BinaryWriter(ms));
			ms.Position = 0;
			Assert.Equal(color, new BinaryReader(ms).ReadColor());
		}

		[Flags] enum Rights { None = 0, Read = 2, Write = 4 }

		[Fact]
		public void SmallHelpersKeepTheirRules()
		{
			// A FixedList of 3 keeps only the newest three of the five values added.
			var list = new FixedList<int>(3);
			for (int i = 1; i <= 5; i++)
				list.Add(i);
			Assert.Equal(new[] { 3, 4, 5 }, list);

			Assert.True(WPSupportExtensions.HasFlag(Rights.Read | Rights.Write, Rights.Write));
			Assert.False(WPSupportExtensions.HasFlag(Rights.Read, Rights.Write));
			// Checking a flag of another enum type throws ArgumentException.
			Assert.Throws<ArgumentException>(() => WPSupportExtensions.HasFlag(Rights.Read, DayOfWeek.Monday));

			var logged = new List<string>();
			Action<int, string, Exception> handler = (severity, text, e) => logged.Add(severity + text + (e == null ? "" : e.Message));
			MyDebug.MessageLogged += handler;
			MyDebug.LogMessage(3, "note");
			MyDebug.LogError(9, "fail", new Exception("!"));
			// The handler is removed again so later messages do not land in this test's list.
			MyDebug.MessageLogged -= handler;
			Assert.Equal(new[] { "3note", "9fail!" }, logged);

			// The pool is static, so it is cleared first. Messages then come out first in, first
			// out, and null once the queue is empty.
			InsightsPool.MessageQueue.Clear();
			var first = InsightsPool.AddMessage(new Exception("a"));
			InsightsPool.AddMessage(new Exception("b"));
			Assert.True(InsightsPool.errorReported);
			Assert.Same(first, InsightsPool.GetMessage());
			Assert.Equal("b", InsightsPool.GetMessage().Exception.Message);
			Assert.Null(InsightsPool.GetMessage());

			Assert.Equal(2, RPG.Extensions.FindIndex(new[] { 5, 6, 7 }, x => x == 7));
			Assert.Equal(-1, RPG.Extensions.FindIndex(new[] { 5 }, x => x == 7));
			Assert.Equal("abc", RPG.Extensions.LimitLength("abcdef", 3));
			// With the flag, ".." is added after a cut. A string already within the limit comes
			// back unchanged.
			Assert.Equal("abc..", RPG.Extensions.LimitLength("abcdef", 3, true));
			Assert.Equal("ab", RPG.Extensions.LimitLength("ab", 3, true));
		}

		[Fact]
		public void DeviceFoldersLieUnderExternalStorage()
		{
			string device = TempDir.Make();
			// EXTERNAL_STORAGE is process-wide; the user-data and support folders are built under
			// it, while the cache folder path does not follow it.
			Environment.SetEnvironmentVariable("EXTERNAL_STORAGE", device);
			Assert.Equal(Path.Combine(device, "Data", "G", "Saves"), SystemPaths.UserDataFolder("G", true));
			Assert.Equal(Path.Combine(device, "Data", "G", "Data"), SystemPaths.ApplicationSupportFolder("G", true));
			Assert.Equal("/sdcard/Data/G/Data", SystemPaths.CacheFolder("G", true));
			Assert.Equal("", SystemPaths.ApplicationGroupFolder("shared", "sub"));
		}
	}
}
