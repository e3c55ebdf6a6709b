/*
 * Builds game folders on the device's external storage: Data/<game>/Saves for saves and
 * Data/<game>/Data for application data. CacheFolder returns the same Data leaf under a fixed
 * /sdcard prefix.
 */
using System;
using System.IO;

public static class SystemPaths
{
    public static string UserDataFolder(string gameName, bool d2)
    {
        return Path.Combine(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath, "Data", gameName, "Saves");
    }

    public static string ApplicationSupportFolder(string gameName, bool d2)
    {
        return Path.Combine(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath, "Data", gameName, "Data");
    }
    public static string CacheFolder(string gameName, bool d2)
    {
        return "/sdcard/Data/"+gameName+"/Data";
    }
    /// <summary>
    /// Storage Folder for shared data between apps (and between Mac and Win for iCloud) 
    /// </summary>
    public static string ApplicationGroupFolder(string shared_group_name, string subfolder)
    {
        return "";
    }
}
