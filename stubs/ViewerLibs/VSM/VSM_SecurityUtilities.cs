// Stand-in for the Viewer's missing security utilities (VSM): whether this user may write into a directory, found out
// by really creating and deleting a file there.
using System;
using System.IO;

namespace VSM
{
    public static class VSM_SecurityUtilities
    {
        public static bool CanWriteDirectory(string directory)
        {
            if (string.IsNullOrEmpty(directory) || !Directory.Exists(directory))
                return false;
            string probe = Path.Combine(directory, "~vsm" + Guid.NewGuid().ToString("N") + ".tmp");
            try
            {
                using (new FileStream(probe, FileMode.CreateNew, FileAccess.Write, FileShare.None, 1, FileOptions.DeleteOnClose)) { }
                return true;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is System.Security.SecurityException || e is NotSupportedException)
            {
                return false;
            }
        }
    }
}
