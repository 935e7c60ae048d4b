/*
 * Wraps System.IO File and Directory calls behind IFileWrapper, so callers such as the IOUtil
 * facades go through an interface instead of static calls. Each method forwards its arguments
 * unchanged, so exceptions and platform behaviour are those of System.IO.
 */
using System;
using System.IO;
using System.Text;

/// <summary>
/// File wrapper implements IFileWrapper and wraps static calls to the File (and directory) class from IO.
/// </summary>
public class IOFileWrapper : IFileWrapper
{
    public bool FileExists(string path)
    {
        return File.Exists(path);
    }

    public byte[] ReadAllBytes(string path)
    {
        return File.ReadAllBytes(path);
    }

    public string ReadAllText(string path, Encoding encoding)
    {
        return File.ReadAllText(path, encoding);
    }

    public void WriteAllBytes(string path, byte[] bytes)
    {
        File.WriteAllBytes(path, bytes);
    }

    public void WriteAllText(string path, string content)
    {
        File.WriteAllText(path, content);
    }

    public DateTime GetLastWriteTime(string path)
    {
        // Returns local time, as File.GetLastWriteTime does.
        return File.GetLastWriteTime(path);
    }

    public void FileDelete(string path)
    {
        File.Delete(path);
    }

    public void Copy(string source, string dest)
    {
        // Passing true overwrites an existing destination file instead of throwing.
        File.Copy (source, dest, true);
    }

    public System.IO.Stream Open(String path)
    {
        // FileMode.Create makes a new file or truncates an existing one to zero length, so the old
        // content is lost as soon as the file is opened.
        return File.Open(path, System.IO.FileMode.Create);
    }

    public System.IO.Stream OpenRead(String path)
    {
        return File.OpenRead(path);
    }

    public void FileMove(string sourcePath, string destinationPath)
    {
        File.Move(sourcePath, destinationPath);
    }

    public bool DirectoryExists(string path)
    {
        return Directory.Exists(path);
    }

    public void CreateDirectory(string path)
    {
        Directory.CreateDirectory (path);
    }

    /// <summary>
    /// Gets all files with ending <param name="extension" /> in <param name="path" />.
    /// </summary>
    /// <returns>Full file path as string. If no files are found returns emtpy string array.</returns>
    /// <param name="extension">The extension of the files</param>
    public string[] GetFiles(string path, string extension)
    {
        // The second argument is used as a search pattern, so listing by extension takes a
        // wildcard form such as "*.json"; a bare extension without a wildcard matches only that
        // literal name.
        return Directory.GetFiles(path, extension);
    }

    /// <summary>
    /// Gets all directories under the path 
    /// </summary>
    /// <returns>Full file path as string. If no files are found returns emtpy string array.</returns>
    public string[] GetDirectories(string path)
    {
        return Directory.GetDirectories(path);
    }

    public void DirectoryDelete(string path)
    {
        // Recursive delete: the directory is removed along with all its files and subdirectories.
        Directory.Delete(path, true);
    }

    public void DirectoryMove(string sourcePath, string destinationPath)
    {
        // Moves or renames the whole directory tree; this throws if the destination already
        // exists.
        Directory.Move(sourcePath, destinationPath);
    }
}
