/*
 * Reads and writes INI files through the IniParser library, trying Windows-1252, then UTF-8, then
 * the default encoding. ReadFile first patches known line errors in two specific car files in
 * place, then takes the first encoding the parser reads without throwing and parses again with it.
 * Any failure makes it return null. WriteFile uses the first encoding that turns the serialized
 * text into bytes and back unchanged.
 */
using System.Text;
using AdonisUI.Controls;
using IniParser;
using IniParser.Model;
using IniParser.Model.Configuration;
using IniParser.Parser;

namespace AlriRex.Services
{
    public class ConfigParserService
    {
        /// <summary>
        /// The order sets the preference in both reading and writing; index 0 is also the encoding
        /// used to rewrite patched files.
        /// </summary>
        private Encoding[] _encodingsToTry;
        private readonly FileIniDataParser _parser;

        #region Public Constructors

        public ConfigParserService(IniParserConfiguration parserConfiguration = null)
        {
            _encodingsToTry = new Encoding[]
            {
                CodePagesEncodingProvider.Instance.GetEncoding(1252),
                new UTF8Encoding(),
                Encoding.Default
            };
            _parser = new FileIniDataParser(new IniDataParser(parserConfiguration));
        }

        #endregion Public Constructors

        #region Public Methods

        public IniData ReadFile(string filePath)
        {
            if (File.Exists(filePath))
            {
                try
                {
                    OnTheFlyINIFixes(filePath);

                    Encoding foundEncoding = DetectEncoding(filePath);
                    if (foundEncoding != null)
                    {
                        return _parser.ReadFile(filePath, foundEncoding);
                    }
                    else
                    {
                        throw new Exception("Failed to detect encoding for " + filePath);
                    }
                }
                catch (Exception e)
                {
                    // The error box is suppressed for files under a \skins\default\ folder unless
                    // debug mode is on; in every error case the method returns null.
                    if (VELVETRAConfigData.Obj.IsDebugMode ||
                        !filePath.Contains("\\skins\\default\\", StringComparison.InvariantCultureIgnoreCase))
                        MessageBox.Show(filePath + " - " + e.Message, "RBR SkinManager error",
                                    MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }

            return null;
        }

        public void WriteFile(IniData data, string filePath)
        {
            try
            {
                string iniContent = data.ToString();
                // If no encoding round-trips the text, nothing is written and no error is shown.
                foreach (Encoding ec in _encodingsToTry)
                {
                    if (CanBeSavedWithSpecifiedEncoding(iniContent, ec))
                    {
                        _parser.WriteFile(filePath, data, ec);
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(filePath + " - " + e.Message, "RBR SkinManager error",
                        MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Only files named Citroen_C3_WRC17.ini or Alpine_A110_2020.ini are changed, and only
        /// lines whose trimmed text equals a key exactly. The file is rewritten only when a line
        /// changed. Errors are logged and ignored, so the read carries on with the file as it is.
        /// </summary>
        private void OnTheFlyINIFixes(string filePath)
        {
            if (!File.Exists(filePath))
            {
                return;
            }
            List<string> lines = null;
            try
            {
                bool saveFixedFile = false;

                var searchReplaceLines = new List<KeyValuePair<string, string>>(); // Search -> Replace
                if (string.Equals(Path.GetFileName(filePath), "Citroen_C3_WRC17.ini", StringComparison.InvariantCultureIgnoreCase))
                {
                    searchReplaceLines.Add(new KeyValuePair<string, string>("[i_window2_rf", "[i_window2_rf]"));
                    searchReplaceLines.Add(new KeyValuePair<string, string>("Predicate]", ""));
                }
                else if (string.Equals(Path.GetFileName(filePath), "Alpine_A110_2020.ini", StringComparison.InvariantCultureIgnoreCase))
                {
                    searchReplaceLines.Add(new KeyValuePair<string, string>("t", ""));
                }
                if (searchReplaceLines.Count > 0)
                {
                    // Windows-1252 maps every byte to a character and back, so the lines not fixed
                    // keep their bytes (a file with a byte order mark is decoded as the mark says).
                    lines = new List<string>(File.ReadAllLines(filePath, _encodingsToTry[0]));

                    for (int i = 0; i < lines.Count; i++)
                    {
                        foreach (KeyValuePair<string, string> searchReplace in searchReplaceLines)
                        {
                            // A whole-line match after Trim, so a key appearing inside a longer
                            // line is left alone.
                            if (lines[i].Trim() == searchReplace.Key)
                            {
                                FileTools.DebugOutput($"{filePath} fixing syntax error in line#{i}. {lines[i]}");
                                lines[i] = searchReplace.Value;
                                saveFixedFile = true;
                            }
                        }
                    }
                }

                if (saveFixedFile)
                {
                    // Written back as Windows-1252, so the lines not fixed keep their bytes.
                    File.WriteAllLines(filePath, lines, _encodingsToTry[0]);
                }
            }
            catch (Exception e)
            {
                FileTools.DebugOutput("ERROR. Failed to fix car INI file syntax errors in " + filePath + ". " + e.Message);
            }

            return;
        }

        /// <summary>
        /// Each attempt is a full parse, so on success the file is parsed once here and again in
        /// ReadFile.
        /// </summary>
        private Encoding DetectEncoding(string filePath)
        {
            foreach (Encoding encoding in _encodingsToTry)
            {
                try
                {
                    _parser.ReadFile(filePath, encoding);
                    return encoding; // Successful read
                }
                catch
                {
                    // Continue to next encoding if there's an exception
                }
            }

            return null; // No encoding succeeded
        }

        /// <summary>
        /// Example: a character Windows-1252 cannot hold comes back from the encoder as a
        /// replacement such as '?', so the decoded text differs, this returns false, and the next
        /// encoding is tried.
        /// </summary>
        private bool CanBeSavedWithSpecifiedEncoding(string text, Encoding encoding)
        {
            try
            {
                byte[] encoded = encoding.GetBytes(text);
                string reEncoded = encoding.GetString(encoded);
                return string.Equals(text, reEncoded);
            }
            catch (EncoderFallbackException)
            {
                // The string contains characters that cannot be represented in the specified encoding
                return false;
            }
        }

        #endregion Private Methods
    }
}
