namespace AlriRex.Utils
{
    public static class DirectoriesUtils
    {
        /// <summary>
        /// Copies the files of srcFolder into dstFolder, creating it. With copySubFolders the whole
        /// folder tree is copied (a skin import), otherwise only the files directly inside (textures).
        /// Without overwriteExisting a file already in dstFolder is kept, so the default skin keeps
        /// the car's original textures after another skin was saved over them.
        /// </summary>
        public static void CopyFilesFromFolderWithOverwrite(string srcFolder, string dstFolder, bool copySubFolders, bool overwriteExisting)
        {
            Directory.CreateDirectory(dstFolder);
            foreach (string srcFile in Directory.GetFiles(srcFolder))
            {
                FileTools.CopyFile(srcFile, Path.Join(dstFolder, Path.GetFileName(srcFile)), overwriteExisting);
            }

            if (copySubFolders)
            {
                foreach (string srcSubFolder in Directory.GetDirectories(srcFolder))
                {
                    CopyFilesFromFolderWithOverwrite(srcSubFolder, Path.Join(dstFolder, Path.GetFileName(srcSubFolder)), true, overwriteExisting);
                }
            }
        }

        /// <summary>
        /// Copies each file into dstFolder under its own name, replacing a file already there.
        /// </summary>
        public static void CopyFilesWithOverwrite(string[] files, string dstFolder)
        {
            foreach (string srcFile in files)
            {
                FileTools.CopyFile(srcFile, Path.Join(dstFolder, Path.GetFileName(srcFile)), true);
            }
        }
    }
}
