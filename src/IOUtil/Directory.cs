/*
 * A static facade with the System.IO.Directory shape, forwarding to its own IOFileWrapper created
 * in the static constructor. It mirrors IOUtil.File so directory calls can be swapped in the same
 * way. Names differ in places: DirectoryDelete maps to a recursive delete.
 */
using System.IO;

namespace IOUtil
{
    public static class Directory
    {
        private static IFileWrapper wrapper;

        static Directory()
        {
            wrapper = new IOFileWrapper();
        }

        public static bool Exists(string path)
        {
            return wrapper.DirectoryExists(path);
        }

        public static void CreateDirectory(string path)
        {
            wrapper.CreateDirectory(path);
        }

        /// <summary>
        /// Gets all files with ending <param name="extension" /> in <param name="path" />.
        /// </summary>
        /// <returns>Full file path as string. If no files are found returns emtpy string array.</returns>
        /// <param name="extension">The extension of the files</param>
        public static string[] GetFiles(string path, string extension)
        {
            // The extension argument reaches Directory.GetFiles as a search pattern, for example
            // "*.png".
            return wrapper.GetFiles(path, extension);
        }

        /// <summary>
        /// Gets all directories under the path 
        /// </summary>
        /// <returns>Full file path as string. If no files are found returns emtpy string array.</returns>
        public static string[] GetDirectories(string path)
        {
            return wrapper.GetDirectories(path);
        }

        public static void DirectoryDelete(string path)
        {
            // Deletes recursively, so everything under the path is removed.
            wrapper.DirectoryDelete(path);
        }

        public static void Move(string sourcePath, string destinationPath)
        {
            wrapper.DirectoryMove(sourcePath, destinationPath);
        }
    }
}
