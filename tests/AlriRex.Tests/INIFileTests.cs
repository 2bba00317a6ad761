/*
 * Each test works in its own temp folder, which Dispose removes. Raw mode handles flat key = value
 * files where '#' lines are comments and spacing around '=' is loose. Toml mode keeps top-level
 * keys above the first [section]. Both modes are checked for updating, adding and reading keys on
 * existing and missing files, and a OneNull flag turned off must not create a missing file.
 */
using AlriRex;
using Xunit;

namespace AlriRex.Tests
{
    /// <summary>
    /// INIFile's Raw mode (dxvk.conf) and Toml mode (openrbrvr.toml), as ApplyChanges writes them.
    /// </summary>
    public class INIFileTests : IDisposable
    {
        private readonly string folder = Directory.CreateTempSubdirectory("alrirex").FullName;

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void RawModeAddsRewritesAndSkipsComments()
        {
            string path = Path.Combine(folder, "dxvk.conf");
            File.WriteAllLines(path, new[] { "# d3d9.samplerAnisotropy = 4", "d3d9.maxFrameRate   =  60" });
            INIFile ini = new(path, INIFile.IniFileType.Raw);

            // The key appears only inside a comment, so reading it gives the default, and that
            // comment line must survive the writes below unchanged.
            Assert.Equal("", ini.ReadValue("", "d3d9.samplerAnisotropy", "", false));
            Assert.Equal("60", ini.ReadValue("", "d3d9.maxFrameRate", "", false));

            ini.WriteValue("", "d3d9.maxFrameRate", "90", false);
            ini.WriteValue("", "dxgi.syncInterval", "1", false);

            string[] lines = File.ReadAllLines(path);
            Assert.Equal("# d3d9.samplerAnisotropy = 4", lines[0]);
            // Rewriting the key also normalises its spacing to "key = value".
            Assert.Equal("d3d9.maxFrameRate = 90", lines[1]);
            Assert.Equal("1", ini.ReadValue("", "dxgi.syncInterval", "", false));
        }

        [Fact]
        public void TomlModeInsertsTopLevelKeyBeforeFirstSection()
        {
            string path = Path.Combine(folder, "openrbrvr.toml");
            File.WriteAllLines(path, new[] { "#superSampling = 2.0", "superSampling=1.0", "", "[gfx]", "msaa = 2" });
            INIFile ini = new(path, INIFile.IniFileType.Toml);

            ini.WriteValue("", "superSampling", "1.5", false);
            // The new top-level key goes after the existing one and before the blank line and
            // [gfx], so it is not read as part of that section.
            ini.WriteValue("", "runtime", "\"openxr\"", false);

            Assert.Equal(new[] { "#superSampling = 2.0", "superSampling = 1.5", "runtime = \"openxr\"", "", "[gfx]", "msaa = 2" }, File.ReadAllLines(path));
            Assert.Equal("openxr", ini.ReadValue("", "runtime", "", false));
            // Reading with an empty section does not see keys inside [gfx].
            Assert.Equal("", ini.ReadValue("", "msaa", "", false));
        }

        [Fact]
        public void NewFilesAreWrittenAndReadBackByTheWholeKey()
        {
            // Neither file is there when the instances are made, as on a first ApplyChanges.
            string dxvk = Path.Combine(folder, "dxvk.conf");
            string toml = Path.Combine(folder, "openrbrvr.toml");
            INIFile rawIni = new(dxvk, INIFile.IniFileType.Raw);
            INIFile tomlIni = new(toml, INIFile.IniFileType.Toml);

            rawIni.WriteValue("", "d3d9.forceSwapchainMSAAx", "8", false);
            // d3d9.forceSwapchainMSAAx begins with d3d9.forceSwapchainMSAA, so the read below must
            // match the whole key, not a prefix.
            rawIni.WriteValue("", "d3d9.forceSwapchainMSAA", "4", false);
            tomlIni.WriteValue("", "superSampling", "1.5", false);

            Assert.Equal("4", rawIni.ReadValue("", "d3d9.forceSwapchainMSAA", "", false));
            // A TOML file created by the write starts with an empty line before its first key.
            Assert.Equal(new[] { "", "superSampling = 1.5" }, File.ReadAllLines(toml));
            Assert.Equal("1.5", tomlIni.ReadValue("", "superSampling", "", false));
        }

        [Fact]
        public void OneNullFlagTurnedOffOnAMissingFileWritesNothing()
        {
            string path = Path.Combine(folder, "Telemetry.ini");

            new INIFile(path).WriteValueBool("NGP", "position", false, INIFile.BoolValueType.OneNull, false);

            Assert.False(File.Exists(path));
        }
    }
}
