public enum SaveErrorType
{
    ErrorBroken,    // could occur for connection and format
    OutOfMemory,
    None,
    Undefined,
}


public enum SaveMethod
{
    STORAGECONTAINER,   // xbox 360/one
    ISOLATEDSTORAGE,    // windows phone/desktop
    STORAGEFOLDER,      // desktop
    METROSTORAGE,       // windows store app
    PS4,                // playstation 4
    NOTSET              // may be used as fail default
}

// right now assuming one request type per file
public enum StorageAccessRequest
{
    Unidentified,   // need to figure out which type it is
    SaveGame,
    SaveDownloadedFiles,
    BeginNewGame,
    SaveConstants,
    LoadConstants,
}
