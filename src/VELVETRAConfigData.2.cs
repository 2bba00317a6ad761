/*
 * Applies launcher choices to configuration files under the game root folder. Choosing a dashboard
 * style rewrites the misc minidash or digidash INI files, with each coordinate line remapped to
 * several target resolutions. Choosing a gauger style swaps the plugin cfg and carries each
 * style's scale and layout through a shared positions file. Plugins are switched by renaming their
 * DLLs, VR seat key codes are stored as one space-separated list in MiveRel.ini, and per-car
 * sections of miverel_personal.ini are listed, read, written and deleted. Every path is built from
 * the cached RBRRootPath, and DashPositions.ini is shared between the dashboard setup and the
 * per-car settings.
 */
using AdonisUI.Controls;
using AlriRex.Translations;
using AlriRex.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace AlriRex
{
    public partial class VELVETRAConfigData
    {
        #region Constants


        #endregion


        #region Fields


        #endregion


        #region Properties


        /// <summary>
        /// Setting this to true also signals the file monitor worker's event, when that event
        /// exists, so a waiting worker wakes up and can see the closing flag; setting it to false
        /// only stores the value.
        /// </summary>
        public bool IsAppClosing
        {
            get { return _IsAppClosing; }
            set { _IsAppClosing = value; if (value && FileMonitorThread.WorkerThreadSignalEvent != null) FileMonitorThread.WorkerThreadSignalEvent.Set(); }
        }

        /// <summary>
        /// Resolved on first read and cached afterwards; while the lookup yields null or empty,
        /// each read asks FileTools again.
        /// </summary>
        public string RBRRootPath
        {
            get
            {
                if (string.IsNullOrEmpty(_RBRRootPath))
                    _RBRRootPath = FileTools.GetRBRRootPath();
                return _RBRRootPath;
            }
        }

        public string AppVersionText
        {
            get
            {
                return "VELVETRA Launcher  V" + FileTools.GetNetAssemblyVersionInformation("");
            }
        }

        public string VELVETRAPluginVersionText
        {
            get
            {
                int v1 = 0, v2 = 0, v3 = 0, v4 = 0;
                FileTools.GetFileVersionInformation(RBRRootPath + "\\rsfdata\\Miverel.hu.dll", out v1, out v2, out v3, out v4);
                return string.Format("VELVETRA Plugin V{0}.{1}.{2}.{3}", v1, v2, v3, v4);
            }
        }

        /// <summary>
        /// Returns the first non-blank line of the installer's .ver file, trimmed, after a fixed
        /// prefix; a missing file, a file with only blank lines, or any exception while reading
        /// gives an empty string.
        /// </summary>
        public string VELVETRAInstallerVersionText
        {
            get
            {
                string verFilename = RBRRootPath + "\\velvetra_installer_files\\velvetra_installer.ver";

                try
                {
                    if (File.Exists(verFilename))
                    {
                        // Blank lines are dropped first so that leading empty lines cannot produce
                        // an empty version.
                        List<string> lines = File.ReadAllLines(verFilename).Where(x => !string.IsNullOrWhiteSpace(x)).ToList();
                        if (lines.Count > 0)
                            return "VELVETRA Installation V" + lines[0].Trim();
                    }
                }
                catch { }

                return string.Empty;
            }
        }


        #endregion


        #region Overrides


        /// <summary>
        /// Selected new dashboard style
        /// </summary>
        /// <param name="styleName"></param>
        /// <param name="dashType">minidash, digidash</param>
        public void ApplyDigidashSetup(string styleName, string dashType, string dashMode = "race")
        {
            // The flow is: record the chosen style name, copy digidash graphics, find the previous
            // style from the header line of misc\<dashType>.ini and save its position, pick a
            // source coordinate file for the current resolution, then write one converted file per
            // target resolution and store the dash position. The en-US culture fixes '.' as the
            // decimal separator for every parse and format below.
            string line, lastCommentLine, oldDashStyle, newDashStyle, nextLine, comment, newFileName, newFileSuffix;
            double x, y;
            int p, prevIdx, prevResX, prevResY, newResX, newResY;
            CultureInfo ci = CultureInfo.CreateSpecificCulture("en-US");

            //DashPositions.ini is a temporary placeholder (used by RBR) for HUD/minidash positions, pacenote and ERS
            //its content is configured by plugin (MiveRel)
            INIFile iniDashPositions = new INIFile(RBRRootPath + "\\plugins\\Pacenote\\DashPositions.ini", INIFile.IniFileType.Ini);

            //register new dashboard name
            iniDashPositions.WriteValue("VELVETRA", ((dashType == "minidash") ? "miniDashStyle" : "fullDashStyle") + ((dashMode == "replay") ? "_replay" : ""), styleName.ToLower(), false, "");

            // The style name is registered before this check, so "custom" and empty names are
            // still recorded but change no files.
            if (string.Compare(styleName, "custom", true) == 0 || string.IsNullOrEmpty(dashType) || string.IsNullOrEmpty(styleName))
                return;

            bool applyMaxDigidashScreenRes = false;
            // This choice only checks whether either VR plugin DLL file is present, while
            // virtualScreenMode below requires the plugin to be checked in the plugin list; both
            // also need the 2D/VR positions option.
            string curScreenModeRequest2DVR = ((RBRDigidash2DVRPositions && (System.IO.File.Exists(RBRRootPath + "\\Plugins\\RBRvrConfig.dll") || System.IO.File.Exists(RBRRootPath + "\\Plugins\\OpenRBRVR.dll"))) ? "VR" : "2D");
            string virtualScreenMode = ((RBRDigidash2DVRPositions && IsVRPluginEnabled()) ? "VR" : "2D");

            //read from INI when opening with VELVETRA Launcher
            INIFile iniDashboardPosition = new INIFile(string.Format("{0}\\tornevan\\Dashboards\\{1}\\DashPositions_{2}.ini", RBRRootPath, styleName, virtualScreenMode), INIFile.IniFileType.Ini);

            double minidashPosX = double.MinValue, minidashPosY = double.MinValue;

            string activeDashboardName = string.Empty;

            // 640x480 is the source resolution assumed when the exact digidash_<X>x<Y>.ini for the
            // game resolution exists, because the search below that overwrites these values is
            // then skipped.
            prevResX = 640;
            prevResY = 480;

            // Only full digidash styles carry PC_*.dds and PC_*.bnk graphics, copied into the
            // game's Generic folder.
            if (dashType == "digidash")
            {
                FileTools.CopyFiles(RBRRootPath + "\\tornevan\\Dashboards\\" + styleName + "\\Generic", RBRRootPath + "\\Generic", "PC_*.dds", "", "");
                FileTools.CopyFiles(RBRRootPath + "\\tornevan\\Dashboards\\" + styleName + "\\Generic", RBRRootPath + "\\Generic", "PC_*.bnk", "", "");
            }

            string minidashPos = oldDashStyle = string.Empty;
            // In race mode, the previous style name comes from the header line this method writes;
            // only the first ten lines are scanned.
            if (iniDashPositions.FileExists && dashMode == "race" && File.Exists(RBRRootPath + "\\misc\\" + dashType + ".ini"))
            {
                using (StreamReader sr = new StreamReader(RBRRootPath + "\\misc\\" + dashType + ".ini"))
                {
                    for (int i = 0; i < 10; i++)
                    {
                        line = sr.ReadLine();
                        if (line == null)
                            break;
                        line = line.Trim();
                        if (!string.IsNullOrEmpty(line) && line != ";" && line.StartsWith("; MiveRel_Launcher.DashStyle ", StringComparison.OrdinalIgnoreCase))
                        {
                            // The header prefix contains no '-', so the first dash is the one
                            // before the style name; "; MiveRel_Launcher.DashStyle (do not delete
                            // this line) - Carbon" yields "Carbon".
                            int i2 = line.IndexOf('-');
                            if (i2 > 0)
                                oldDashStyle = line[(i2 + 1)..^0];
                            else
                                break;
                            oldDashStyle = oldDashStyle.Trim();
                            break;
                        }
                    }
                }
            }

            // The current position from DashPositions.ini is saved into the previous style's own
            // DashPositions_<2D|VR>.ini so it can be restored when that style is chosen again.
            if (!string.IsNullOrEmpty(oldDashStyle) && string.Compare(oldDashStyle, "disabled", true) != 0)
            {
                INIFile iniDigidashConfig = new INIFile(string.Format("{0}\\tornevan\\Dashboards\\{1}\\DashPositions_{2}.ini", RBRRootPath, oldDashStyle, curScreenModeRequest2DVR), INIFile.IniFileType.Ini);

                minidashPos = iniDashPositions.ReadValue("Positions", ((dashType == "minidash") ? "miniDash" : "fullDash"), "", false, "");

                iniDigidashConfig.WriteValue("Positions", ((dashType == "minidash") ? "miniDash" : "fullDash"), minidashPos, false, "");
            }

            //default is 'disabled'
            if (string.Compare(styleName, "disabled", true) == 0)
            {
                // "disabled" is not a file path; the conversion loop below checks the style name
                // and writes the -2000 -2000 placeholder file instead of reading it.
                newDashStyle = "disabled";

                iniDashPositions.WriteValue("Positions", ((dashType == "minidash") ? "miniDash" : "fullDash") + ((dashMode == "replay") ? "_replay" : ""), "-2000 -2000", false, "");
            }
            else
            {
                //find max resolution screen coordinates file
                newDashStyle = $"{RBRRootPath}\\tornevan\\Dashboards\\{styleName}\\misc\\digidash_{RBRXRes}x{RBRYRes}.ini";

                // Without an exact match, the style's rsfdash files are ranked by width; a file
                // counts when its name is exactly "rsfdash" or ends in a digit.
                if (!File.Exists(newDashStyle))
                {
                    SortedDictionary<int, string> dashResFiles = new SortedDictionary<int, string>(); //sort in descending order

                    //build a list
                    foreach (string s in Directory.GetFiles(RBRRootPath + "\\tornevan\\Dashboards\\" + styleName + "\\misc\\", "rsfdash*.ini"))
                    {
                        // Width is the text between the first '_' and the next 'x';
                        // "rsfdash_1280x960" gives 1280, and a name without that pattern gets
                        // width 0.
                        newFileName = Path.GetFileNameWithoutExtension(s);
                        if (string.Compare(newFileName, "rsfdash", true) == 0 || char.IsDigit(newFileName[newFileName.Length - 1]))
                        {
                            newFileName = newFileName.ToLower();
                            int t1 = -1;
                            int t = newFileName.IndexOf('_');
                            if (t > 0)
                                t1 = newFileName.IndexOf('x', t + 1);
                            if (t1 > t)
                            {
                                prevResX = int.Parse(newFileName[(t + 1)..t1]);
                            }
                            else
                                prevResX = 0;

                            // Keys are stored negated so the ascending SortedDictionary yields the
                            // highest resolution first; for example 1280 and 800 become -1280 and
                            // -800. A plain "rsfdash" file gets key 0 and sorts last. Of two files
                            // with the same width, the first one found is kept.
                            dashResFiles.TryAdd(prevResX * -1, s);
                        }
                    }

                    newDashStyle = "";
                    // Entries come widest first, and the first one no wider than the game width
                    // wins; with files for 1920, 1280 and 640 and a width of 1600, the 1920 entry
                    // is skipped and 1280x960 is chosen.
                    foreach (KeyValuePair<int, string> p1 in dashResFiles)
                    {
                        newDashStyle = p1.Value;
                        // If no entry is narrow enough, the loop ends on the narrowest file and
                        // its width and height are used anyway.
                        prevResX = p1.Key * -1;

                        newFileName = Path.GetFileNameWithoutExtension(newDashStyle);
                        newFileName = newFileName.ToLower();
                        // The height is everything after the first 'x' in the lower-cased name,
                        // which the "rsfdash" prefix does not contain; "rsfdash_1280x960" gives
                        // 960.
                        prevIdx = newFileName.IndexOf('x');
                        if (prevIdx > 0)
                            prevResY = int.Parse(newFileName[(prevIdx + 1)..^0]);
                        else
                            prevResY = 0;

                        if (prevResX <= RBRXRes)
                        {
                            break;
                        }
                    }

                    // For a mismatched resolution wider than 1920 and at least 1440 high, the
                    // 640x480 file is used instead, and the main output file later keeps its
                    // coordinates unconverted.
                    if (RBRXRes != prevResX || RBRYRes != prevResY)
                    {
                        if (RBRXRes > 1920 && RBRYRes >= 1440)
                        {
                            prevResX = 640;
                            prevResY = 480;
                            newDashStyle = RBRRootPath + "\\tornevan\\Dashboards\\" + styleName + "\\misc\\rsfdash_640x480.ini";
                            applyMaxDigidashScreenRes = true;
                        }
                    }

                    // When no rsfdash source can be used, the style's digidash*.ini files are
                    // copied with "digidash" in their names replaced by the dash type, and the
                    // method returns without the conversion loop.
                    if (string.IsNullOrEmpty(newDashStyle) || !File.Exists(newDashStyle))
                    {
                        FileTools.CopyFiles(RBRRootPath + "\\tornevan\\Dashboards\\" + styleName + "\\misc", RBRRootPath + "\\misc", "digidash*.ini", 
                                               "digidash", dashType + ((dashMode == "replay") ? "_replay" : ""));

                        //inject RSD "header"
                        if (File.Exists(RBRRootPath + "\\misc\\" + dashType + ".ini"))
                        {
                            // The header line is prepended so the next call can recognise which
                            // style produced this file.
                            StringBuilder sb = new StringBuilder();
                            sb.AppendLine($"; MiveRel_Launcher.DashStyle (do not delete this line) - {styleName}");
                            sb.Append(File.ReadAllText(RBRRootPath + "\\misc\\" + dashType + ".ini")).AppendLine();
                            File.WriteAllText(RBRRootPath + "\\misc\\" + dashType + ".ini", sb.ToString());
                        }

                        // The stored position is only reapplied when the style or the 2D/VR mode
                        // differs from the last recorded one, and only for race mode.
                        if (string.Compare(styleName, oldDashStyle, true) != 0 || iniDashPositions.ReadValue("Positions", "2DVRMode", virtualScreenMode, false, "") != virtualScreenMode)
                        {
                            if (dashMode == "race")
                            {
                                iniDashPositions.WriteValue("Positions", "2DVRMode", virtualScreenMode, false, "");

                                minidashPos = iniDashboardPosition.ReadValue("Positions", ((dashType == "minidash") ? "miniDash" : "fullDash") + ((dashMode == "replay") ? "_replay" : ""), "", false, "");
                                if (!string.IsNullOrEmpty(minidashPos))
                                    iniDashPositions.WriteValue("Positions", ((dashType == "minidash") ? "miniDash" : "fullDash") + ((dashMode == "replay") ? "_replay" : ""), minidashPos, false, "");
                            }
                        }

                        return;
                    }
                }
            }

            // One output file is written per target width; 0 stands for the unsuffixed main file,
            // so minidash_640.ini through minidash_1280.ini are written before minidash.ini.
            int[] defautMaxResolutions = new int[] { 640, 800, 1024, 1280, 0 };

            foreach (int mapToMaxRes in defautMaxResolutions)
            {
                StreamReader srFile = null;
                StreamWriter swNewFile = null;

                try
                {
                    if (mapToMaxRes == 0)
                        newFileSuffix = "";
                    else
                        newFileSuffix = "_" + mapToMaxRes;

                    // For example, a replay digidash at target 800 writes
                    // misc\digidash_replay_800.ini.
                    string newFileNamePath = $"{RBRRootPath}\\misc\\{dashType}{((dashMode == "replay") ? "_replay" : "")}{newFileSuffix}.ini";

                    try
                    {
                        // If a target file cannot be opened because access is denied, the error is
                        // shown once per path, tracked in OneTimeErrorMsgShownStateList, and that
                        // target is skipped, including the position update after the try block.
                        swNewFile = new StreamWriter(newFileNamePath);
                    }
                    catch (UnauthorizedAccessException)
                    {
                        if (!OneTimeErrorMsgShownStateList.Contains("ApplyDigidashSetup=" + newFileNamePath))
                        {
                            MessageBox.Show(string.Format(Lang.T("ErrorMsg_DigidashFileAccess"), newFileNamePath), "RBR digidash error", MessageBoxButton.OK, MessageBoxImage.Error);

                            OneTimeErrorMsgShownStateList.Add("ApplyDigidashSetup=" + newFileNamePath);
                        }
                        continue;
                    }

                    //RSD header
                    swNewFile.WriteLine("; MiveRel_Launcher.DashStyle (do not delete this line) - " + styleName);

                    //disable dashboard exclusively
                    if (string.Compare(styleName, "Disabled", true) == 0)
                    {
                        // Both coordinates are set to -2000 and the block is closed with "$", and
                        // the same placeholder position is stored in DashPositions.ini.
                        swNewFile.WriteLine("-2000");
                        swNewFile.WriteLine("-2000");
                        swNewFile.WriteLine("$");
                        iniDashPositions.WriteValue("Positions", ((dashType == "minidash") ? "miniDash" : "fullDash") + ((dashMode == "replay") ? "_replay" : ""), "-2000 -2000", false, "");
                    }
                    else
                    {
                        //convert into RSD by changing HUD positions based on the RBR resolution
                        srFile = new StreamReader(newDashStyle);
                        // The most recent comment line, lower-cased, tells which block the
                        // following coordinate lines belong to; only the "; hud position" block
                        // feeds the captured dash position.
                        lastCommentLine = "";

                        while ((line = srFile.ReadLine()) != null)
                        {
                            nextLine = line.Trim();

                            //RSD header or empty line
                            if (nextLine.Length < 1 || nextLine[0] == ';' || nextLine[0] == '$')
                            {
                                // Comment, "$" and blank lines are copied unchanged; a lone ";"
                                // does not replace the remembered comment.
                                if (nextLine.Length > 1 && nextLine[0] == ';')
                                    lastCommentLine = nextLine.ToLower();

                                swNewFile.WriteLine(line);
                                continue;
                            }

                            //separate inline comment
                            p = nextLine.IndexOf(';');
                            // An inline comment is split off so only the coordinate text is
                            // parsed, then appended again to the rewritten line.
                            if (p > 0)
                            {
                                comment = nextLine[p..^0];
                                nextLine = nextLine[0..p].TrimEnd();
                            }
                            else
                                comment = "";

                            // Only lines starting with x or y are coordinates; every other line is
                            // copied unchanged. double.MinValue marks a coordinate that the line
                            // did not contain.
                            if (nextLine[0] == 'x' || nextLine[0] == 'y' || nextLine[0] == 'X' || nextLine[0] == 'Y')
                            {
                                x = double.MinValue;
                                y = double.MinValue;

                                // "y240" sets only y; "x320" sets only x; "x320 240" sets both,
                                // and tokens after the second are dropped.
                                if (nextLine[0] == 'y' || nextLine[0] == 'Y')
                                {
                                    y = double.Parse(nextLine[1..^0], ci);
                                }
                                else
                                {
                                    string[] temp = nextLine.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);

                                    if (temp.Length == 1)
                                    {
                                        x = double.Parse(temp[0][1..^0], ci);
                                    }
                                    else if (temp.Length > 0)
                                    {
                                        x = double.Parse(temp[0][1..^0], ci);
                                        y = double.Parse(temp[1], ci);
                                    }
                                }

                                // With the 640x480 substitution active, the main file keeps the
                                // source coordinates and only the HUD position is captured from
                                // them.
                                if (mapToMaxRes == 0 && applyMaxDigidashScreenRes != false)
                                {
                                    if (lastCommentLine.StartsWith("; hud position", StringComparison.OrdinalIgnoreCase))
                                    {
                                        // The first x and then the first y of the HUD block are
                                        // kept for all later targets, since these variables are
                                        // not reset per target; a line with both values only
                                        // supplies x on its first capture.
                                        if (x != double.MinValue && minidashPosX == double.MinValue)
                                            minidashPosX = x;
                                        else if (y != double.MinValue && minidashPosY == double.MinValue)
                                            minidashPosY = y;
                                    }
                                }
                                else
                                {
                                    // The coordinates are converted from the source resolution in
                                    // prevResX and prevResY to this target; when the call returns
                                    // true, HUD values are captured from what it leaves in x and
                                    // y.
                                    if (RemapRBRCoordinate(ref x, ref y, mapToMaxRes, prevResX, prevResY, false))
                                    {
                                        if (lastCommentLine.StartsWith("; hud position", StringComparison.OrdinalIgnoreCase))
                                        {
                                            //store original HUD position for Big Picture mode
                                            if (x != double.MinValue && minidashPosX == double.MinValue)
                                                minidashPosX = x;
                                            else if (y != double.MinValue && minidashPosY == double.MinValue)
                                                minidashPosY = y;
                                        }
                                    }
                                }

                                nextLine = "";

                                // Coordinates print with at most two decimals, so 123.456 becomes
                                // "123.46" and 100.0 becomes "100"; a missing coordinate is left
                                // out.
                                if (x != double.MinValue)
                                    nextLine += string.Format(ci, "{0:0.##}", x) + " ";
                                if (y != double.MinValue)
                                    nextLine += string.Format(ci, "{0:0.##}", y) + " ";

                                nextLine += comment;
                                swNewFile.WriteLine(nextLine.TrimEnd());
                            }
                            else
                                swNewFile.WriteLine(line);
                        }

                        srFile.Close();
                    }
                }
                finally
                {
                    // The finally block closes both streams even when an exception or the skip
                    // above ends the pass early.
                    if (srFile != null)
                        srFile.Close();
                    if (swNewFile != null)
                        swNewFile.Close();
                }

                // A position stored for this style and mode takes priority; otherwise the captured
                // HUD coordinates are rounded with Convert.ToInt32, so 320.4 and 380.6 become "320
                // 381".
                minidashPos = iniDashboardPosition.ReadValue("Positions", ((dashType == "minidash") ? "miniDash" : "fullDash") + ((dashMode == "replay") ? "_replay" : ""), "", false, "");
                if (string.IsNullOrEmpty(minidashPos))
                {
                    if (minidashPosX != double.MinValue && minidashPosY != double.MinValue)
                    {
                        minidashPos = $"{Convert.ToInt32(minidashPosX)} {Convert.ToInt32(minidashPosY)}";
                    }
                }

                // Nothing is written when neither source gave a position; this repeats after each
                // target with the same inputs.
                if (!string.IsNullOrEmpty(minidashPos))
                {
                    iniDashPositions.WriteValue("Positions", ((dashType == "minidash") ? "miniDash" : "fullDash") + ((dashMode == "replay") ? "_replay" : ""), minidashPos, false, "");
                    iniDashPositions.WriteValue("Positions", "2DVRMode", virtualScreenMode, false, "");
                }
            }
        }

        /// <summary>
        /// Selected new gauger plugin style
        /// </summary>
        /// <param name="styleName"></param>
        private void ApplyGaugerPluginSetup(string styleName, string gaugerType)
        {
            // Neither "disabled" nor "custom" changes any file.
            if (string.Compare(styleName, "disabled", true) == 0 || string.Compare(styleName, "custom", true) == 0)
                return;

            string scale, layout_x, layout_y;
            INIFile iniPositions = new INIFile(RBRRootPath + "\\tornevan\\Dashboards\\GaugerStyles\\GaugerPositions_2D.ini", INIFile.IniFileType.Ini);
            // Race and replay modes use separate plugin cfg files, GaugerPlugin.cfg and
            // GaugerPlugin_replay.cfg, while both share GaugerPositions_2D.ini.
            INIFile iniGaugerPlugIn = new INIFile(RBRRootPath + "\\Plugins\\GaugerPlugin" + ((gaugerType == "replay") ? "_replay" : "") + ".cfg", INIFile.IniFileType.Ini);

            // Only race mode saves the outgoing style's layout; replay mode only restores the
            // layout saved for the incoming style.
            if (gaugerType != "replay")
            {
                //read previous plug-in style name for storing its HUD positions
                //VELVETRA Gauger Plugin file format is different than VELVETRA digidash format
                string oldGaugerStyleName = iniGaugerPlugIn.ReadValue("Misc", "StyleName", "", false, "");

                //save previous HUD position if any
                if (!string.IsNullOrEmpty(oldGaugerStyleName))
                {
                    // Defaults of 1.0 scale and 0.0 offsets are saved when the cfg lacks these
                    // keys.
                    scale = iniGaugerPlugIn.ReadValue("Dimension", "GaugerScale", "1.0", false, "");
                    layout_x = iniGaugerPlugIn.ReadValue("Dimension", "GaugerLayoutX", "0.0", false, "");
                    layout_y = iniGaugerPlugIn.ReadValue("Dimension", "GaugerLayoutY", "0.0", false, "");

                    // Keys are prefixed with the style name, for example "Carbon.Scale",
                    // "Carbon.X" and "Carbon.Y" in the POSITIONS section.
                    iniPositions.WriteValue("POSITIONS", oldGaugerStyleName + ".Scale", scale, false, "");
                    iniPositions.WriteValue("POSITIONS", oldGaugerStyleName + ".X", layout_x, false, "");
                    iniPositions.WriteValue("POSITIONS", oldGaugerStyleName + ".Y", layout_y, false, "");
                }
            }

            //copy gauger must be done last because it must overwrite all Generic/GaugerGraphics_* files
            FileTools.CopyFiles(RBRRootPath + "\\tornevan\\Dashboards\\GaugerStyles", RBRRootPath + "\\Plugins",
                                   styleName + ".cfg", styleName,
                                   "GaugerPlugin" + ((gaugerType == "replay") ? "_replay" : ""));


            //read new plugin HUD position
            iniGaugerPlugIn.WriteValue("Misc", "StyleName", styleName, false, "");

            // The style name is written into the freshly copied cfg before this, so the next call
            // can find which layout to save; the saved values are then read back.
            scale = iniPositions.ReadValue("POSITIONS", styleName + ".Scale", "", false, "");
            layout_x = iniPositions.ReadValue("POSITIONS", styleName + ".X", "", false, "");
            layout_y = iniPositions.ReadValue("POSITIONS", styleName + ".Y", "", false, "");

            // Each value is only written when one was saved before, so the copied cfg keeps its
            // own default for any key that is missing.
            if (!string.IsNullOrEmpty(scale))
                iniGaugerPlugIn.WriteValue("Dimension", "GaugerScale", scale, false, "");
            if (!string.IsNullOrEmpty(layout_x))
                iniGaugerPlugIn.WriteValue("Dimension", "GaugerLayoutX", layout_x, false, "");
            if (!string.IsNullOrEmpty(layout_y))
                iniGaugerPlugIn.WriteValue("Dimension", "GaugerLayoutY", layout_y, false, "");
        }

        /// <summary>
        /// Rename file to enable/disable plugin
        /// VELVETRA launcher plugins (.dll only) are renamed to .disabled
        /// Other plugins can be also renamed in 'File' tab -> data.zip -> Plugins folder
        /// </summary>
        /// <param name="pluginName"></param>
        /// <param name="enabled"></param>
        /// <returns>true if operation is successful</returns>
        public bool ApplyEnableDisablePlugin(string pluginName, bool enabled)
        {
            // Enabling prefers the ".dll.disabled" name and falls back to ".dll.off"; disabling
            // always uses ".dll.disabled".
            if (enabled)
            {
                if (File.Exists(RBRRootPath + "\\Plugins\\" + pluginName + ".dll.disabled"))
                    FileTools.RenameFileKeepNewer(RBRRootPath + "\\Plugins\\" + pluginName + ".dll.disabled", pluginName + ".dll");
                else //maybe someone prefers ".off" filename instead ".disabled"
                    FileTools.RenameFileKeepNewer(RBRRootPath + "\\Plugins\\" + pluginName + ".dll.off", pluginName + ".dll");
            }
            else
            {
                FileTools.RenameFileKeepNewer(RBRRootPath + "\\Plugins\\" + pluginName + ".dll", pluginName + ".dll.disabled");
            }

            // Returns true on every path, whatever the renames did.
            return true;
        }


        public void ApplyControlMappings()
        {
            INIFile iniConfig = new INIFile(RBRRootPath + "\\MiveRel.ini", INIFile.IniFileType.Ini);

            string newValue = string.Empty;
            // The value is positional: each list item writes one token in list order, "0" for an
            // item left at its default, else its key codes; three items with only the second bound
            // to 45 give "0 45 0".
            foreach (var item in RSFVRControlsList)
            {
                newValue += ((newValue.Length > 0) ? " " : "") + ((item.IsDefault() == true) ? "0" : item.KeyCodesAsString);
            }

            iniConfig.WriteValue("controls", "rbrvr", newValue, false, "");
        }

        public void ReadControlMappings()
        {
            INIFile iniConfig = new INIFile(RBRRootPath + "\\MiveRel.ini", INIFile.IniFileType.Ini);

            string oldValues = iniConfig.ReadValue("controls", "rbrvr", "", false, "");
            // The i-th token belongs to the i-th item, the same order ApplyControlMappings writes.
            string[] oldKeyIds = oldValues.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);

            // The first call builds the nine VR seat items in a fixed order with their default key
            // codes; missing tokens give an empty binding.
            if (RSFVRControlsList.Count <= 0)
            {
                RSFVRControlsList.Add(new CommandableControlMappingItem("VRSeatLeft", "Seat - Move Left", (oldKeyIds.Length >= 1) ? oldKeyIds[0] : "", new int[] { 100 }, "RBR VR - Moves driver's seat to LEFT"));
                RSFVRControlsList.Add(new CommandableControlMappingItem("VRSeatRight", "Seat - Move Right", (oldKeyIds.Length >= 2) ? oldKeyIds[1] : "", new int[] { 102 }, "RBR VR - Moves driver's seat to RIGHT"));
                RSFVRControlsList.Add(new CommandableControlMappingItem("VRSeatUp", "Seat - Move Up", (oldKeyIds.Length >= 3) ? oldKeyIds[2] : "", new int[] { 104 }, "RBR VR - Moves driver's seat to UP"));
                RSFVRControlsList.Add(new CommandableControlMappingItem("VRSeatDown", "Seat - Move Down", (oldKeyIds.Length >= 4) ? oldKeyIds[3] : "", new int[] { 98 }, "RBR VR - Moves driver's seat to DOWN"));
                RSFVRControlsList.Add(new CommandableControlMappingItem("VRSeatBackward", "Seat - Move Backward", (oldKeyIds.Length >= 5) ? oldKeyIds[4] : "", new int[] { 107 }, "RBR VR - Moves driver's seat to BACKWARD"));
                RSFVRControlsList.Add(new CommandableControlMappingItem("VRSeatForward", "Seat - Move Forward", (oldKeyIds.Length >= 6) ? oldKeyIds[5] : "", new int[] { 109 }, "RBR VR - Moves driver's seat to FORWARD"));
                RSFVRControlsList.Add(new CommandableControlMappingItem("VRSeatRecenter", "Seat - Recenter", (oldKeyIds.Length >= 7) ? oldKeyIds[6] : "", new int[] { 96 }, "RBR VR - Recenters camera view"));
                RSFVRControlsList.Add(new CommandableControlMappingItem("VRWindshieldHider", "Windshield hider", (oldKeyIds.Length >= 8) ? oldKeyIds[7] : "", new int[] { 106 }, "RBR VR - Changes the level of windshield hiding"));
                RSFVRControlsList.Add(new CommandableControlMappingItem("VRDebugMsg", "VR debug message", (oldKeyIds.Length >= 9) ? oldKeyIds[8] : "", new int[] { 111 }, "RBR VR - Toggles on/off on-screen debug messages"));
            }
            else
            {
                //refresh control settings
                int i = 0;
                // Later calls only refresh bindings by position, so items past the stored token
                // count get an empty label.
                foreach (CommandableControlMappingItem item in RSFVRControlsList)
                {
                    item.BindLabel = ((oldKeyIds.Length >= i + 1) ? oldKeyIds[i] : "");
                    i++;
                }
            }
        }



        /// <summary>
        /// The list is cleared first so repeated calls do not duplicate entries.
        /// </summary>
        public void UpdateMyCarsList()
        {
            //Build driver's config NGP cars list from personal config file.
            if (NGPMyCarsList == null)
                NGPMyCarsList = new ObservableCollection<string>();
            NGPMyCarsList.Clear();

            INIFile iniPersonal = new INIFile(RBRRootPath + "\\miverel_personal.ini", INIFile.IniFileType.Ini);

            // A section counts as a car when the text after the first "car" parses as an integer:
            // "car12" passes, while "Car5" and "car3x" do not. The cars' name values are listed
            // sorted, and a car without a name key appears as an empty string.
            foreach (var carName in iniPersonal.SectionNames()
                                               .Where(section => int.TryParse(section.Split("car").ElementAtOrDefault(1), out _))
                                               .Select(section => iniPersonal.ReadValue(section, "name", "", false, ""))
                                               .OrderBy(x => x)
                                               .ToList())
            {
                NGPMyCarsList.Add(carName);
            }
        }

        public void UpdateMyCarSetting(MyCar car)
        {
            // Nothing is written for a car without a section ID.
            if (string.IsNullOrEmpty(car.ID))
                return;

            INIFile iniPersonal = new INIFile(RBRRootPath + "\\miverel_personal.ini", INIFile.IniFileType.Ini);

            if (car.FMODAudioVolume != null)
            {
                // The volume is stored as a fraction of 100, so 75 becomes 0.75; a null volume
                // writes an empty value, which GetMyCarDataFor reads back as no override.
                var volume = car.FMODAudioVolume.Value / 100f;
                iniPersonal.WriteValueFloat(car.ID, "fmod_mastervolume", volume, false, "");
            }
            else
                iniPersonal.WriteValue(car.ID, "fmod_mastervolume", "", false, "");

            iniPersonal.WriteValue(car.ID, "forcefeedbacksensitivitygravel", car.FFBSensitivityGravel, false, "");
            iniPersonal.WriteValue(car.ID, "forcefeedbacksensitivitytarmac", car.FFBSensitivityTarmac, false, "");
            iniPersonal.WriteValue(car.ID, "forcefeedbacksensitivitysnow", car.FFBSensitivitySnow, false, "");
            iniPersonal.WriteValue(car.ID, "steeringrotation", car.SteeringRotation, false, "");
            // Booleans are stored as 1 or 0.
            iniPersonal.WriteValueBool(car.ID, "mirroredsteeringwheel", car.MirroredSteeringWheel, INIFile.BoolValueType.OneZero, false, "");

            string newValue;
            INIFile iniPosition = new INIFile(RBRRootPath + "\\Plugins\\Pacenote\\DashPositions.ini", INIFile.IniFileType.Ini);
            // When the 2D override is on, an existing per-car position is kept; otherwise it is
            // seeded from the current fullDash position, or "320 380" when that key is missing.
            // Turning the override off stores an empty value, which is how GetMyCarDataFor
            // recognises it as off.
            if (car.DigidashPos2DOverride)
            {
                newValue = iniPersonal.ReadValue(car.ID, "fulldashposition_2d", "", false, "");
                if (string.IsNullOrEmpty(newValue))
                    newValue = iniPosition.ReadValue("Positions", "fullDash", "320 380", false, "");
            }
            else
                newValue = "";
            iniPersonal.WriteValue(car.ID, "fulldashposition_2d", newValue, false, "");

            // The VR override is seeded from the same fullDash key as the 2D one.
            if (car.DigidashPosVROverride)
            {
                newValue = iniPersonal.ReadValue(car.ID, "fulldashposition_vr", "", false, "");
                if (string.IsNullOrEmpty(newValue))
                    newValue = iniPosition.ReadValue("Positions", "fullDash", "320 380", false, "");
            }
            else
                newValue = "";
            iniPersonal.WriteValue(car.ID, "fulldashposition_vr", newValue, false, "");

            iniPersonal.WriteValueBool(car.ID, "rbrhudenabled", car.RBRHUDEnabled, INIFile.BoolValueType.OneZero, false, "");
        }

        public MyCar GetMyCarDataFor(string carName)
        {
            INIFile iniPersonal = new INIFile(RBRRootPath + "\\miverel_personal.ini", INIFile.IniFileType.Ini);

            // Sections are scanned in order and the first whose name equals carName exactly,
            // case-sensitively, is returned.
            foreach (var car in iniPersonal.SectionNames())
            {
                if (iniPersonal.ReadValue(car, "name", "", false, "").Equals(carName))
                {
                    // The stored fraction is scaled back to a whole percentage by truncation, so
                    // 0.5 becomes 50; a missing value leaves both the override off and the volume
                    // null.
                    var audio = iniPersonal.ReadValueFloatNullable(car, "fmod_mastervolume", null, false, "");
                    // The matching section must be named car<number>, since the number is needed
                    // to locate the car folder and its physics attributes.
                    var carNumber = Int32.Parse(car.Split("car")[1]);
                    var carFolderPath = PhysicsNGAttributes.ReadCarMainFolder(carNumber);
                    // The textures path stays empty when no car folder is found.
                    var carTexturePath = string.IsNullOrEmpty(carFolderPath) ? string.Empty : Path.Join(carFolderPath, "Textures");
                    var carTextureFilename = PhysicsNGAttributes.ReadCarTextureExternalDDSFilename(carTexturePath);

                    return new MyCar
                    {
                        ID = car,
                        Name = iniPersonal.ReadValue(car, "name", "", false, ""),
                        FMODAudioOverride = audio == null ? false : true,
                        FMODAudioVolume = audio == null ? null : (int)(audio * 100),
                        FFBSensitivityGravel = iniPersonal.ReadValue(car, "forcefeedbacksensitivitygravel", null, false, ""),
                        FFBSensitivityTarmac = iniPersonal.ReadValue(car, "forcefeedbacksensitivitytarmac", null, false, ""),
                        FFBSensitivitySnow = iniPersonal.ReadValue(car, "forcefeedbacksensitivitysnow", null, false, ""),
                        SteeringRotation = iniPersonal.ReadValue(car, "steeringrotation", null, false, ""),
                        MirroredSteeringWheel = iniPersonal.ReadValueBool(car, "mirroredsteeringwheel", false, false, ""),
                        DigidashPos2DOverride = !string.IsNullOrEmpty(iniPersonal.ReadValue(car, "fulldashposition_2d", "", false, "")),
                        DigidashPosVROverride = !string.IsNullOrEmpty(iniPersonal.ReadValue(car, "fulldashposition_vr", "", false, "")),
                        RBRHUDEnabled = iniPersonal.ReadValueBool(car, "rbrhudenabled", true, false, ""),
                        NGPSteeringRotation = int.Parse(PhysicsNGAttributes.ReadPhysicsNGAttribute(carNumber, "steeringrotation")),
                        CarFolder = carFolderPath,
                        CarTextureFolder = carTexturePath,
                        TextureExternalDDSFilename = carTextureFilename
                    };
                }
            }

            // An unknown car name yields a default MyCar.
            return new MyCar();
        }

        public void DeleteMyCarDataFor(string carName)
        {
            INIFile iniPersonal = new INIFile(RBRRootPath + "\\miverel_personal.ini", INIFile.IniFileType.Ini);

            // Unlike GetMyCarDataFor, every section carrying the given name is removed, not just
            // the first.
            foreach (var car in iniPersonal.SectionNames())
            {
                if (iniPersonal.ReadValue(car, "name", string.Empty, false, "").Equals(carName))
                {
                    iniPersonal.DeleteSection(car);
                }
            }
        }

        /// <summary>
        /// Only updates the checkbox state of matching list items, ignoring case; no plugin file is
        /// renamed here, and a null list or no match changes nothing.
        /// </summary>
        public void SetEnableDisablePluginStatus(string pluginName, bool enabled)
        {
            if (PluginsList != null)
            {
                foreach (CheckBoxListItem item in PluginsList)
                {
                    if (string.Compare(item.ItemText, pluginName, true) == 0)
                    {
                        item.ItemChecked = enabled;
                    }
                }
            }
        }

        /// <summary>
        /// Reports the first match, ignoring case, and false when the list is null or has no such
        /// entry.
        /// </summary>
        public bool GetEnableDisablePluginStatus(string pluginName)
        {
            if (PluginsList != null)
            {
                foreach (CheckBoxListItem item in PluginsList)
                {
                    if (string.Compare(item.ItemText, pluginName, true) == 0)
                    {
                        return item.ItemChecked;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Matches by name using the invariant culture, ignoring case.
        /// </summary>
        public bool PluginExists(string pluginName)
        {
            if (PluginsList != null)
            {
                foreach (CheckBoxListItem item in PluginsList)
                {
                    if (string.Equals(item.ItemText, pluginName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// True when either VR plugin entry is checked; ApplyDigidashSetup uses this to choose the
        /// VR position files.
        /// </summary>
        public bool IsVRPluginEnabled()
        {
            return GetEnableDisablePluginStatus("RBRvrConfig") || GetEnableDisablePluginStatus("OpenRBRVR");
        }

        #endregion
    }
}
