/*
 * Packs files and folders into zip archives and extracts them, with all file access going through
 * the FileManager given to the constructor, so either storage manager can back it. Extraction
 * first sums the uncompressed sizes, then writes each permitted entry and reports progress in
 * longOperationState as a fraction of that total. The state ends at 1 on success or -1 on any
 * failure. Packing writes entries at compression level 3, without Zip64, stamped with each file's
 * last write time.
 */
using System;
using System.IO;
using Common;
using ICSharpCode.SharpZipLib.Zip;
using System.Collections.Generic;



public abstract class ZipManager
{
    protected FileManager fileManager;
    public ZipManager(FileManager fileManager) { this.fileManager = fileManager; }
    private float _longOperationState = 0.0f;
    /// <summary>
    /// Progress of the last extraction: 0 at start, bytes written over total bytes while running, 1
    /// when done and -1 after a failure.
    /// </summary>
    public float longOperationState { get { return _longOperationState; } protected set { _longOperationState = value; } }

    public void extractFile(string archiveFilenameIn)
    {
        extractFile(archiveFilenameIn, null, null);
    }
    public void packFolders(string filename, List<string> folder_names)
    {
        packFolders(filename, folder_names, false);
    }

    public abstract long getExtractedSize(string archiveFilenameIn, out List<string> content);
    public abstract void extractFile(string archiveFilenameIn, string overrideRoot, List<string> ignore_files);
    public abstract void packFolders(string filename, List<string> folder_names, bool recursive);
    public abstract void packFile(string zip_filename, string file_name);
}

public class ZipManager_SharpZipLib : ZipManager
{

    #region public
    public ZipManager_SharpZipLib(FileManager fileManager):base(fileManager)
	{	
	}


    public override long getExtractedSize(string archiveFilenameIn, out List<string> content)
    {
        // Lists every entry name, directories included, and sums their uncompressed sizes.
        content = new List<string>();
        Stream stream = null;
        ZipFile file = null;
        
        try  
        {
            stream = fileManager.OpenStreamRead(archiveFilenameIn);
            file = new ZipFile(stream); 
            long size = 0;
            foreach (ZipEntry zipEntry in file)
            {
                size += zipEntry.Size;
                content.Add(zipEntry.Name);
            }

            return size;
        }
        catch (Exception e)
        {
            throw e;
        }
        finally
        {
            if (file != null)
            {

                file.IsStreamOwner = true; // Makes close also shut the underlying stream

                file.Close(); // Ensure we release resources
            }
            if (stream != null)
            {
                stream.Dispose();
            }
        }
    }

    public override void extractFile(string archiveFilenameIn, string overrideRoot, List<string> ignore_files)
    {
        ZipFile file = null;
        longOperationState = 0;

        try
        {
            // The ZipFile reads this stream, and the finally block closes both together.
            file = new ZipFile(fileManager.OpenStreamRead(archiveFilenameIn));
            
            long size = 0;
            foreach (ZipEntry zipEntry in file)
            {
                // Entries are skipped by file name alone, so an ignored name matches in every
                // folder of the archive; skipped names are also left out of the total.
                if (ignore_files != null && ignore_files.Contains(Path.GetFileName(zipEntry.Name)))
                    continue;
                size += zipEntry.Size;
            }

            long op = 0;
            foreach (ZipEntry zipEntry in file)
            {
                if (!zipEntry.IsFile)
                    continue;           // Ignore directories

                if (ignore_files != null && ignore_files.Contains(Path.GetFileName(zipEntry.Name)))
                    continue;

                string entryFileName = zipEntry.Name.Replace("\\", "/"); 

                // Entries with a rooted name or any ".." segment are skipped, so nothing is
                // written outside the target folder.
                if (LeavesTargetFolder(entryFileName))
                    continue;

                ///Overriden Root folder
                if (overrideRoot != null)
                {
                    // The entry's first folder is replaced by overrideRoot, e.g.
                    // "Saves/slot1/game.dat" with "Backup" is written as "Backup/slot1/game.dat", and
                    // an entry at the root goes into "Backup".
                    string dirname = Path.GetDirectoryName(entryFileName);
                    string[] folders = dirname.Split(new char[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries);

                    entryFileName = Path.Combine(overrideRoot + dirname.Substring(folders.Length > 0 ? folders[0].Length : 0), Path.GetFileName(entryFileName));
                }

                Stream zipStream = file.GetInputStream(zipEntry);

                string directoryName = Path.GetDirectoryName(entryFileName);
                // Parent folders are created through the file manager before the entry is written.
                if (directoryName.Length > 0 && !fileManager.DirectoryExists(directoryName))
                {
                    fileManager.CreateDirectory(directoryName);
                }

                // Write file to output
                using (Stream streamWriter = fileManager.CreateFile(entryFileName))
                {
                    zipStream.MyCopyTo(streamWriter);
                }
                op += zipEntry.Size;
                // Progress is the bytes of entries written so far over the total, e.g. a 100-byte
                // entry out of 400 moves the state to 0.25.
                longOperationState = (float)op / size;
            }

            longOperationState = 1;
        }
        catch (Exception)
        {
            // Any failure is swallowed; callers learn of it only by reading -1 from
            // longOperationState.
            longOperationState = -1;
        }
        finally
        {
            if (file != null)
            {

                file.IsStreamOwner = true; // Makes close also shut the underlying stream

                file.Close(); // Ensure we release resources
            }
        }
    }


    public override void packFolders(string filename, List<string> folder_names, bool recursive)
    {
        // Creates or replaces the archive file; disposing the zip stream finishes the archive
        // before the file stream closes.
        using (Stream stream = fileManager.CreateFile(filename))
        {

            using (ZipOutputStream zipStream = new ZipOutputStream(stream))
            {

                zipStream.SetLevel(3); //0-9, 9 being the highest level of compression

                CompressFolders(folder_names, zipStream, recursive);

            }
        }
    }

    public override void packFile(string zip_filename, string file_name)
    {
        using (Stream stream = fileManager.CreateFile(zip_filename))
        {
            using (ZipOutputStream zipStream = new ZipOutputStream(stream))
            {
                zipStream.SetLevel(3); //0-9, 9 being the highest level of compression
                // The single entry is named by the file name alone, so the folder part of
                // file_name does not appear in the archive.
                ZipEntry entry = new ZipEntry(ZipEntry.CleanName(Path.GetFileName(file_name)));
                entry.DateTime = fileManager.GetLastWriteTime(file_name).LocalDateTime;
                // Zip64 is off, so the entry is written with the classic zip headers and its size
                // must stay below their 4 GiB limit.
                zipStream.UseZip64 = UseZip64.Off;
                zipStream.PutNextEntry(entry);

                using (Stream reader = fileManager.OpenStreamRead(file_name))
                {
                    reader.CopyTo(zipStream);
                }
                zipStream.CloseEntry();
            }
        }

    }

    #endregion

    #region Private
    private static bool LeavesTargetFolder(string entryName)
    {
        if (Path.IsPathRooted(entryName))
            return true;
        foreach (string part in entryName.Split('/', '\\'))
        {
            if (part == "..")
                return true;
        }
        return false;
    }

    private void CompressFolders(List<string> folder_names, ZipOutputStream zipStream, bool recursive)
    {
        foreach (string folder in folder_names)
        {
            // An item that names an existing file is added as one entry. Anything else is treated
            // as a folder, and a missing folder is skipped without error.
            if (fileManager.FileExists(folder))
            {
                AddFile(zipStream, folder);
                continue;
            }

            AddFolder(zipStream, folder, recursive);
        }   
    }

    private void AddFile(ZipOutputStream zipStream, string filename)
    {
        string entryName = filename;
        // Do not allow the entry name to start with a slash, as this will result in the 
        // zip entry containing an empty root folder path segment on extraction
        entryName = ZipEntry.CleanName(entryName);

        // The entry keeps the file's path as its name, so extraction rebuilds the same folder
        // layout; CleanName also turns backslashes into forward slashes.
        ZipEntry newEntry = new ZipEntry(entryName);

        newEntry.DateTime = fileManager.GetLastWriteTime(filename).LocalDateTime;

        zipStream.UseZip64 = UseZip64.Off;

        zipStream.PutNextEntry(newEntry);
        using (Stream streamReader = fileManager.OpenStreamRead(filename))
        {
            streamReader.CopyTo(zipStream);
        }

        zipStream.CloseEntry();
    }

    private void AddFolder(ZipOutputStream zipStream, string folder, bool recursive)
    {
        if (!fileManager.DirectoryExists(folder))
            return;

        foreach (string filename in fileManager.GetFiles(folder, "*.*"))
        {
            AddFile(zipStream, folder + "/" + filename);
        }

        if (recursive)
        {
            // Each folder returned by GetSubfolders is added without further recursion. The file
            // managers' lists already span every depth, so each folder is visited once.
            IEnumerable<string> folders = fileManager.GetSubfolders(folder, recursive);
            foreach (string dir in folders)
            {
                AddFolder(zipStream, Path.Combine(folder, dir), false);
            }
        }
    }

    #endregion

}
