/*
 * Writes a code page 1252 car file whose first section header lacks its closing bracket and reads
 * it with the skin manager settings. It then checks the parsed value and the file now on disk,
 * which has the completed header and the é byte intact.
 */
using System.Text;
using AlriRex.Services;
using IniParser.Model;
using Xunit;

namespace AlriRex.Tests
{
    /// <summary>
    /// ConfigParserService on a car file with a known syntax fault: fixed on disk, then read.
    /// </summary>
    public class ConfigParserTests
    {
        [Fact]
        public void FixedCarFileKeepsItsWindows1252Text()
        {
            string folder = Directory.CreateTempSubdirectory("alrirex").FullName;
            string path = Path.Join(folder, "Citroen_C3_WRC17.ini");
            // CodePagesEncodingProvider supplies code page 1252, where é is a single byte, so
            // writing the file back in UTF-8 would change its text.
            Encoding ansi = CodePagesEncodingProvider.Instance.GetEncoding(1252);
            File.WriteAllBytes(path, ansi.GetBytes("[i_window2_rf\nname=Café\n"));
            try
            {
                IniData data = new ConfigParserService(ConfigParserSettings.SkinManagerDefaultConfigParserSettings).ReadFile(path);
                Assert.Equal("Café", data["i_window2_rf"]["name"]);
                Assert.Equal("[i_window2_rf]\nname=Café\n", ansi.GetString(File.ReadAllBytes(path)).ReplaceLineEndings("\n"));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
