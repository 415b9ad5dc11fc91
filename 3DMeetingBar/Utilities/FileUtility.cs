/*
 * Creates the parent directory of a file path when it is missing; a path with no directory part,
 * such as a bare file name, does nothing.
 */
using System.IO;

namespace _3DMeetingBar.Utilities
{
    internal static class FileUtility
    {
        /// <summary>
        /// 目录不存在时创建
        /// </summary>
        public static void CheckPath(string path)
        {
            string dir = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
                Directory.CreateDirectory(dir);
        }
    }
}
