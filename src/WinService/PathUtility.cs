/*
 * Recursively clears the read-only attribute from a directory, from each file in it and from each
 * subdirectory; a directory that does not exist is left alone.
 */
using System.IO;

namespace Kingdee.BOS.CmdScheduler
{
    public class PathUtility
    {
        public static void ClearDirReadOnly(DirectoryInfo dir)
        {
            if (!dir.Exists) return;
            if ((dir.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                File.SetAttributes(dir.FullName, dir.Attributes & ~FileAttributes.ReadOnly);
            foreach (var file in dir.GetFiles())
            {
                if ((file.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                    File.SetAttributes(file.FullName, file.Attributes & ~FileAttributes.ReadOnly);
            }
            foreach (var d in dir.GetDirectories())
            {
                ClearDirReadOnly(d);
            }
        }
    }
}
