/*
 * Wraps a storage folder that must be mounted before use: every file operation first calls
 * MountIfRequired, and the folder is unmounted again once no tracked stream is still open. Streams
 * handed out are tracked by weak reference in connectedStreams. refreshConnectedStreams prunes the
 * closed or collected ones and unmounts when none remain, either at once after EndStorageAccess or
 * on the 120th Update without access. File sizes and write times are cached per path string,
 * seeded by the constructor and updated or evicted by writes, deletes, copies and renames of
 * files. Subclasses supply Mounted, Mount, Unmount, MountPoint and MountFailure.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;

namespace Common
{
	public abstract class FileManager_CachedStorageFolder : FileManager_StorageFolder
	{
		// use this to check at runtime whether the current thread is from the main thread (the one that created mountUnits)
		private static int mainThreadId;
		/// <summary>
		/// mainThreadId is static and is set by each constructor, so this compares against the
		/// thread that built the most recent instance.
		/// </summary>
		public static bool IsMainThread => Thread.CurrentThread.ManagedThreadId == mainThreadId;
		public static string game_name = "Unnamed";

		private Dictionary<string, DateTimeOffset> cached_write_times = new Dictionary<string, DateTimeOffset>();
		private Dictionary<string, long> cached_file_sizes = new Dictionary<string, long>();

		protected List<ConnectedStream> connectedStreams = new List<ConnectedStream>();

		public FileManager_CachedStorageFolder(string name, string base_folder, bool is_cloud) : base(base_folder, is_cloud) {

			mainThreadId = Thread.CurrentThread.ManagedThreadId;
			game_name = name;
			connectedStreams = new List<ConnectedStream>();

			// Seeds both caches from a full scan using the base getters, because the overrides
			// would consult the still-empty cache. Initialized is set only when this mount
			// succeeds.
			if (this.Mount(false)) {
				DirectoryRecursiveActionFiles(".", x => {
					cached_file_sizes[x] = base.GetFileSize(x);          // don't use the cache
					cached_write_times[x] = base.GetLastWriteTime(x);    // don't use the cache
				});
				this.Unmount(false);
				Initialized = true;
			}
		}
		public override DateTimeOffset GetLastWriteTime(string filename) {
			DateTimeOffset dto = DateTimeOffset.MinValue;
			// A miss mounts for reading and caches the value. Entries are keyed by the exact
			// string, so two spellings of one path are cached separately.
			if (!cached_write_times.TryGetValue(filename, out dto)) {
				MountIfRequired(false);
				dto = File.GetLastWriteTime(getWinPath(filename));
				cached_write_times[filename] = dto;
			}

			return dto;
		}

		public override long GetFileSize(string filename) {
			long size = 0;
			if (!cached_file_sizes.TryGetValue(filename, out size)) {
				MountIfRequired(false);
				size = base.GetFileSize(filename);
				cached_file_sizes[filename] = size;
			}
			return size;
		}
		public override void Update() {
			if (!this.Mounted) return;
			refreshConnectedStreams(immediate_unmount: false);
		}
		public override void OnGameDeactivated() {
			base.OnGameDeactivated();

			if (Mounted) {
				// Gives open streams up to ten rounds of roughly 10 ms each to be closed or
				// collected. After that the folder is unmounted anyway, passing along any pending
				// backup request.
				for (int n_try = 10; Mounted && n_try > 0; n_try--) {
					refreshConnectedStreams(immediate_unmount: true);
					Thread.Sleep(10);
				}
				if (Mounted) {
					Unmount(backup_requested);
					backup_requested = false;
				}
			}
		}

		/// <summary>
		/// Holds the OR of the backup flags passed to EndStorageAccess since the last unmount; it
		/// is handed to Unmount and then cleared.
		/// </summary>
		public bool backup_requested = false;
		protected abstract bool Mounted { get; }




		public override void BeginStorageAccess(StorageAccessRequest request_id, bool for_writing) {
			MountIfRequired(for_writing);
			base.BeginStorageAccess(request_id, for_writing);
		}
		public override void EndStorageAccess(StorageAccessRequest request_id, bool backup) {
			base.EndStorageAccess(request_id, backup);
			backup_requested |= backup;
			refreshConnectedStreams(immediate_unmount: true);
		}
		private int debug_counter = 0;
		private void refreshConnectedStreams(bool immediate_unmount) {
			if (connectedStreams.Count > 0) {
				connectedStreams.RemoveAll(x => {
					// A stream counts as gone when it has been collected or when it neither reads
					// nor writes, which is how a closed Stream reports itself.
					return !x.IsAlive || !(((Stream)x.reference.Target).CanRead || ((Stream)x.reference.Target).CanWrite);
				});
			}
			// debug_counter cycles through 0..119 and is reset to 0 by each mount request. With
			// immediate_unmount false, an unmount is therefore attempted only on the 120th call
			// after the last storage access, and only if no stream is left.
			debug_counter = (debug_counter + 1) % 120;
			if (immediate_unmount || debug_counter == 0) {
				// try unmounting when all writing ops are gone 
				if (connectedStreams.Count == 0) {
					Unmount(backup_requested);
					backup_requested = false;
				}
			}
		}

		protected virtual bool Mount(bool for_writing) {
			// Subclasses override this to mount. Resetting the counter gives a fresh mount the
			// full 120-call grace period before Update tries to unmount it.
			debug_counter = 0;
			return true;
		}

		public DateTimeOffset timeNow => DateTimeOffset.Now;

		public override void writeAllText(string fileName, StringBuilder sb) {
			MountIfRequired(true);
			base.writeAllText(fileName, sb);

			// The write time becomes now and the size is evicted, so the next GetFileSize reads it
			// from disk.
			cached_write_times[fileName] = timeNow;
			cached_file_sizes.Remove(fileName);
		}
		#region stream management and access
		void ConnectStream(Stream stream, string caller) {
			connectedStreams.Add(new ConnectedStream(stream, caller));
		}
		public override Stream OpenStreamRead(string name) {
			MountIfRequired(false);
			Stream s = base.OpenStreamRead(name);
			ConnectStream(s, string.Format("OpenStreamRead {0}", name));
			return s;
		}



		public override Stream OpenStreamWrite(string relative_name, FileMode mode) {
			MountIfRequired(true);
			Stream s;
			var WinPath = getWinPath(relative_name);
			var dirname = System.IO.Path.GetDirectoryName(WinPath);
			if (dirname != null && dirname.Length > 0 && !DirectoryExists(dirname)) {
				CreateDirectory(dirname);
			}
			// Any mode other than Append opens with FileMode.Create, which creates or truncates
			// the file; for example, FileMode.Open still empties an existing file.
			if (mode == FileMode.Append) {
				s = File.Open(WinPath, FileMode.Append, FileAccess.Write);
				ConnectStream(s, "OpenStreamWriteAppend");
			} else {
				s = File.Open(WinPath, FileMode.Create, FileAccess.Write);
				ConnectStream(s, string.Format("OpenStreamWriteCreate {0}", relative_name));
			}
			cached_write_times[relative_name] = timeNow;
			cached_file_sizes.Remove(relative_name);
			return s;
		}

		private static bool activeSaveForReadOnly = false;
		protected void MountIfRequired(bool requestForWrite) {
			debug_counter = 0;

			// activeSaveForReadOnly is static and shared across instances. A write request against
			// a read-only mount drops tracking of all remaining streams and unmounts without
			// backup, so the remount below can be for writing.
			if (Mounted & requestForWrite && activeSaveForReadOnly) {
				// if android/IOS wants to write we need to ensure there are no streams open
				refreshConnectedStreams(immediate_unmount: false);
				int num_connected = this.connectedStreams?.Count ?? 0;
				if (num_connected > 0) {
					connectedStreams.Clear();
				}
				Unmount(false);
				activeSaveForReadOnly = false;
			}

			// A read request made while mounted for writing keeps the write mount, because the
			// read-only flag changes only when a mount happens.
			if (!Mounted) {
				if (!Mount(requestForWrite) && !Mounted) {
					throw new Exception(MountFailure);
				}
				// is mounted for read only?
				activeSaveForReadOnly = !requestForWrite;
			}
		}

		// only cached class support direct WinPath since it's supposed to be high level access
		public override string getWinPath(string path) {
			MountIfRequired(false);
			if (!Mounted) {
				throw new Exception(MountFailure);
			}

			// Example with MountPoint "/mnt" and base_folder "data": "/mnt/x" is kept as is,
			// "mnt/x" becomes "/mnt/x", and "./a.txt" becomes "/mnt/data/./a.txt", which the
			// Replace below turns into "/mnt/data/a.txt".
			if (!path.StartsWith(MountPoint)) {
				if (path.StartsWith(MountPoint.Substring(1))) {
					path = MountPoint.Remove(1) + path;
				} else {
					path = Path.Combine(MountPoint, base_folder, path);
				}
			}
			path = path.Replace("./", "");
			return path;
		}
		#endregion

		// ************** strictly need scanning, so we mount on demand **********
		// if you store into an array or list then the memory will last longer than the file-handle!

		public override string[] GetDirs(string name) {
			MountIfRequired(false);
			return base.GetDirs(name);
		}

		public override string[] GetSubfolders(string name, bool recursive) {
			MountIfRequired(false);
			return base.GetSubfolders(name, recursive);
		}
		public override string[] GetFiles(string path, string pattern) {
			MountIfRequired(false);
			return base.GetFiles(path, pattern);
		}
		// call this AFTER unmount, to clean disc space from temporary files or leftovers
		public override void CleanUp() { base.CleanUp(); }

		public override bool FileExists(string filename) {
			MountIfRequired(false);
			return base.FileExists(filename);
		}

		public override bool DirectoryExists(string directoryName) {
			MountIfRequired(false);
			return base.DirectoryExists(directoryName);
		}

		#region write PATH commands causing invalidations
		public override void DeleteFile(string target_filename) {
			MountIfRequired(true);
			base.DeleteFile(target_filename);
			if (cached_write_times.ContainsKey(target_filename)) cached_write_times.Remove(target_filename);
			if (cached_file_sizes.ContainsKey(target_filename)) cached_file_sizes.Remove(target_filename);
		}
		public override void DeleteDirectory(string dirname) {
			if (!DirectoryExists(dirname)) { return; }    // save resource mounting!
			MountIfRequired(true);
			// Deleting file by file through DeleteFile keeps both caches free of entries under the
			// removed folder.
			DirectoryRecursiveActionFiles(dirname, x => { DeleteFile(x); });
			base.DeleteDirectory(dirname);
		}
		public override bool FileFromStream(string relative_filename, Stream stream) {
			MountIfRequired(true);
			return base.FileFromStream(relative_filename, stream);
		}
		public override void CreateDirectory(string directoryName) {
			MountIfRequired(true);
			base.CreateDirectory(directoryName);
		}

		public override Stream CreateFile(string entryFileName) {
			MountIfRequired(true);
			return OpenStreamWrite(entryFileName);
		}

		public override void CopyFile(string source, string target) {
			MountIfRequired(true);
			base.CopyFile(source, target);
			cached_write_times[target] = timeNow;
			cached_file_sizes.Remove(target);
		}

		public override void RenameFile(string original_filename, string backup_name, bool overwrite) {
			MountIfRequired(true);
			base.RenameFile(original_filename, backup_name, overwrite);
			// The old name's cache entries are dropped and the new name is stamped with the
			// current time; its size is left to be read on demand.
			if (cached_write_times.ContainsKey(original_filename)) cached_write_times.Remove(original_filename);
			if (cached_file_sizes.ContainsKey(original_filename)) cached_file_sizes.Remove(original_filename);
			cached_write_times[backup_name] = timeNow;
			cached_file_sizes.Remove(backup_name);
		}
		public override void RenameDirectory(string original_foldername, string backup_foldername) {
			MountIfRequired(true);
			base.RenameDirectory(original_foldername, backup_foldername);
		}
		#endregion

		public override Int64 getAvailableSpace() {
			MountIfRequired(false);
			return base.getAvailableSpace();
		}

		protected abstract void Unmount(bool backup);
		protected abstract string MountFailure { get; }
		protected abstract string MountPoint { get; }

		/// <summary>
		/// The weak reference lets an abandoned, unclosed stream be collected and stop blocking
		/// unmount. method labels the call that opened the stream.
		/// </summary>
		protected class ConnectedStream
		{
			public int age;
			public WeakReference reference;
			public string method;
			public ConnectedStream(Stream stream, string method) {
				reference = new WeakReference(stream);
				this.method = method;
			}
			public bool IsAlive => reference.IsAlive;
		}
	}
}
