/*
 * Implements the shared FileManager operations on the application's per-user isolated store, so
 * every name is a store-relative path and getWinPath returns it unchanged. The constructor opens
 * the store once and keeps it in storage_isolated, and every later call goes through it. Writes
 * create missing parent folders first. Folder removal empties a folder bottom-up: files first,
 * then subfolders deepest first, then the folder itself.
 */
using System;
using System.IO;
using Common;
using System.IO.IsolatedStorage;
using System.Threading;
using System.Collections.Generic;
using System.Text;
using System.Linq;


[Obsolete]
public class FileManager_IsolatedStorage : FileManager
{
    /// <summary>
    /// Opened once by the constructor; every operation in the class reads or writes through this
    /// store.
    /// </summary>
    public IsolatedStorageFile storage_isolated;

    #region Public

    public FileManager_IsolatedStorage()
    {
        saveMethod = SaveMethod.ISOLATEDSTORAGE;
        storage_isolated = GetIsolatedStore();
    }

    /// <summary>
    /// Empty
    /// </summary>
    public override bool Empty()
    {
        // Only the store's root level is checked; true when it holds neither files nor folders.
        return storage_isolated.GetFileNames().Length == 0 && storage_isolated.GetDirectoryNames().Length == 0;
    }

    #endregion

    #region FileManager
    public static IsolatedStorageFile GetIsolatedStore()
    {
        return IsolatedStorageFile.GetUserStoreForApplication();
    }

    public override Stream OpenStreamRead(string name)
    {
        // FileShare.None keeps the file exclusive while the stream is open, and FileMode.Open
        // throws when the file is missing.
        return new IsolatedStorageFileStream(name, FileMode.Open, FileAccess.Read, FileShare.None, storage_isolated);
    }

    public override Stream OpenStreamWrite(string name, FileMode mode)
    {
        // The parent folder is created first so a write into a new subfolder does not fail.
        if (!storage_isolated.DirectoryExists(Path.GetDirectoryName(name)))
        {
            storage_isolated.CreateDirectory(Path.GetDirectoryName(name));
        }

        return new IsolatedStorageFileStream(name, mode, FileAccess.Write, FileShare.None, storage_isolated);
    }


    #region Directory

    public override string[] GetDirs(string name)
    {
        return storage_isolated.GetDirectoryNames(name);
    }


    #endregion

    #region File

    public override void writeAllText(string name, StringBuilder sb)
    {
        // CreateFile replaces an existing file, and disposing the writer flushes the text and
        // closes s.
        using (Stream s = CreateFile(name))
        {
            using (TextWriter tw = new StreamWriter(s))
            {
                tw.Write(sb);
            }
        }

    }

    public override string[] GetSubfolders(string name, bool recursive)
    {
        if (!recursive)
            return storage_isolated.GetDirectoryNames(name + "/*");
        // Every depth, relative to name, as the storage folder lists them.
        var dirs = new List<string>();
        string prefix = name == "." || name == "" ? "" : name + "/";
        DirectoryRecursiveActionDirs(name, d => dirs.Add(d.Substring(prefix.Length)));
        return dirs.ToArray();
    }


    /// <summary>
    /// GetFiles
    /// <returns>names without folder</returns>
    /// </summary>
    public override string[] GetFiles(string path, string pattern)
    {
        string[] lst = storage_isolated.GetFileNames();

        if (path == "" || path == ".")
            lst = storage_isolated.GetFileNames(pattern);
        else if (storage_isolated.DirectoryExists(path))
        {
            if (path.StartsWith("./"))
                path = path.Substring(2);
            lst = storage_isolated.GetFileNames(Path.Combine(path, pattern));
        }
        else
            lst = new string[0];

        return lst;
    }

    #endregion

    public override string getWinPath(string path)
    {
        // Isolated-store names are already relative to the store, so no rooting is applied.
        return path;
    }

    public override bool FileExists(string filename)
    {
        return storage_isolated.FileExists(filename);
    }

    public override void DeleteFile(string target_filename)
    {
        // Deleting a missing file is a no-op.
        if (!FileExists(target_filename))
            return;

        storage_isolated.DeleteFile(target_filename);

        // The calling thread is blocked for 100 ms after each deletion.
        Thread.Sleep(100);
    }

    protected override void DirectoryRecursiveActionFiles(string dirname, Action<string> par)
    {
        // Depth-first: each subfolder's files are handed to par before this folder's own files,
        // with paths built by joining segments with "/".
        foreach (string dir in storage_isolated.GetDirectoryNames(dirname + "/*"))
        {
            DirectoryRecursiveActionFiles(dirname + "/" + dir, par);
        }
        foreach (string dir in storage_isolated.GetFileNames(dirname + "/*"))
        {
            par(dirname + "/" + dir);
        }
    }

    protected override void DirectoryRecursiveActionDirs(string dirname, Action<string> par)
    {
        if (!storage_isolated.DirectoryExists(dirname))
            return;

        string[] dirs = null;
        if (dirname != "" && dirname != ".")
            dirs = storage_isolated.GetDirectoryNames(dirname + "/*");
        else
            dirs = storage_isolated.GetDirectoryNames();

        // Each child is recursed into before par is called for it, so nested folders reach par
        // before their parents; at the root, children recurse by bare name.
        foreach (string dir in dirs)
        {
            if (dirname == "." || dirname == "")
                DirectoryRecursiveActionDirs(dir, par);
            else
                DirectoryRecursiveActionDirs(dirname + "/" + dir, par);
            par(dirname == "." || dirname == "" ? dir : dirname + "/" + dir);
        }
    }

    public override void DeleteDirectory(string dirname)
    {
        if (!DirectoryExists(dirname))
            return;
        
        //recursive delete
        DirectoryRecursiveActionFiles(dirname, delegate(string f) { storage_isolated.DeleteFile(f); });
        // Folders are removed only after all files are gone, deepest first, since the store only
        // deletes a directory once it is empty.
        DirectoryRecursiveActionDirs(dirname, delegate(string f) { storage_isolated.DeleteDirectory(f); });

        storage_isolated.DeleteDirectory(dirname);
    }

    public override bool FileFromStream(string target_filename, Stream stream)
    {
        // The source is copied from its current position to its end and stays open for the caller;
        // the method returns true or throws.
        if (!DirectoryExists(Path.GetDirectoryName(target_filename)))
            CreateDirectory(Path.GetDirectoryName(target_filename));
        using (IsolatedStorageFileStream fs = storage_isolated.CreateFile(target_filename))
        {
            stream.CopyTo(fs);
        };
        return true;
    }

    public override bool DirectoryExists(string directoryName)
    {
        // An empty name or "." stands for the store root, which is reported as present without
        // asking the store.
        if (directoryName.Length == 0 || directoryName == "." || directoryName == "")
            return true;
        return storage_isolated.DirectoryExists(directoryName);
    }

    public override void CreateDirectory(string directoryName)
    {
        // Trailing slashes are trimmed so a name such as "Saves/" creates the folder "Saves".
        storage_isolated.CreateDirectory(directoryName.TrimEnd('/'));
    }

    public override Stream CreateFile(string entryFileName)
    {
        // The parent folder is created when missing; the store's CreateFile replaces any existing
        // file, and the caller owns the returned stream.
        if (!DirectoryExists(Path.GetDirectoryName(entryFileName)))
            CreateDirectory(Path.GetDirectoryName(entryFileName));

        return storage_isolated.CreateFile(entryFileName);
    }

    public override void CopyFile(string source, string target)
    {
        storage_isolated.CopyFile(source, target);
    }

    public override DateTimeOffset GetLastWriteTime(string filename)
    {
        return storage_isolated.GetLastWriteTime(filename);
    }

    public override long GetFileSize(string filename)
    {
      
       // The size is read by briefly opening the file, so a missing file throws.
       using (IsolatedStorageFileStream fs = storage_isolated.OpenFile(filename, FileMode.Open))
        {
            return fs.Length;
        }
    }

    public override void RenameFile(string original_filename, string backup_name, bool overwrite = false)
    {
        // overwrite only decides whether an existing target is deleted before the move.
        if (FileExists(backup_name))
        {
            if (overwrite)
                DeleteFile(backup_name);
        }
        storage_isolated.MoveFile(original_filename, backup_name);
    }

    public override void RenameDirectory(string original_foldername, string backup_foldername)
    {
        storage_isolated.MoveDirectory(original_foldername, backup_foldername);
    }

    public override long getAvailableSpace()
    {
        // Reports the free space left in the store's quota, not the free space of the device's
        // disk.
        return storage_isolated.AvailableFreeSpace;
    }

    public override void CleanUp()
    { 
    }
    #endregion

}
