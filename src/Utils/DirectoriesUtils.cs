using System;

namespace AlriRex.Utils
{
    public static class DirectoriesUtils
    {
        public static void CopyFilesFromFolderWithOverwrite(string srcFolder, string dstFolder, bool a, bool b) { throw new NotImplementedException(); }
        public static void CopyFilesWithOverwrite(string[] files, string dstFolder) { throw new NotImplementedException(); }
    }
}
