/*
 * Builds a small zip in the temp folder and checks that GetArchiveFileContent, asked for folders
 * only with one level skipped and level 2, fills the list with the option folder names and returns
 * true. Once the file is deleted, the same call returns false.
 */
using System.Collections.ObjectModel;
using System.IO.Compression;
using AlriRex;
using Xunit;

namespace AlriRex.Tests
{
    /// <summary>
    /// FileTools.GetArchiveFileContent as the MiveRel page lists a co-driver archive's options.
    /// </summary>
    public class ArchiveTests
    {
        [Fact]
        public void CoDriverArchiveListsOptionFoldersAndMissingArchiveGivesFalse()
        {
            string path = Path.Combine(Path.GetTempPath(), "CoDriverMod-" + Guid.NewGuid() + ".zip");
            using (ZipArchive zip = ZipFile.Open(path, ZipArchiveMode.Create))
            {
                zip.CreateEntry("readme.txt");
                // English is stored as its own folder entry while Finnish exists only through its
                // files, so both kinds must be listed; readme.txt and the nested sounds folder are
                // not.
                zip.CreateEntry("CoDriver/English/");
                zip.CreateEntry("CoDriver/English/calls.ini");
                zip.CreateEntry("CoDriver/Finnish/calls.ini");
                zip.CreateEntry("CoDriver/Finnish/sounds/left.ogg");
            }
            ObservableCollection<string> options = new();
            try
            {
                // MiveRelViewModel's arguments: folders only, skip 1 level, level 2.
                Assert.True(FileTools.GetArchiveFileContent(path, options, true, 1, 2));
                Assert.Equal(new[] { "English", "Finnish" }, options);
            }
            finally
            {
                File.Delete(path);
            }
            Assert.False(FileTools.GetArchiveFileContent(path, options, true, 1, 2));
        }
    }
}
