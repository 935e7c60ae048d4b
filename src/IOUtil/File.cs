/*
 * A static facade with the System.IO.File shape, so callers can swap `using System.IO` for IOUtil
 * without further changes. Every call goes to one IFileWrapper instance that the static
 * constructor creates before first use. The wrapper is always IOFileWrapper, so behaviour matches
 * System.IO exactly.
 */
using System;
using System.IO;
using System.Text;

namespace IOUtil
{
    public static class File
    {
        /// <summary>
        /// The single wrapper shared by all calls on this class; it is separate from the instance
        /// IOUtil.Directory holds.
        /// </summary>
        private static IFileWrapper wrapper;

        static File()
        {
            wrapper = new IOFileWrapper();
        }

        public static void Move(string sourcePath, string destinationPath)
        {
            wrapper.FileMove(sourcePath, destinationPath);
        }

        public static bool Exists(string path)
        {
            return wrapper.FileExists(path);
        }

        public static byte[] ReadAllBytes(string path)
        {
            return wrapper.ReadAllBytes(path);
        }

        public static string ReadAllText(string path, Encoding encoding)
        {
            return wrapper.ReadAllText(path, encoding);
        }

        public static void WriteAllBytes(string path, byte[] bytes)
        {
            wrapper.WriteAllBytes(path, bytes);
        }

        public static void WriteAllText(string path, string content)
        {
            wrapper.WriteAllText(path, content);
        }

        public static DateTime GetLastWriteTime(string path)
        {
            return wrapper.GetLastWriteTime(path);
        }

        public static void Delete(string path)
        {
            wrapper.FileDelete(path);
        }

        public static void Copy(string source, string dest)
        {
            // This always overwrites an existing destination, because the wrapper passes overwrite
            // true.
            wrapper.Copy(source, dest);
        }

        public static Stream Open(String filePath)
        {
            // This opens with FileMode.Create, so an existing file is truncated. Use OpenRead to
            // read from a file.
            return wrapper.Open(filePath);
        }
        public static Stream OpenRead(String filePath)
        {
            return wrapper.OpenRead(filePath);
        }
    }
}
