/*
 * Reads and writes key/value settings in a text file. Ordinary INI files, and TOML keys inside a
 * named section, go through the Windows private-profile API. Raw files and top-level TOML keys go
 * through a line-by-line scan. The typed read and write helpers convert values to and from text,
 * and most of them go through ReadValue and WriteValue. Those two can also mirror each value into
 * the shared VELVETRAConfigData property list, under a name built from the file path, section and
 * key. WriteValue reads the current value first and writes to the file only when the text differs,
 * ignoring case.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;

namespace AlriRex
{
    public class INIFile
    {
        /// <summary>
        /// All three imports use the default ANSI marshaling of DllImport, so strings pass to and
        /// from the API as ANSI text.
        /// </summary>
        [DllImport("kernel32", EntryPoint = "WritePrivateProfileString")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);

        [DllImport("kernel32", EntryPoint = "GetPrivateProfileString")]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

        [DllImport("kernel32", EntryPoint = "GetPrivateProfileSectionNames")]
        private static extern uint GetPrivateProfileSectionNames(IntPtr pszReturnBuffer, uint nSize, string lpFileName);

        /// <summary>
        /// Full path given to the constructor. It is null after the parameterless constructor; then
        /// FileExists is false and ReadValue returns its default.
        /// </summary>
        private readonly string? _INIFileName;
        /// <summary>
        /// File name without directory or extension, used as the first part of property-list names
        /// for files outside the configs folder; a path ending in default.ini gives default.
        /// </summary>
        private readonly string? _INIFileNamePart;
        /// <summary>
        /// Chooses how ReadValue and WriteValue reach the file; it is fixed at construction.
        /// </summary>
        private readonly IniFileType _FileType;

        /// <summary>
        /// Text that WriteValueBool stores: TrueFalse gives true/false, OneZero 1/0, YesNo yes/no,
        /// and OneNull either 1 or a commented-out line (see WriteValueBool).
        /// </summary>
        public enum BoolValueType
        {
            TrueFalse = 0,
            OneZero = 1,
            OneNull = 2,
            YesNo = 3,
        }

        /// <summary>
        /// Ini goes entirely through the profile API. Raw treats each non-comment line as key =
        /// value with no sections. Toml uses the API when a section is given, and otherwise scans
        /// only the lines before the first [header].
        /// </summary>
        public enum IniFileType
        {
            Ini = 0,
            Raw = 1,
            Toml = 2,
        }

        public bool FileExists
        {
            get
            {
                return System.IO.File.Exists(_INIFileName);
            }
        }

        public IniFileType FileType
        {
            get
            {
                return _FileType;
            }
        }

        public INIFile()
        {
        }

        /// <summary>
        /// Only stores the path and type; the file is opened afresh on every call, so nothing is
        /// cached between reads and writes.
        /// </summary>
        public INIFile(string iniFileName, IniFileType fileType = IniFileType.Ini)
        {
            _FileType = fileType;
            _INIFileName = iniFileName;
            _INIFileNamePart = System.IO.Path.GetFileNameWithoutExtension(iniFileName);
        }

        public void WriteValue(string Section, string Key, string Value, bool updatePropertyList = true, string propName = "")
        {
            // Returns early only when both Section and Key are empty; a call with just one of them
            // empty still goes on to the file and the property list.
            if (string.IsNullOrEmpty(Section) && string.IsNullOrEmpty(Key))
            {
                return;
            }

            // Reads the stored text (empty when absent) and compares it ignoring case, so a change
            // of letter case alone, e.g. True to true, leaves the file untouched.
            if (string.Compare(ReadValue(Section, Key, "", addToPropertyList: false), Value, true) != 0)
            {
                // The profile API creates the section or key when it is missing.
                if (FileType == IniFileType.Ini || (FileType == IniFileType.Toml && !string.IsNullOrEmpty(Section)))
                {
                    WritePrivateProfileString(Section, Key, Value, _INIFileName);
                }
                else if (FileType == IniFileType.Raw || FileType == IniFileType.Toml)
                {
                    bool lineFound = false;
                    // Index at which a new top-level TOML key is inserted; it stays -1 when the
                    // scan reaches no section header before finding the key.
                    int tomlSectionFirstLine = -1;
                    List<string>? Lines = null;
                    // When the file is missing, Lines stays null and the key is appended below,
                    // which creates the file.
                    if (System.IO.File.Exists(_INIFileName))
                    {
                        Lines = System.IO.File.ReadAllLines(_INIFileName).ToList();
                        string trimmedLine;
                        int n = -1;
                        foreach (string line in Lines)
                        {
                            n++;
                            trimmedLine = line.Trim();
                            if (!string.IsNullOrEmpty(trimmedLine))
                            {
                                // Lines starting with # or ; are comments and are skipped, so a
                                // commented-out key is never matched.
                                if (trimmedLine[0] != '#' && trimmedLine[0] != ';')
                                {
                                    // A TOML [header] ends the top-level block, and the insertion
                                    // goes before it, or before the blank line just above it so
                                    // that blank line still separates the section. Example: with
                                    // lines a = 1, blank, [s], n steps back from 2 to 1, and the
                                    // key lands between a = 1 and the blank line.
                                    if (FileType == IniFileType.Toml && trimmedLine.Length >= 2 && trimmedLine[0] == '[' && trimmedLine[trimmedLine.Length - 1] == ']')
                                    {
                                        if (n > 0 && string.IsNullOrEmpty(Lines[n - 1].Trim()))
                                        {
                                            n--;
                                        }
                                        tomlSectionFirstLine = n;
                                        break;
                                    }
                                    // Has key: toml: key = value
                                    // Has key: entry: key value
                                    else if (trimmedLine.StartsWith(Key + "=", StringComparison.InvariantCultureIgnoreCase) || trimmedLine.StartsWith(Key + " ", StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        // A key matches when the trimmed line starts with Key
                                        // followed by = or a space, ignoring case. The whole line
                                        // is replaced by Key = Value, which drops any inline
                                        // comment.
                                        lineFound = true;
                                        Lines[n] = Key + " = " + Value;
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    // Add new value, at the end of a TOML file without sections
                    if (FileType != IniFileType.Toml || tomlSectionFirstLine < 0)
                    {
                        // Raw files, and TOML files with no header before the key, get a missing
                        // key appended after a blank line. Lines is not rewritten in that case,
                        // because lineFound stays false.
                        if (lineFound == false)
                        {
                            using (System.IO.StreamWriter sw = System.IO.File.AppendText(_INIFileName))
                            {
                                sw.WriteLine("");
                                sw.WriteLine(Key + " = " + Value);
                            }
                        }
                    }
                    else if (tomlSectionFirstLine >= 0)
                    {
                        // Inserts into the in-memory copy and sets lineFound so the whole file is
                        // rewritten below.
                        Lines.Insert(tomlSectionFirstLine, Key + " = " + Value);
                        lineFound = true;
                    }

                    if (lineFound)
                    {
                        // Rewrites the entire file from Lines; this runs after an in-place
                        // replacement or a TOML insertion, never after an append.
                        System.IO.File.WriteAllLines(_INIFileName, Lines);
                    }
                }
            }

            // Runs whether or not the file was changed, so the property list receives Value even
            // when the stored text already matched.
            if (updatePropertyList)
            {
                // sample: "default.TorneVan.AppMaximized"; Last part: file name without: ".ini"
                if (string.IsNullOrEmpty(propName))
                {
                    // Files under the configs folder use "Section.Key" as the property name; all
                    // other files are prefixed with the file name without extension, as in
                    // "default.TorneVan.AppMaximized".
                    if (_INIFileName.Contains("\\tornevan\\configs\\", StringComparison.InvariantCultureIgnoreCase))
                    {
                        propName = Section + "." + Key;
                    }
                    else
                    {
                        propName = _INIFileNamePart + "." + Section + "." + Key;
                    }
                }

                VELVETRAConfigData.Obj.Set(propName, Value);
            }
        }

        public void WriteValueInt(string Section, string Key, int Value, bool updatePropertyList = true, string propName = "")
        {
            WriteValue(Section, Key, Value.ToString(), updatePropertyList, propName);
        }

        public void WriteValueFloat(string Section, string Key, float Value, bool updatePropertyList = true, string propName = "")
        {
            // A fresh en-US culture with . as the decimal separator keeps the text independent of
            // the user's locale, matching ReadValueFloat. The format keeps up to six decimals and
            // drops trailing zeros: 2f gives 2, 1.5f gives 1.5, 0.1234567f gives 0.123457.
            System.Globalization.CultureInfo ci = new System.Globalization.CultureInfo("en-US");
            if (ci.NumberFormat.NumberDecimalSeparator != ".")
            {
                ci.NumberFormat.NumberDecimalSeparator = ".";
            }
            WriteValue(Section, Key, string.Format(ci, "{0:0.######}", Value), updatePropertyList, propName);
        }

        public void WriteValueBool(string Section, string Key, bool Value, BoolValueType boolValueType = BoolValueType.TrueFalse, bool updatePropertyList = true, string propName = "")
        {
            string BoolValue;
            if (boolValueType == BoolValueType.OneZero)
            {
                BoolValue = Value ? "1" : "0";
            }
            else if (boolValueType == BoolValueType.OneNull)
            {
                BoolValue = Value ? "1" : "";
            }
            else if (boolValueType == BoolValueType.YesNo)
            {
                BoolValue = Value ? "yes" : "no";
            }
            else
            {
                // BoolValueType.TrueFalse
                BoolValue = Value ? "true" : "false";
            }

            // Every form except OneNull is an ordinary write. OneNull instead toggles a ; prefix
            // on an existing Key=1 line.
            if (boolValueType != BoolValueType.OneNull)
            {
                WriteValue(Section, Key, BoolValue, updatePropertyList, propName);
                return;
            }

            // The file is scanned by hand whatever the FileType is, because the profile API treats
            // ;-prefixed lines as comments and would not find a disabled key.
            string[] Lines = FileExists ? System.IO.File.ReadAllLines(_INIFileName) : new string[0];

            string trimmedLine;
            int n, firstValue;
            string sectionFind = "[" + Section + "]";
            bool sectionFound = false;
            int foundLine = -1;
            int i = -1;
            foreach (string line in Lines)
            {
                i++;
                trimmedLine = line.Trim();
                if (!string.IsNullOrEmpty(trimmedLine))
                {
                    if (!sectionFound)
                    {
                        // A section header must equal the whole trimmed line, ignoring case, so
                        // [Plugins] matches [plugins]; lines before it are ignored.
                        if (string.Compare(trimmedLine, sectionFind, true) == 0)
                        {
                            sectionFound = true;
                        }
                    }
                    else
                    {
                        if (trimmedLine[0] == '[')  // Other section
                        {
                            break;
                        }
                        // The leading ; is removed only for matching, so both Key=1 and ;Key=1 are
                        // found.
                        if (trimmedLine[0] == ';')
                        {
                            trimmedLine = trimmedLine.Length > 1 ? trimmedLine.Substring(1) : "";
                        }
                        n = trimmedLine.IndexOf('=');
                        // Only the text before the first = is compared, untrimmed, so Key=1
                        // matches but Key = 1 does not.
                        if (n > 0 && string.Compare(trimmedLine.Substring(0, n), Key, true) == 0)
                        {
                            foundLine = i;
                            break;
                        }
                    }
                }
            }

            // When no line exists, true writes 1 through WriteValue and false writes nothing, so
            // the key stays absent.
            if (foundLine < 0)
            {
                if (Value)
                {
                    // Use as there is (not enabled)
                    WriteValue(Section, Key, "1", updatePropertyList, propName);
                }
                // No need to remove the default parameter
                return;
            }

            // Line already exists
            trimmedLine = (Value ? "" : ";") + Key + "=1";
            // An existing line becomes Key=1 for true or ;Key=1 for false, e.g. Opt=1 turns into
            // ;Opt=1. This path leaves the property list untouched.
            Lines[foundLine] = trimmedLine;
            System.IO.File.WriteAllLines(_INIFileName, Lines);
        }

        public bool HasValue(string Section, string Key)
        {
            // A null default makes ReadValue return null when the file or key is missing, or when
            // the value is empty once comments and quotes are removed, so an empty value counts as
            // absent.
            return ReadValue(Section, Key, null, addToPropertyList: false) != null;
        }

        public bool HasKey(string Section, string Key)
        {
            if (!FileExists)
            {
                return false;
            }

            StringBuilder temp = new StringBuilder(255 + 1);
            // The sentinel default tells a missing key from an empty value, because the API copies
            // the default only when the section or key is absent. This check always uses the
            // profile API, whatever FileType is.
            GetPrivateProfileString(Section, Key, "_keyDoesNotExists_", temp, 254, _INIFileName);
            return temp.ToString() != "_keyDoesNotExists_";
        }

        public bool HasLineStartsWith(string tag)
        {
            if (!FileExists)
            {
                return false;
            }

            string trimmedLine;
            string[] Lines = System.IO.File.ReadAllLines(_INIFileName);
            foreach (string line in Lines)
            {
                trimmedLine = line.Trim();
                // Compares the trimmed line's start ignoring case, with no section or comment
                // handling, so a comment line can match as well.
                if (!string.IsNullOrEmpty(trimmedLine) && trimmedLine.StartsWith(tag, StringComparison.InvariantCultureIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }

        public string ReadValue(string Section, string Key, string defaultValue = "", bool addToPropertyList = true, string propName = "")
        {
            if (!FileExists)
            {
                return defaultValue;
            }

            string retval = string.Empty;
            int n;
            // The buffer holds 256 characters but 254 is passed as its size, so the API returns
            // longer values truncated.
            if (FileType == IniFileType.Ini || (FileType == IniFileType.Toml && !string.IsNullOrEmpty(Section)))
            {
                StringBuilder temp = new StringBuilder(255 + 1);
                GetPrivateProfileString(Section, Key, defaultValue, temp, 254, _INIFileName);
                retval = temp.ToString().Trim();
            }
            else if (FileType == IniFileType.Raw || FileType == IniFileType.Toml)
            {
                string trimmedLine;
                // Uses the same key rule as WriteValue and takes the text after the first =, so
                // Width = 800 gives 800.
                string[] Lines = System.IO.File.ReadAllLines(_INIFileName);
                foreach (string line in Lines)
                {
                    trimmedLine = line.Trim();
                    if (!string.IsNullOrEmpty(trimmedLine))
                    {
                        if (trimmedLine[0] != '#' && trimmedLine[0] != ';')
                        {
                            if (FileType == INIFile.IniFileType.Toml && trimmedLine.Length >= 2 && trimmedLine[0] == '[' && trimmedLine[trimmedLine.Length - 1] == ']')
                            {
                                // The first TOML header ends the search, so keys inside sections
                                // are never read on this path.
                                break;
                            }
                            // Sample: "MenuFolderCustomPath\r\n MenuFolderCustomPath = D:\..." => " MenuFolderCustomPath"
                            // Sample: "MenuCustomPath=\r\n MenuCustomPath = D:\..." => " MenuCustomPath"
                            if (trimmedLine.StartsWith(Key + "=", StringComparison.InvariantCultureIgnoreCase) || trimmedLine.StartsWith(Key + " ", StringComparison.InvariantCultureIgnoreCase))
                            {
                                n = trimmedLine.IndexOf('=');
                                // A line that starts with the key but has no = is passed over, and
                                // the scan continues to later lines.
                                if (n >= 0)
                                {
                                    retval = trimmedLine.Substring(n + 1).Trim();
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            // Remove in-line comments
            n = retval.IndexOf(';');
            // Everything from the first ; and then from the first # is cut, even inside quotes, so
            // a = 5 ; note gives 5 and a value cannot keep either character.
            if (n >= 0)
            {
                if (n == 0)
                {
                    retval = string.Empty;
                }
                else
                {
                    retval = retval.Substring(0, n).Trim();
                }
            }
            n = retval.IndexOf('#');
            if (n >= 0)
            {
                if (n == 0)
                {
                    retval = string.Empty;
                }
                else
                {
                    retval = retval.Substring(0, n).Trim();
                }
            }


            // Remove quotes if any
            // Toml: string = ""
            // f.e.: pathName = """ -> """
            if (retval.Length >= 2)
            {
                // A value of three or more characters wrapped in matching quotes loses both
                // quotes, so "abc" gives abc. Otherwise a trailing quote and then a leading quote
                // are removed, so "abc gives abc and "" becomes empty. Single-character values are
                // left as they are.
                if (retval.Length >= 3 && ((retval[0] == '"' && retval[retval.Length - 1] == '"') || (retval[0] == '\'' && retval[retval.Length - 1] == '\'')))
                {
                    retval = retval.Substring(1, retval.Length - 1 - 1);
                }
                else
                {
                    // Trailing quote
                    if (retval[retval.Length - 1] == '"' || retval[retval.Length - 1] == '\'')
                    {
                        retval = retval.Remove(retval.Length - 1, 1);
                    }
                    // Leading quote
                    if (retval[0] == '"' || retval[0] == '\'')
                    {
                        if (retval.Length >= 2)
                        {
                            retval = retval.Substring(1, retval.Length - 1);
                        }
                        else
                        {
                            retval = string.Empty;
                        }
                    }
                }
                retval = retval.Trim();
            }

            // An empty result falls back to defaultValue, so a key set to an empty string reads
            // the same as a missing key.
            if (string.IsNullOrEmpty(retval))
            {
                retval = defaultValue;
            }

            if (addToPropertyList)
            {
                // sample: "default.TorneVan.AppMaximized"; Last part: file name without: ".ini"
                if (string.IsNullOrEmpty(propName))
                {
                    // Same naming rule as WriteValue, so reads and writes of one key update one
                    // property-list entry; file foo.ini outside the configs folder with section A
                    // and key B gives foo.A.B.
                    if (_INIFileName.Contains("\\tornevan\\configs\\", StringComparison.InvariantCultureIgnoreCase))
                    {
                        propName = Section + "." + Key;
                    }
                    else
                    {
                        propName = _INIFileNamePart + "." + Section + "." + Key;
                    }
                }
                // Stores the final value, which is defaultValue when the key was missing or empty.
                VELVETRAConfigData.Obj.Set(propName, retval);
            }
            return retval;
        }

        public int ReadValueInt(string Section, string Key, int defaultValue = 0, bool addToPropertyList = true, string propName = "")
        {
            // Reads with an empty default so a missing value can be replaced by defaultValue; any
            // other non-numeric text makes int.Parse throw.
            string value = ReadValue(Section, Key, "", addToPropertyList, propName);
            if (string.IsNullOrEmpty(value))
            {
                return defaultValue;
            }
            return int.Parse(value);
        }

        public int? ReadValueIntNullable(string Section, string Key, int? defaultValue = 0, bool addToPropertyList = true, string propName = "")
        {
            // int.MinValue stands in for a null default and is turned back into null, so a stored
            // int.MinValue also reads as null.
            int? val = ReadValueInt(Section, Key, !defaultValue.HasValue ? int.MinValue : defaultValue.Value, addToPropertyList, propName);
            if (val == int.MinValue)
            {
                return null; ;
            }
            else
            {
                return val;
            }
        }

        public long ReadValueLong(string Section, string Key, long defaultValue = 0, bool addToPropertyList = true, string propName = "")
        {
            string value = ReadValue(Section, Key, "", addToPropertyList, propName);
            if (string.IsNullOrEmpty(value))
            {
                return defaultValue;
            }
            return long.Parse(value);
        }

        public bool ReadValueBool(string Section, string Key, bool defaultValue = false, bool addToPropertyList = true, string propName = "")
        {
            string value = ReadValue(Section, Key, "", addToPropertyList, propName);
            if (string.IsNullOrEmpty(value))
            {
                return defaultValue;
            }
            // Accepts false/no and true/yes in any case, and exactly 0 or 1. Any other text, such
            // as on or 2, gives defaultValue instead of throwing.
            if (string.Compare(value, "false", true) == 0 || value == "0" || string.Compare(value, "no", true) == 0)
            {
                return false;
            }
            if (string.Compare(value, "true", true) == 0 || value == "1" || string.Compare(value, "yes", true) == 0)
            {
                return true;
            }
            return defaultValue;
        }

        public float ReadValueFloat(string Section, string Key, float defaultValue = 0, bool addToPropertyList = true, string propName = "")
        {
            string value = ReadValue(Section, Key, "", addToPropertyList, propName);
            if (string.IsNullOrEmpty(value))
            {
                return defaultValue;
            }
            // Parses with . as the decimal separator, matching WriteValueFloat, so 1.5 reads the
            // same under any locale.
            System.Globalization.CultureInfo ci = new System.Globalization.CultureInfo("en-US");
            if (ci.NumberFormat.NumberDecimalSeparator != ".")
            {
                ci.NumberFormat.NumberDecimalSeparator = ".";
            }
            return float.Parse(value, ci.NumberFormat);
        }

        public float? ReadValueFloatNullable(string Section, string Key, float? defaultValue = 0, bool addToPropertyList = true, string propName = "")
        {
            // NaN marks a null default and maps back to null; a stored value that parses as NaN
            // also reads as null.
            float? val = ReadValueFloat(Section, Key, !defaultValue.HasValue ? float.NaN : defaultValue.Value, addToPropertyList, propName);
            if (float.IsNaN(val.Value))
            {
                return null; ;
            }
            else
            {
                return val;
            }
        }

        public void DeleteSection(string section)
        {
            if (!FileExists)
            {
                return;
            }
            // A null key makes the profile API remove the whole section together with its keys.
            WritePrivateProfileString(section, null, null, _INIFileName);

            // After the delete, the text is reread and each run of CR/LF characters collapses into
            // one newline. This also removes every blank line, so a, empty line, b becomes just a
            // and b.
            string content = System.IO.File.ReadAllText(_INIFileName);
            // normalize new lines to Environment.NewLine
            content = Regex.Replace(content, @"[\r\n]+", System.Environment.NewLine, RegexOptions.Multiline);
            System.IO.File.WriteAllText(_INIFileName, content);
        }

        /// <summary>
        /// Shared empty result for a missing file or a file without sections.
        /// </summary>
        private static readonly IReadOnlyCollection<string> _noSections = new ReadOnlyCollection<string>(new List<string>());

        public IReadOnlyCollection<string> SectionNames()
        {
            if (!FileExists)
                return _noSections;

            var fileName = System.IO.Path.GetFullPath(_INIFileName);
            // 32767-byte buffer from the COM task allocator, freed on both return paths below.
            const uint bufferLength = (uint)short.MaxValue;
            var pReturnBuffer = Marshal.AllocCoTaskMem((int)bufferLength);
            var charCount = GetPrivateProfileSectionNames(pReturnBuffer, bufferLength, fileName);
            if (charCount == 0)
            {
                Marshal.FreeCoTaskMem(pReturnBuffer);
                return _noSections;
            }

            // charCount excludes the final terminator, so the text ends in one \0. Dropping it
            // before the split avoids an empty last name, so a\0b\0 gives a and b.
            string names = Marshal.PtrToStringAnsi(pReturnBuffer, (int)charCount).ToString();
            Marshal.FreeCoTaskMem(pReturnBuffer);
            // Returns empty strings between the names and in the end, like: `name1\0name2\0\0`
            return names[..^1].Split('\0');
        }
    }
}
