/*
 * These tests exercise FileManager_StorageFolder and ZipManager_SharpZipLib in a new temporary
 * folder each time and check each result directly on disk. They cover wildcard listing, the
 * overwrite rules for rename and copy, the lock value, splitting and merging, binary records,
 * moving whole trees while keeping conflicting files, and zip packing and extraction. The last
 * test builds an archive whose entry names point outside the target folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Common;
using Xunit;

namespace Tests
{
	public class StorageTests
	{
		static FileManager_StorageFolder NewFolder(out string path)
		{
			path = TempDir.Make();
			return new FileManager_StorageFolder(path);
		}

		[Fact]
		public void StorageFolderOperationsMatchTheDisk()
		{
			var fm = NewFolder(out string root);
			Assert.True(fm.Empty());
			fm.CreateDirectory("only");
			// A folder that holds only an empty directory no longer counts as empty.
			Assert.False(fm.Empty());
			fm.writeTextToFile("a.txt", "hello");
			fm.writeTextToFile("b.sav", "save");
			// Writing to "sub/c.TXT" creates the missing subfolder.
			fm.writeTextToFile("sub/c.TXT", "nested");
			Assert.Equal("hello", File.ReadAllText(Path.Combine(root, "a.txt")));
			Assert.Equal(5, fm.GetFileSize("a.txt"));
			Assert.True(Math.Abs((fm.GetLastWriteTime("a.txt") - DateTimeOffset.Now).TotalMinutes) < 1);

			// Windows FindFiles patterns, case-insensitive, through GetFiles and GetDirs
			Assert.Equal(new[] { "a.txt" }, fm.GetFiles(".", "*.txt"));
			// '?' matches exactly one character and matching ignores case, so "c.TXT" matches
			// "?.txt".
			Assert.Equal(new[] { "c.TXT" }, fm.GetFiles("sub", "?.txt"));
			// "*.*" lists only the files in the folder itself, not subfolders or their contents.
			Assert.Equal(new[] { "a.txt", "b.sav" }, fm.GetFiles(".", "*.*").OrderBy(s => s).ToArray());
			// GetDirs returns full paths, not names relative to the folder.
			Assert.Equal(new[] { Path.Combine(root, "sub") }, fm.GetDirs("s*"));
			Assert.Empty(fm.GetDirs("x*"));

			fm.RenameFile("a.txt", "d.txt");
			Assert.False(fm.FileExists("a.txt"));
			// Renaming onto an existing file throws unless the third argument is true, which
			// replaces the target.
			Assert.Throws<IOException>(() => fm.RenameFile("b.sav", "d.txt"));
			fm.RenameFile("b.sav", "d.txt", true);
			Assert.Equal("save", File.ReadAllText(Path.Combine(root, "d.txt")));
			fm.CopyFile("d.txt", "e.txt");
			// Copying onto an existing file throws.
			Assert.Throws<IOException>(() => fm.CopyFile("d.txt", "e.txt"));
			using (var s = fm.OpenStreamWrite("e.txt", FileMode.Append))
				s.Write(Encoding.ASCII.GetBytes("!"));
			Assert.Equal("save!", File.ReadAllText(Path.Combine(root, "e.txt")));

			fm.Lock = "owner";
			// The lock value is stored in the folder, so a second instance on the same path reads
			// it back.
			Assert.Equal("owner", new FileManager_StorageFolder(root).Lock);
			fm.DeleteFile("e.txt");
			// Deleting a file that does not exist does not throw.
			fm.DeleteFile("missing.txt");
			Assert.False(File.Exists(Path.Combine(root, "e.txt")));
			fm.DeleteDirectory("sub");
			Assert.False(Directory.Exists(Path.Combine(root, "sub")));
			// The message keeps "{0}" literally, so its braces are not treated as a format string.
			Assert.Contains("cannot open {0}", new SaveException(new Exception("cannot open {0}")).ToString());
		}

		[Fact]
		public void SplitAndMergeRebuildTheFile()
		{
			var fm = NewFolder(out string root);
			var data = Enumerable.Range(0, 250).Select(i => (byte)i).ToArray();
			using (var s = fm.CreateFile("big.bin"))
				s.Write(data);
			// 250 bytes in 100-byte parts gives 100, 100 and 50 bytes, named with three-digit
			// suffixes from 000.
			var parts = fm.split("big.bin", 100);
			Assert.Equal(new[] { "big.bin_part000", "big.bin_part001", "big.bin_part002" }, parts);
			Assert.Equal(50, fm.GetFileSize("big.bin_part002"));
			// With true, merge deletes the parts after writing the rebuilt file.
			fm.merge("big.bin", "copy.bin", true);
			Assert.Equal(data, fm.getBytes("copy.bin"));
			Assert.False(fm.FileExists("big.bin_part000"));
			// a file smaller than a part is not split; a missing one throws
			Assert.Equal(new[] { "copy.bin" }, fm.split("copy.bin", 1000));
			// Assert.Throws requires the exact Exception type, not a subclass.
			Assert.Throws<Exception>(() => fm.split("missing.bin", 10));
		}

		[Fact]
		public void BinarizableWritesReadsAndClones()
		{
			var fm = NewFolder(out string root);
			var dict = new LocalDictionary();
			dict["key"] = new[] { "a", "b" };
			fm.writeToFile("dict.bin", dict);
			var back = fm.readFromFile<LocalDictionary>("dict.bin");
			Assert.Equal(new[] { "a", "b" }, back["key"]);
			var clone = dict.BinaryClone();
			Assert.NotSame(dict, clone);
			Assert.Equal(new[] { "a", "b" }, clone["key"]);
		}

		[Fact]
		public void AllFilesAreListedAndTransferredWithTheirFolders()
		{
			var source = NewFolder(out string sourceRoot);
			var target = NewFolder(out string targetRoot);
			source.writeTextToFile("a.txt", "root");
			source.writeTextToFile("sub/b.txt", "b");
			source.writeTextToFile("sub/deep/c.txt", "c");
			source.writeTextToFile("sub/deep/d.bin", "d");
			// Listed paths are relative to the folder and use '/' between segments.
			Assert.Equal(new[] { "a.txt", "sub/b.txt", "sub/deep/c.txt", "sub/deep/d.bin" }, source.GetAllFiles().OrderBy(s => s).ToArray());
			Assert.Equal(new[] { "sub/deep/d.bin" }, source.GetAllFiles("*.bin"));
			Assert.Equal(new[] { "sub", "sub/deep" }, source.GetSubfolders(".", true).OrderBy(s => s).ToArray());

			// the target's newer copy of b.txt is kept beside an _isobackup copy of the source's
			target.writeTextToFile("sub/b.txt", "newer");
			File.SetLastWriteTime(Path.Combine(targetRoot, "sub/b.txt"), DateTime.Now.AddHours(1));
			source.transferFilesTo(target);
			Assert.Equal("newer", File.ReadAllText(Path.Combine(targetRoot, "sub/b.txt")));
			Assert.Equal("b", File.ReadAllText(Path.Combine(targetRoot, "sub_isobackup/b.txt")));
			Assert.Equal("c", File.ReadAllText(Path.Combine(targetRoot, "sub/deep/c.txt")));
			Assert.Equal("root", File.ReadAllText(Path.Combine(targetRoot, "a.txt")));
			Assert.Empty(source.GetAllFiles());

			// a file that cannot be moved stays, the others move, and the caller hears of it
			source.writeTextToFile("x/f.txt", "new");
			source.writeTextToFile("y.txt", "y");
			target.writeTextToFile("x/f.txt", "old");
			target.writeTextToFile("x_isobackup/f.txt", "older");
			File.SetLastWriteTime(Path.Combine(targetRoot, "x/f.txt"), DateTime.Now.AddHours(-1));
			// Here the target's copy is older and an _isobackup copy already exists. The transfer
			// throws an IOException-derived error, but y.txt still moves and x/f.txt stays in the
			// source.
			Assert.ThrowsAny<IOException>(() => source.transferFilesTo(target));
			Assert.Equal("y", File.ReadAllText(Path.Combine(targetRoot, "y.txt")));
			Assert.True(source.FileExists("x/f.txt"));

			target.DeleteAll();
			Assert.True(target.Empty());
		}

		[Fact]
		public void ZipPacksNestedFoldersAndExtractsThem()
		{
			var fm = NewFolder(out string root);
			fm.writeTextToFile("data/a.txt", "aaaa");
			fm.writeTextToFile("data/sub/b.txt", "bb");
			fm.writeTextToFile("data/sub/olddata/c.txt", "c");
			var zip = new ZipManager_SharpZipLib(fm);
			// With true, subfolders are packed too: 4 + 2 + 1 gives 7 extracted bytes. Without it,
			// only data/a.txt is packed.
			zip.packFolders("all.zip", new List<string> { "data" }, true);
			Assert.Equal(7, zip.getExtractedSize("all.zip", out List<string> entries));
			Assert.Equal(new[] { "data/a.txt", "data/sub/b.txt", "data/sub/olddata/c.txt" }, entries.OrderBy(s => s).ToArray());
			using (var packed = new ICSharpCode.SharpZipLib.Zip.ZipFile(Path.Combine(root, "all.zip")))
				Assert.True(Math.Abs((packed.GetEntry("data/a.txt").DateTime - File.GetLastWriteTime(Path.Combine(root, "data/a.txt"))).TotalSeconds) < 3);
			zip.packFolders("flat.zip", new List<string> { "data" });
			zip.getExtractedSize("flat.zip", out entries);
			Assert.Equal(new[] { "data/a.txt" }, entries);

			var target = NewFolder(out string targetRoot);
			File.Copy(Path.Combine(root, "all.zip"), Path.Combine(targetRoot, "all.zip"));
			var unzip = new ZipManager_SharpZipLib(target);
			// The override folder replaces the top folder "data", and b.txt is excluded by name. A
			// successful extraction sets longOperationState to 1, and the broken archive below
			// sets it to -1.
			unzip.extractFile("all.zip", "copy", new List<string> { "b.txt" });
			Assert.Equal(1, unzip.longOperationState);
			Assert.Equal("c", File.ReadAllText(Path.Combine(targetRoot, "copy/sub/olddata/c.txt")));
			Assert.False(File.Exists(Path.Combine(targetRoot, "copy/sub/b.txt")));
			unzip.extractFile("all.zip");
			Assert.Equal("bb", File.ReadAllText(Path.Combine(targetRoot, "data/sub/b.txt")));

			// A single packed file is stored under its file name only, without its folders.
			zip.packFile("one.zip", "data/sub/b.txt");
			zip.getExtractedSize("one.zip", out entries);
			Assert.Equal(new[] { "b.txt" }, entries);
			// an entry at the archive's root goes into the override folder; a file is packed by its absolute path
			zip.extractFile("one.zip", "solo", null);
			Assert.Equal("bb", File.ReadAllText(Path.Combine(root, "solo/b.txt")));
			// A file given by absolute path is packed as one 4-byte entry.
			zip.packFolders("abs.zip", new List<string> { Path.Combine(root, "data/a.txt") }, false);
			Assert.Equal(4, zip.getExtractedSize("abs.zip", out entries));

			fm.writeTextToFile("broken.zip", "not a zip");
			zip.extractFile("broken.zip");
			Assert.Equal(-1, zip.longOperationState);
		}

		[Fact]
		public void ZipSkipsEntriesThatLeaveTheTargetFolder()
		{
			var fm = NewFolder(out string root);
			string rooted = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".txt");
			using (var s = fm.CreateFile("evil.zip"))
			using (var z = new ICSharpCode.SharpZipLib.Zip.ZipOutputStream(s) { NameTransform = null })
			{
				foreach (var name in new[] { "../outside.txt", rooted, "ok.txt" })
				{
					z.PutNextEntry(new ICSharpCode.SharpZipLib.Zip.ZipEntry(name));
					z.Write(Encoding.ASCII.GetBytes("x"));
				}
			}
			// Extraction writes ok.txt, and neither of the other two entries appears outside the
			// folder.
			new ZipManager_SharpZipLib(fm).extractFile("evil.zip");
			Assert.True(fm.FileExists("ok.txt"));
			Assert.False(File.Exists(Path.Combine(root, "../outside.txt")));
			Assert.False(File.Exists(rooted));
		}
	}
}
