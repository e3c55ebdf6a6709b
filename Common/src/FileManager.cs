using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Common;

public class SaveException : Exception
{
    //imitated StorageException details
    public SaveErrorType error;
    // Backup is available
    public bool is_backup_available;
    public ulong requiredBlocks;

    public SaveException(Exception exc): base("Exception during storage setup", exc)
    {
        error = SaveErrorType.Undefined;
    }

    public SaveException(SaveErrorType error, bool is_backup_available, ulong data)
    {
        this.error = error;
        this.is_backup_available = is_backup_available;
        this.requiredBlocks = data;
    }

    public override string ToString()
    {
        return string.Format("SaveError: {0}, BackupAvailable:{1}, BlocksRequired:{2}\n", error, is_backup_available, requiredBlocks) + base.ToString();
    }
}

/// <summary>
/// this class creates streams in Savegame folders. It guarantees that all files and directories used to store savegames are created in the right folder. 
/// This class is abstract, even if in the long run it might be a good idea to make it non abstract.
/// </summary>
public abstract class FileManager
{
    //this flag reports if the FileManager was successfully initialized
    private bool _initialized = false;
    /// <summary>
    /// True until the FileManager has been initialized.
    /// </summary>
    public bool Initializing { get; protected set; } = true;
    public bool Initialized
    {
        get
        {
            return _initialized;
        }
        protected set
        {
            _initialized = value;
            if (_initialized)
            {
                //Don't need to display initializing overlay anymore
                Initializing = false;
            }
        }
    }

    //this text is written into test files
    private string loremipsum = "\r\nLorem ipsum dolor sit amet, consectetur adipiscing elit. Cras luctus, massa sit amet auctor ultrices, orci dui porttitor mi, nec fermentum enim turpis id leo. Ut vitae ante ut velit euismod aliquet. Suspendisse potenti. Vivamus id arcu ex. Nam egestas interdum pharetra. Proin tristique nec nunc eu eleifend. In ac posuere nisi. Vivamus auctor erat purus, vitae eleifend velit porta quis. Pellentesque pellentesque imperdiet convallis. In aliquet tellus orci, ac consectetur leo ullamcorper eget. Aliquam tincidunt, massa eget volutpat auctor, metus ex euismod purus, ut feugiat erat tortor aliquam lacus. Aenean ac mattis turpis.\r\n\r\nClass aptent taciti sociosqu ad litora torquent per conubia nostra, per inceptos himenaeos. Etiam maximus urna augue, ut tristique diam vehicula id. Integer vitae tincidunt lacus. Vestibulum elementum at nunc id euismod. Donec sit amet posuere massa. Proin aliquam at risus eget egestas. Sed id ornare justo, ac gravida mauris. Integer ac iaculis velit. Suspendisse consequat ipsum vel dui molestie, sed ultricies nunc laoreet. Curabitur vel dapibus purus. Etiam ac euismod lectus. Etiam mollis id lorem eget rutrum.\r\n\r\nVestibulum odio lacus, tincidunt sed nulla quis, ultricies iaculis augue. Morbi finibus, nibh id fringilla mollis, erat risus auctor massa, at imperdiet nisl lectus eget eros. Phasellus varius velit diam, sit amet pulvinar erat tincidunt in. Mauris luctus magna volutpat nulla varius, et volutpat leo condimentum. Proin gravida ex non nisl sollicitudin mattis. Morbi quis mattis massa. Sed nec sagittis elit. Quisque tempor tempor finibus. Phasellus non sem aliquam, tempor eros eu, mollis lectus. Sed a dui turpis. Etiam diam tortor, blandit sed massa et, imperdiet iaculis ante. Curabitur sagittis quam at ligula cursus tristique. Nunc consequat vestibulum suscipit.\r\n\r\nVestibulum ut lectus non nisl bibendum cursus. Nulla pretium elit vel metus hendrerit iaculis. Pellentesque tempor, elit sit amet pulvinar aliquam, metus velit ullamcorper ex, quis ornare diam mi at eros. Nam pellentesque dui eu elit tristique, ut hendrerit nisi pharetra. Fusce vitae leo dignissim, blandit nunc sit amet, feugiat dui. Proin nec risus eget libero semper rhoncus. Nam nec tellus nulla. Fusce maximus turpis tortor, non placerat sapien elementum sed. Nulla facilisi. Suspendisse potenti. Phasellus nec feugiat mauris. Duis scelerisque nibh quis lacus sodales sagittis. Cras commodo laoreet fringilla. Aliquam et egestas tellus. Maecenas placerat nisi ex, at tempus sem convallis sit amet. Vivamus volutpat diam sed pharetra vehicula.\r\n\r\nDonec dolor nisl, sagittis vitae posuere a, fringilla sit amet est. Aliquam erat volutpat. Curabitur varius ipsum magna, nec venenatis quam egestas eget. Nunc imperdiet blandit velit a dapibus. Duis nulla sem, vestibulum sit amet ullamcorper ac, egestas in neque. Aenean gravida lorem dui, non viverra turpis sagittis in. Phasellus vel vestibulum nisl. Duis maximus nunc eu mi mollis venenatis. Nam ex ligula, feugiat et bibendum at, ullamcorper a risus. Fusce viverra sem sed velit laoreet, efficitur ultricies nulla venenatis. Nullam eu vestibulum nisl. Pellentesque nec tortor luctus, molestie ante eu, efficitur sapien. ";

    //how to save
    private SaveMethod _saveMethod = SaveMethod.NOTSET;
    public SaveMethod saveMethod
    {
        get
        {
            return _saveMethod;
        }
        protected set
        {
            _saveMethod = value;
        }
    }

    public FileManager()
    {
    }

    /// <summary>
    /// This function can be overridden by derived file managers.
    /// </summary>
    public virtual void Update()
    {
        
    }

    /// <summary>
    /// Opens a Stream in read mode. The stream is closed by the BinaryReader using Dispose.
    /// </summary>
    public BinaryReader OpenStreamBinaryRead(string name)
    {
        return new BinaryReader(OpenStreamRead(name));
    }
    /// <summary>
    /// Opens a Stream in read mode. The stream is closed by the BinaryReader using Dispose.
    /// This function will load the complete file before returning the Binary Reader, so the file will be closed after this function.
    /// </summary>
    public BinaryReader OpenStreamBinaryReadMemory(string name)
    {
        MemoryStream memstream = null;
        using (Stream stream = OpenStreamRead(name))
        {
            memstream = new MemoryStream((int)stream.Length);
            stream.CopyTo(memstream);
        }
        memstream.Position = 0;
        return new BinaryReader(memstream);
    }

    /// <summary>
    /// Opens a Stream in write mode, creating or overwriting the file.
    /// </summary>
    public Stream OpenStreamWrite(string name)
    {
        return OpenStreamWrite(name, FileMode.Create);
    }

    /// <summary>
    /// Opens a Stream in write mode. The stream is closed by the BinaryWriter using Dispose.
    /// </summary>
    public BinaryWriter OpenStreamBinaryWrite(string name)
    {
        return new BinaryWriter(OpenStreamWrite(name));
    }

    public abstract Stream OpenStreamRead(string name);
    public abstract Stream OpenStreamWrite(string name, FileMode mode);

    /// <summary>
    /// This function lists all the sub folders for a folder given as the parameter. It will return the foldernames in the array.
    /// </summary>
    public abstract string[] GetDirs(string name);

    /// <summary>
    /// This function lists all the files in the root folder.
    /// </summary>
    /// <returns>name path without path, but including extension</returns>
    public string[] GetFiles()
    {
        return GetFiles(".", "*");
    }

    /// <summary>
    /// This macro renames a file without allowing to overwrite another existing file by giving the right params to the extended function.
    /// </summary>
    public void RenameFile(string original_filename, string backup_name)
    {
        RenameFile(original_filename, backup_name, false);
    }

    /// <summary>
    /// Writes a test file, used to verify that saving works at all and to measure the time it takes.
    /// </summary>
    public void CreateTestFile(string v)
    {
        using (Stream fs = CreateFile(v))
        {
            using (StreamWriter sw = new StreamWriter(fs))
            {
                sw.Write(loremipsum);
            }
        }
    }

    /// <summary>
    /// This functions transfers files from this file manager to another and allows for using a filter pattern to use only a subset of files.
    /// </summary>
    public void transferFilesTo(FileManager fm2, string filter = null)
    {
		string[] files = GetAllFiles(filter);
        Exception failure = null;
        if (fm2.FileExists("Options.rvdata") && FileExists("Options.rvdata") && (fm2.GetLastWriteTime("Options.rvdata") > DateTime.Now - TimeSpan.FromMinutes(5)))
        {
            fm2.DeleteFile("Options.rvdata");
        }
        foreach (var file in files)
        {
            try
            {
                long l2 = GetFileSize(file);
                string fileOnly = Path.GetFileName(file);
                string directoryOnly = Path.GetDirectoryName(file);
                string target_filename = Path.Combine(directoryOnly, fileOnly);
                if (fm2.FileExists(target_filename))
                {
                    if (fm2.GetLastWriteTime(target_filename) > GetLastWriteTime(file))
                    {
                        directoryOnly += "_isobackup";
                        target_filename = Path.Combine(directoryOnly, fileOnly);
                    }
                    else fm2.RenameFile(target_filename, Path.Combine(directoryOnly + "_isobackup", fileOnly));
                }
                using (Stream i = OpenStreamRead(file))
                {
                    using (Stream o = fm2.CreateFile(target_filename))
                    {
                        i.MyCopyTo(o);
                    }
                }
                DeleteFile(file);
			}
            catch (Exception e)
            {
                // The other files are still moved; the first failure reaches the caller at the end.
                failure = failure ?? e;
            }
        }
        if (failure != null)
            throw failure;
    }

    public byte[] getBytes(string path)
    {
        using (Stream file = OpenStreamRead(path))
        using (MemoryStream dataStream = new MemoryStream((int)file.Length))
        {
            file.MyCopyTo(dataStream);
            return dataStream.ToArray();
        }
    }

    public void writeToFile(string name, IBinarizable item)
    {
        using (var stream = OpenStreamWrite(name))
        using (MemoryStream memStream = new MemoryStream(256 * 1024))
        {
            BinaryWriter writer = new BinaryWriter(memStream);
            item.binary_write(writer);
            memStream.Position = 0;
            memStream.CopyTo(stream);
        }
    }

    public void writeTextToFile(string name, string text)
    {
        using (var stream = OpenStreamWrite(name))
        using (var writer = new StreamWriter(stream))
        {
            writer.Write(text);
        }
    }

    public virtual void OnGameActivated()
    {

    }

    public virtual void OnGameDeactivated()
    {

    }
    public T readFromFile<T>(string name) where T : IBinarizable, new()
    {
        T result = new T();
        using (var stream = OpenStreamRead(name))
        using (MemoryStream memStream = new MemoryStream(256 * 1024))
        {
            stream.CopyTo(memStream);
            memStream.Position = 0;
            BinaryReader reader = new BinaryReader(memStream);
            result.binary_read(reader);
        }
        return result;
    }

    /// <summary>
    /// Splits a file into parts to try to avoid corrupted saves, especially for the cloud.
    /// </summary>
    /// <returns>the name of all the parts in an array</returns>
    public string[] split(string original_filename, int sizeOfAPart)
    {
        List<string> result = new List<string>();
        byte[] buffer = new byte[sizeOfAPart];//thatspretty much just the requested filesize
        int i = 0;
        if (!FileExists(original_filename))
        {
            throw new Exception();
        }
        using (Stream stream = OpenStreamRead(original_filename))
        {
            if (stream.Length < sizeOfAPart)
            {
                //we don't have to split a file with less bytes than stated
                return new string[] { original_filename };
            }
            while (stream.Position + sizeOfAPart < stream.Length)
            {
                stream.Read(buffer, 0, sizeOfAPart);
                string filename = string.Format("{0}_part{1:000}", original_filename, i);
                using (Stream filestream = CreateFile(filename))
                {
                    filestream.Write(buffer, 0, sizeOfAPart);
                }
                result.Add(filename);
                i++;
            }
            //write the rest into a buffer
            sizeOfAPart = (int)(stream.Length - stream.Position);
            if (sizeOfAPart > 0)
            {
                buffer = new byte[sizeOfAPart];
                stream.Read(buffer, 0, sizeOfAPart);
                string filename = string.Format("{0}_part{1:000}", original_filename, i);
                using (Stream filestream = CreateFile(filename))
                {
                    filestream.Write(buffer, 0, sizeOfAPart);
                }
                result.Add(filename);
            }
        }
        return result.ToArray();
    }

    /// <summary>
    /// Merges all the devided parts of a stored file in the savegame. If deleteParts the files with the deviding naming scheme will be removed afterwards.
    /// </summary>
    public void merge(string original_filename, string out_filename, bool deleteParts)
    {
        int i = 0;
        string tempname = out_filename + "_temp"; //make sure we an overwrite the out file at the end
        using (Stream tempout = CreateFile(tempname))
        {
            //appending every part
            string filename = string.Format("{0}_part{1:000}", original_filename, i);
            while (FileExists(filename))
            {
                using (Stream filestream = OpenStreamRead(filename))
                {
                    filestream.CopyTo(tempout);
                }
                i++;
                filename = string.Format("{0}_part{1:000}", original_filename, i);
            }
        }
        RenameFile(tempname, out_filename, true);
        if (deleteParts)
        {
            i = 0;
            string filename = string.Format("{0}_part{1:000}", original_filename, i);
            while (FileExists(filename))
            {
                DeleteFile(filename);
                i++;
                filename = string.Format("{0}_part{1:000}", original_filename, i);
            }
        }

    }

    public abstract string[] GetSubfolders(string name, bool recursive);
    public abstract string[] GetFiles(string path, string pattern);
    /// <summary>
    /// for debugging and exceptione
    /// </summary>
    public abstract string getWinPath(string path);

    public string[] GetAllFiles(string filter = null)
    {
        string[] rootFiles = GetFiles(".", "*");
        var files = new List<string>(rootFiles);
        DirectoryRecursiveActionDirs(".", (dirname) =>
        {
            var subFiles = GetFiles(dirname, "*");
            foreach (string file in subFiles)
            {
                string filename = Path.Combine(dirname, file).Replace('\\', '/');
                if (filename.StartsWith("./"))
                    filename = filename.Substring(2);
                files.Add(filename);
            }
        });
        string[] x;
        if (filter != null)
        {
            x = FindFilesPatternToRegex.FindFilesEmulator(filter, files);
        }
        else x = files.ToArray();
        return x;
    }

    /// <summary>
    /// gets or sets the lock held by this row. 
    /// </summary>
    public string _lock;
    public string Lock
    {
        get
        {
            if (string.IsNullOrEmpty(_lock))
            {
                if (FileExists("lock.lok"))
                {
                    _lock = ReadAllText("lock.lok");
                }
                else
                {
                    _lock = "";
                }
            }
            return _lock;
        }
        set
        {
            _lock = value;
            if (FileExists("lock.lok"))
            {
                DeleteFile("lock.lok");
            }
            if (!string.IsNullOrEmpty(_lock))
            {
                WriteAllText("lock.lok", _lock);
            }
        }
    }

    private void WriteAllText(string path, string text)
    {
        using (var file = OpenStreamWrite(path))
        {
            StreamWriter writer = new StreamWriter(file);
            writer.Write(text);
            writer.Close();
        }
    }
    private string ReadAllText(string path)
    {
        using (var file = OpenStreamRead(path))
        {
            return new StreamReader(file).ReadToEnd();
        }
    }

    /*
	 * Locking file exchange to prevent simultaneous file changes
	 */
    public void CloseLock(string p)
    {
        var l = CreateFile(p + ".lock");
        l.Close();
    }

    public void OpenLock(string p)
    {
        DeleteFile(p + ".lock");
    }

    public void DeleteAll()
    {
        foreach (var dir in GetDirs("*"))
        {
            DeleteDirectory(dir);
        }
        foreach (var file in GetFiles())
        {
            DeleteFile(file);
        }
    }

    public abstract bool FileExists(string filename);
    public abstract void DeleteFile(string target_filename);
    protected abstract void DirectoryRecursiveActionFiles(string dirname, Action<string> par);
    protected abstract void DirectoryRecursiveActionDirs(string dirname, Action<string> par);
    public abstract void DeleteDirectory(string dirname);
    /// <summary>
    /// write the stream into a file. This function is primarily used to load sample savegames from Resources, where they are automatically decompress and are save in the save directory with the file manager. 
    /// </summary>
    public abstract bool FileFromStream(string target_filename, Stream stream);

    virtual public void BeginStorageAccess(StorageAccessRequest request_id, bool for_writing)
    {
    }

    virtual public void EndStorageAccess(StorageAccessRequest request_id, bool with_backup)
    {
    }

    public abstract bool DirectoryExists(string directoryName);
    public abstract void CreateDirectory(string directoryName);
    public abstract Stream CreateFile(string entryFileName);
    public abstract void CopyFile(string source, string target);

    public abstract DateTimeOffset GetLastWriteTime(string filename);
    public abstract Int64 GetFileSize(string filename);
    public abstract void RenameFile(string original_filename, string backup_name, bool overwrite);
    public abstract void RenameDirectory(string original_foldername, string backup_foldername);
    public abstract void writeAllText(string fileName, StringBuilder sb);
    /// <summary>
    /// this functions gets the space available in bytes. This is used to verify that we have a minimum space available when storing data. 
    /// </summary>
    public abstract Int64 getAvailableSpace();
    /// <summary>
    /// This function evaluates if the file manager is empty.
    /// </summary>
    public abstract bool Empty();
    public abstract void CleanUp();
}
