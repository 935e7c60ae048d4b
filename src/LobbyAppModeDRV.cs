/*
 * Holds only enums, interfaces and delegate signatures, so it keeps no state and needs no call
 * order of its own. Delegates marked UnmanagedFunctionPointer can be turned into cdecl function
 * pointers for native code. The other delegates are managed callbacks, and most take as their
 * first argument the UWKWebView that raised them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

public enum ApplicationMode {
    Startup,
    Lobby,
    Programming
}


/// <summary>
/// Marshalled as a cdecl function pointer. An instance handed to native code must stay referenced
/// for as long as native code can call it, or the garbage collector may reclaim it.
/// </summary>
[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate void AsyncMessageDelegate(uint id, string value);

/// <summary>
/// Members take implicit values, from InstructionStatic 0 through None 3, so a stored integer keeps
/// its meaning only while this order stays unchanged.
/// </summary>
[Serializable]
public enum ColliderType
{
    InstructionStatic, // Static Instruction in programming
    LoopInsideStatic, // Loop Block in Programming
    LoopRightStatic, // Right Side Block in Programming
    None,
}

public delegate void ContentSizeChangedDelegate(UWKWebView view, int width, int heights);

public interface IAudioManager {
    float GetSoundLength(string soundName);
}
    
/// <summary>
/// Wraps file and directory operations behind one interface, so callers do not touch System.IO
/// directly and can be given any other implementation.
/// </summary>
public interface IFileWrapper {
    bool FileExists(string path);
    byte[] ReadAllBytes(string path);

    string ReadAllText(string path, System.Text.Encoding encoding);

    void WriteAllBytes(string path, byte[] bytes);

    void WriteAllText(string path, string content);

    DateTime GetLastWriteTime(string path);

    void FileDelete(string path);

    void Copy(string source,string dest);
    

    Stream Open (string path);
    Stream OpenRead(string path);
    void FileMove(string sourcePath, string destinationPath);
    
    bool DirectoryExists(string path);
    void CreateDirectory(string path);
    string[] GetFiles(string path, string extension);
    string[] GetDirectories(string path);
    void DirectoryDelete(string path);
    void DirectoryMove(string sourcePath, string destinationPath);
}

public interface ILogger
{
    bool Log(string eventMessage);
    bool Log(string eventMessage, string[] keys, string[] values);
}

public delegate void JSConsoleDelegate(UWKWebView view, string message, int line, string source);

public delegate void JSEvalDelegate(string value);

public delegate void JSMessageReceivedDelegate(UWKWebView view, string message, string json, Dictionary<string, System.Object> values);

public delegate void JSResultDelegate(UWKWebView view, uint id, string result);

public delegate void LoadFinishedDelegate(UWKWebView view);

public delegate void LoadProgressDelegate(UWKWebView view, int progress);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate void LogCallbackDelegate(string message, int level);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate void LogErrorDelegate(string message, bool fatal);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate void ProcessMessageDelegate(IntPtr pcmd);

public delegate void RequestNewViewDelegate(UWKWebView view, string url);

public enum SnapRule
{
    Left,
    Right,
    Inside,
    Around,
    Below,
    Top,
    None
}

public delegate void TitleChangedDelegate(UWKWebView view, string title);

public delegate void URLChangedDelegate(UWKWebView view, string url);

public enum UniWebViewOrientation
{
    /// <summary>
    /// No rotation at all.
    /// </summary>
    Portrait = 0,

    /// <summary>
    /// 90 or -90 degree rotation for landscape mode.
    /// </summary>
    LandScape = 1,
}

public struct UnityKeyEvent
{
    public uint Type;
    public uint Modifiers;
    public uint KeyCode;
    public uint Character;
}

/// <summary>
/// Each member is its own bit, so combinations use bitwise OR: Shift with Control is 1 | 2 = 3, and
/// checking CapsLock means testing bit value 32.
/// </summary>
[Flags]
enum UnityKeyModifiers
{
    Shift       = 1 << 0,
    Control     = 1 << 1,
    Alt         = 1 << 2,
    CommandWin  = 1 << 3,
    Numeric     = 1 << 4,
    CapsLock    = 1 << 5,
    FunctionKey = 1 << 6
}
