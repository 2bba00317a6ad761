/*
 * Each test gets a fresh temp folder, which Dispose deletes. RenameFileKeepNewer must move a
 * plugin between its .disabled and enabled names and, when both names already exist, leave exactly
 * one file. BinarySearchFile must find marker text stored as single-byte or UTF-16 characters when
 * told which form to look for. It must not match the other form, or a text that is only close to a
 * marker.
 */
using AlriRex;
using System.Text;
using Xunit;

namespace AlriRex.Tests
{
    /// <summary>
    /// The file rules plugin switching rests on: renaming Plugins\x.dll to x.dll.disabled and
    /// back, and telling the d3d9.dll wrappers apart by the markers in their bytes.
    /// </summary>
    public class FileToolsTests : IDisposable
    {
        private readonly string folder = Directory.CreateTempSubdirectory("alrirex").FullName;

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void RenameFileKeepNewerTakesPluginToDisabledAndBack()
        {
            string enabled = Path.Combine(folder, "x.dll");
            string disabled = Path.Combine(folder, "x.dll.disabled");
            File.WriteAllText(disabled, "plugin");

            Assert.True(FileTools.RenameFileKeepNewer(disabled, "x.dll"));
            Assert.True(File.Exists(enabled));
            Assert.False(File.Exists(disabled));

            Assert.True(FileTools.RenameFileKeepNewer(enabled, "x.dll.disabled"));
            Assert.Equal("plugin", File.ReadAllText(disabled));
            Assert.False(File.Exists(enabled));
        }

        [Fact]
        public void RenameFileKeepNewerKeepsOneFileWhenBothNamesExist()
        {
            string enabled = Path.Combine(folder, "x.dll");
            string disabled = Path.Combine(folder, "x.dll.disabled");
            File.WriteAllText(disabled, "plugin");
            File.WriteAllText(enabled, "other copy");

            // Neither file has version information: a tie, which keeps the source.
            Assert.True(FileTools.RenameFileKeepNewer(disabled, "x.dll"));
            // Only the target name is left, and it holds the former .disabled content, so the
            // existing x.dll was replaced rather than kept.
            Assert.Equal(new[] { enabled }, Directory.GetFiles(folder));
            Assert.Equal("plugin", File.ReadAllText(enabled));
        }

        [Fact]
        public void BinarySearchFileFindsWrapperMarkersInAsciiAndUtf16()
        {
            string[] markers = { "RBRvr by Jonne", "RBRvr by Keijo", "Required Vulkan extension", "Direct3DCreateVR", "_TIWF_", "dgVoodoo", "SoftTH message window" };
            string ascii = Path.Combine(folder, "ascii.dll");
            string utf16 = Path.Combine(folder, "utf16.dll");
            // The markers are separated by NUL and 0x01 bytes and surrounded by other bytes, so
            // each one must be found inside arbitrary binary content.
            string text = "MZ\0\x90 " + string.Join("\0\x01", markers) + " end";
            File.WriteAllBytes(ascii, Encoding.Latin1.GetBytes(text));
            File.WriteAllBytes(utf16, Encoding.Unicode.GetBytes(text));

            foreach (string marker in markers)
            {
                Assert.True(FileTools.BinarySearchFile(ascii, marker, false), marker);
                Assert.True(FileTools.BinarySearchFile(utf16, marker, true), marker);
            }
            // The UTF-16 form is absent from the single-byte file. "SoftTH window" has both words
            // present but not next to each other. Direct3DCreate9 only resembles a marker. So each
            // of these searches must fail.
            Assert.False(FileTools.BinarySearchFile(ascii, "dgVoodoo", true));
            Assert.False(FileTools.BinarySearchFile(ascii, "SoftTH window", false));
            Assert.False(FileTools.BinarySearchFile(utf16, "Direct3DCreate9", true));
        }
    }
}
