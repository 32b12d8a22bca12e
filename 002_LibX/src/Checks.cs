/*
 * Returns true when path is a directory and false when it is a file; a missing path makes
 * File.GetAttributes throw.
 */
#region Required usings

using System.IO;

#endregion

namespace LibX {
    public class Checks {
        public static bool FileOrFolder(string path) {
            FileAttributes attr = File.GetAttributes(path);

            if (attr.HasFlag(FileAttributes.Directory)) {
                return true;
            }

            return false;
        }
    }
}
