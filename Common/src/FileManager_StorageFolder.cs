/*
 * Implements the shared FileManager operations on the device file system under a base folder.
 * getWinPath resolves every relative name by joining override_base_folder (or base_folder),
 * subPath and the name into an absolute path, and it passes rooted paths through unchanged.
 * setBaseFolder makes the base absolute and creates it; if that setup fails, CreateFile runs it
 * again. BinaryExt copies an IBinarizable object by writing it to memory and reading those bytes
 * into a fresh instance.
 */
using System;
using System.IO;
using Common;
using System.Collections.Generic;
using System.Text;
using System.Linq;

public class FileManager_StorageFolder : FileManager
{
    bool IsCloudStoredFolder = false;
    /// <summary>
    /// Holds an absolute path once setBaseFolder has run; relative names are resolved against it.
    /// </summary>
    protected string base_folder = ".";

    /// <summary>
    /// Inserted between the base and every relative name; null adds nothing.
    /// </summary>
    public string subPath;
    /// <summary>
    /// When set, replaces base_folder in path resolution, and this folder is not created for it.
    /// </summary>
    public string override_base_folder;
    public string BaseFolder { get { return base_folder; } }

    #region Public

    public FileManager_StorageFolder(string base_folder) : this(base_folder, false)
    { 
    }

    public FileManager_StorageFolder(string base_folder, bool isCloudStored)
    {
        IsCloudStoredFolder = isCloudStored;
        saveMethod = SaveMethod.STORAGEFOLDER;

        setBaseFolder(base_folder);

        // initialize already sets Initialized on success. This line also marks an instance of
        // exactly this type as ready after initialize swallowed a failure, while derived types
        // keep what initialize left.
        if (this.GetType() == typeof(FileManager_StorageFolder))
            Initialized = true;
    }

    public virtual void setBaseFolder(string rootedBase)
    {
        // A null or empty base falls back to the current directory, which GetFullPath turns into
        // an absolute path before the folder is created.
        if (string.IsNullOrEmpty(rootedBase))
        {
            rootedBase = ".";
        }
        base_folder = Path.GetFullPath(rootedBase);
        initialize();
    }

    /// <summary>
    /// Empty
    /// </summary>
    public override bool Empty()
    {
        return GetDirs("*").Length == 0 && GetFiles().Length == 0;
    }

    private void initialize()
    {
        // Any failure is swallowed and leaves Initialized false, so CreateFile runs this again
        // before writing. base_folder is absolute, so CreateDirectory uses it unchanged.
        try
        {
            if (!Directory.Exists(base_folder))
            {
                CreateDirectory(base_folder);
               
            }
            Initialized = true;
        }
        catch (Exception)
        {
        }
    }

    #endregion



    #region FileManager

    public override void writeAllText(string fileName, StringBuilder sb)
    {
        // Overwrites the whole file; unlike the stream methods it does not create a missing parent
        // folder.
        File.WriteAllText(getWinPath(fileName), sb.ToString());
    }

    public override Stream OpenStreamRead(string name)
    {
        return System.IO.File.OpenRead(getWinPath(name));
    }

    public override Stream OpenStreamWrite(string relative_name, FileMode mode)
    {
        string full_path = getWinPath(relative_name);
        string dir = Path.GetDirectoryName(full_path);
        if (dir != null && dir.Length != 0 && !Directory.Exists(dir)) {
            Directory.CreateDirectory(dir);
        }

        Stream stream;
        // Append opens or creates the file positioned at its end; every other mode goes through
        // CreateFile, which creates or truncates the file.
        if (mode == FileMode.Append)
        {
            stream = System.IO.File.Open(full_path, FileMode.Append);
        }
        else
        {
            stream = CreateFile(relative_name);
        }

        return stream;
    }


    #region Directory

    public override string[] GetDirs(string name)
    {
        // name is handed to FindFilesEmulator as the pattern, together with the full paths of the
        // base folder's direct subfolders; a missing base folder gives an empty array.
        if(Directory.Exists(getWinPath("")))
            return FindFilesPatternToRegex.FindFilesEmulator(name, new List<string>(Directory.GetDirectories(getWinPath(""))));
        else
            return new string[0];
    }


    public override string[] GetSubfolders(string name, bool recursive)
    {
        string rooted_base = getWinPath(name);

        // Lists folders at every depth below name. Each one is made relative by cutting the rooted
        // prefix and trimming separators.
        return Directory.GetDirectories(rooted_base, "*", SearchOption.AllDirectories).Select(s => s.Remove(0, rooted_base.Length).Trim('\\', '/')).ToArray();       
    }

    #endregion

    #region File

    /// <summary>
    /// GetFiles
    /// <returns>names without folder</returns>
    /// </summary>
    public override string[] GetFiles(string path, string pattern)
    {

        // Only the base folder's existence is checked. Each file's full path then loses its folder
        // prefix, so with base "/data/G" and path "Saves", "/data/G/Saves/a.sav" becomes "a.sav"
        // before the pattern is applied.
        if (Directory.Exists(getWinPath(""))) 
        {
            List<string> files1 = new List<string>(Directory.GetFiles(getWinPath(path)));
            string rootname = getWinPath(path);
            List<string> files = files1.ConvertAll(s => s.Replace("//","/").Remove(0, rootname.Length).Trim('\\','/')); 
            
            return FindFilesPatternToRegex.FindFilesEmulator(pattern, files);
        }
        else
            return new string[0];
    }



    #endregion

    public override string getWinPath(string path)
    {
        // Relative paths are joined to the base and normalized, e.g. base "/sdcard/Data/G/Saves"
        // with "slot1/../a.sav" gives "/sdcard/Data/G/Saves/a.sav".
        if (!Path.IsPathRooted(path))
            path = Path.GetFullPath(Path.Combine(override_base_folder ?? base_folder, subPath ?? "", path));
       return path;
    }


    public override void CleanUp()
    { }


    public override bool FileExists(string filename)
    {
        return File.Exists(getWinPath(filename));
    }

    public override void DeleteFile(string target_filename)
    {
        if (!FileExists(target_filename))
            return;

        File.Delete(getWinPath(target_filename));

    }

    protected override void DirectoryRecursiveActionFiles(string dirname, Action<string> par)
    {
        MyDebug.WriteLine("dirname:" + dirname);
        // Recursive calls pass the absolute paths from Directory.GetDirectories, which getWinPath
        // leaves unchanged, so par receives absolute file paths.
        string dirpath = getWinPath(dirname);
        MyDebug.WriteLine("dirpath:" + dirpath);
        foreach (string dir in Directory.GetDirectories(dirpath))
        {
            DirectoryRecursiveActionFiles(dir, par);
        }
        foreach (string fn in Directory.GetFiles(dirpath))
        {
            par(fn);
        }
    }

    protected override void DirectoryRecursiveActionDirs(string dirname, Action<string> par)
    {
        foreach (string dir in Directory.GetDirectories(getWinPath(dirname), "*", SearchOption.AllDirectories))
        {
            par(dirname + "/" + Path.GetRelativePath(getWinPath(dirname), dir));
        }
    }

    public override void DeleteDirectory(string dirname)
    {
        if (!DirectoryExists(dirname))
            return;
        // Deletes the folder with all its contents; a missing folder is a no-op.
        Directory.Delete(getWinPath(dirname), true);
    }

    public override bool FileFromStream(string relative_filename, Stream stream)
    {
        if (!DirectoryExists(Path.GetDirectoryName(relative_filename)))
            CreateDirectory(Path.GetDirectoryName(relative_filename));
        using (Stream fs = CreateFile(relative_filename))
        {
            stream.CopyTo(fs);
        };
        return true;
    }

    public override bool DirectoryExists(string directoryName)
    {
        if (directoryName.Length == 0 || directoryName == "." || directoryName == "")
            return true;

        directoryName = getWinPath(directoryName);

        return Directory.Exists(directoryName);
    }

    public override void CreateDirectory(string directoryName)
    {
        MyDebug.WriteLine("directoryName: " + directoryName);
        string path = getWinPath(directoryName);
        MyDebug.WriteLine("path: " + path);

        Directory.CreateDirectory(path);
    }

    public override Stream CreateFile(string entryFileName)
    {
        if (!Initialized)
            initialize();
        
        if (!DirectoryExists(Path.GetDirectoryName(entryFileName)))
            CreateDirectory(Path.GetDirectoryName(entryFileName));

        // File.Create replaces an existing file; the 4096-byte buffer belongs to the returned
        // stream, which the caller must dispose.
        return System.IO.File.Create(getWinPath(entryFileName), 4096);
    }

    public override void CopyFile(string source, string target)
    {
        string target_path = getWinPath(target);
        // File.Copy without the overwrite flag throws when the target already exists.
        System.IO.File.Copy(getWinPath(source), target_path);
    }

    public override System.DateTimeOffset GetLastWriteTime(string filename)
    {
        return System.IO.File.GetLastWriteTime(getWinPath(filename));
    }

    public override long GetFileSize(string filename)
    {
        // A leading slash is stripped so "/a.sav" resolves under the base folder instead of the
        // file-system root.
        return new System.IO.FileInfo(getWinPath(filename.TrimStart('/'))).Length;
    }

    public override void RenameFile(string original_filename, string backup_name, bool overwrite = false)
    {
        // The target's folder is created first, and with overwrite an existing target is deleted.
        // A missing source makes the rest of the call a no-op.
        if (!DirectoryExists(Path.GetDirectoryName(backup_name)))
            CreateDirectory(Path.GetDirectoryName(backup_name));

        if (FileExists(backup_name))
        {
            if (overwrite)
                DeleteFile(backup_name);
        }

        if (FileExists(original_filename))
        {
            string real_path = getWinPath(original_filename);
            string new_path = getWinPath(backup_name);
            System.IO.File.Move(real_path, new_path);
        }
    }

    public override void RenameDirectory(string original_foldername, string backup_foldername)
    {
        System.IO.Directory.Move(getWinPath(original_foldername), getWinPath(backup_foldername));
    }

    public override long getAvailableSpace()
    {
        DriveInfo[] allDrives = DriveInfo.GetDrives();

        // Loop through all your drives
        foreach (DriveInfo currentDriveInfo in allDrives)
        {
            // Find the drive we are currently using ("C:\"...not case sensitive)
            if (currentDriveInfo.IsReady && currentDriveInfo.Name == Path.GetPathRoot(getWinPath(".")))
            {
                return currentDriveInfo.TotalFreeSpace;
            }
        }
        return -1;
    }

    #endregion

}

/// <summary>
/// The copy is made by a full binary round trip, so it holds only what binary_write stores and
/// binary_read restores; T needs a parameterless constructor for the fresh instance.
/// </summary>
public static class BinaryExt
{
    public static T BinaryClone<T>(this T obj) where T : IBinarizable, new()
    {
        using (MemoryStream ms = new MemoryStream())
        {
            using (BinaryWriter writer = new BinaryWriter(ms, Encoding.UTF8, true))
                obj.binary_write(writer);

            ms.Position = 0;

            T cloned = new T();
            using (BinaryReader reader = new BinaryReader(ms))
                cloned.binary_read(reader);

            return cloned;
        }
    }
}
