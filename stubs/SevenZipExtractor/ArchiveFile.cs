// Stand-in for the SevenZipExtractor library (not served by the package registry): it opens
// zip, 7z, rar and the other formats the served SharpCompress package reads, and extracts them.
using SharpCompress.Archives;
using SharpCompress.Common;

namespace SevenZipExtractor
{
    /// <summary>
    /// An archive file opened for listing and extraction.
    /// </summary>
    public class ArchiveFile : IDisposable
    {
        private readonly IArchive archive;

        /// <summary>
        /// Entries of the archive. Folder entries end with '/', and every folder that holds a file
        /// has its own entry even when the archive stores none for it.
        /// </summary>
        public List<Entry> Entries { get; } = new();

        /// <summary>
        /// Opens the archive.
        /// </summary>
        public ArchiveFile(string archiveFilePath)
        {
            archive = ArchiveFactory.OpenArchive(archiveFilePath, null);
            HashSet<string> folders = new(StringComparer.OrdinalIgnoreCase);
            foreach (IArchiveEntry entry in archive.Entries)
            {
                string name = entry.Key.Replace('\\', '/').TrimEnd('/');
                for (int i = name.IndexOf('/'); i > 0; i = name.IndexOf('/', i + 1))
                {
                    if (folders.Add(name.Substring(0, i + 1)))
                    {
                        Entries.Add(new Entry(name.Substring(0, i + 1), null));
                    }
                }
                if (!entry.IsDirectory)
                {
                    Entries.Add(new Entry(name, entry));
                }
                else if (folders.Add(name + "/"))
                {
                    Entries.Add(new Entry(name + "/", null));
                }
            }
        }

        /// <summary>
        /// Extracts every file to outputFolder, keeping the archive's folders.
        /// </summary>
        public void Extract(string outputFolder, bool overwrite = false)
        {
            foreach (Entry entry in Entries)
            {
                string target = Path.Combine(outputFolder, entry.FileName);
                if (entry.IsFolder)
                {
                    Directory.CreateDirectory(target);
                }
                else if (overwrite || !File.Exists(target))
                {
                    entry.Extract(target);
                }
            }
        }

        public void Dispose()
        {
            archive.Dispose();
        }
    }

    /// <summary>
    /// One file or folder in an archive.
    /// </summary>
    public class Entry
    {
        private readonly IArchiveEntry archiveEntry;

        internal Entry(string fileName, IArchiveEntry archiveEntry)
        {
            FileName = fileName;
            this.archiveEntry = archiveEntry;
        }

        /// <summary>
        /// Path of the entry in the archive, '/' separated.
        /// </summary>
        public string FileName { get; }

        internal bool IsFolder => archiveEntry == null;

        /// <summary>
        /// Writes the file to outputFilePath, overwriting it, and creates its folder.
        /// </summary>
        public void Extract(string outputFilePath, bool preserveTimestamp = true)
        {
            if (IsFolder)
            {
                Directory.CreateDirectory(outputFilePath);
                return;
            }
            string folder = Path.GetDirectoryName(outputFilePath);
            if (!string.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }
            archiveEntry.WriteToFile(outputFilePath, new ExtractionOptions { Overwrite = true, PreserveFileTime = preserveTimestamp });
        }
    }
}
