/*
 * Static holder for the file managers behind saves, content and an older cache location, each
 * paired with a zip manager built over it. Each setter replaces a manager and its zip manager
 * together, so the zip always wraps the current file manager. Init(gameName) records the name,
 * sets up storage-folder managers and only then marks initialized. Update calls Init again on each
 * call while initialized is false and storage_error is null.
 */
using System;

namespace RPG{
public static class FileTools {

	public static FileManager Saves { get; private set; }
	public static FileManager Content { get; private set; }

	public static ZipManager ZipSaves { get; private set; }
	public static ZipManager ZipContent { get; private set; }

	public static FileManager OldFM { get; private set; }
	public static ZipManager ZipOld { get; private set; }

	public static void setSaveManager(FileManager saves) {
		Saves = saves;
		ZipSaves = MakeZip(Saves);
	}
	public static void setContentManager(FileManager content) {
		Content = content;
		ZipContent = MakeZip(content);
	}
	public static void setOldManager(FileManager old) {
		OldFM = old;
		ZipOld = MakeZip(old);
	}

	public static ZipManager MakeZip(FileManager fm) {
		return new ZipManager_SharpZipLib(fm);
	}

	private const Boolean d2 = true;
	static string name = "";

	public static Boolean initialized = false;
	public static SaveException storage_error = null;
	public static void Init(string gameName) {
		name = gameName;
		Init(SaveMethod.STORAGEFOLDER);
		initialized = true;
	}

	/// <summary>
	/// NOTSET changes nothing; ISOLATEDSTORAGE sets saves and content but leaves OldFM and ZipOld
	/// as they were; any other unlisted value throws NotSupportedException.
	/// </summary>
	public static void Init(SaveMethod defaultMethod) {
		switch(defaultMethod) {
			case(SaveMethod.NOTSET): break; // do nothing
			case(SaveMethod.ISOLATEDSTORAGE):
				setSaveManager(new FileManager_IsolatedStorage());
				setContentManager(new FileManager_IsolatedStorage());
				break;
			case(SaveMethod.STORAGEFOLDER):
				setSaveManager(new FileManager_StorageFolder(SystemPaths.UserDataFolder(name,true),true));
				setContentManager(new FileManager_StorageFolder(SystemPaths.ApplicationSupportFolder(name,true),false));
				setOldManager(new FileManager_StorageFolder(SystemPaths.CacheFolder(name,true),false));
				break;
			default: throw new NotSupportedException();
		}
	}
	public static void Update() { if(!initialized) if(storage_error == null) { Init(name); } }
}
}
