/*
 * Runs a background watcher thread and provides static file helpers that work relative to
 * VELVETRAConfigData.Obj.RBRRootPath. FileMonitorThread.WorkerThreadProc loops until IsAppClosing
 * is set, blocking on a shared wait handle between passes. While the page named
 * CockpitDashboardViewModel is selected, it polls a fixed list of configuration files and relinks
 * through RBRIntegrator when one of them is rewritten. In debug mode it also reloads the
 * translation resx files when they change. FileTools handles logging to tornevan\debug.log,
 * locating the root folder, extracting and listing archives through SevenZipExtractor, copying,
 * moving and renaming files, byte searches and version-based file replacement, and many of its
 * helpers report failure through a false or empty result rather than an exception.
 */
using System.Globalization;
using System.Windows.Controls;
using System.IO.Compression;
using System.Threading;
using System.Reflection;
using AdonisUI.Controls;
using AlriRex.Translations;
using System.Collections.ObjectModel;

namespace AlriRex
{
    /// <summary>
    /// Holds no instance state: the loop's watch list and interval live in locals of
    /// WorkerThreadProc, and only the signal handle is shared with other code.
    /// </summary>
    internal class FileMonitorThread
    {
        /// <summary>
        /// Must be assigned before WorkerThreadProc starts, because every pass calls WaitOne on it.
        /// Setting it wakes the loop early, and the loop resets it after each signaled wake.
        /// </summary>
        public static EventWaitHandle WorkerThreadSignalEvent = null;

        /// <summary>
        /// Thread body. Each pass waits, exits if the app is closing, checks the dashboard files
        /// for a relink, and then, in debug mode only, checks the translation files.
        /// </summary>
        public static void WorkerThreadProc()
        {
            // Seconds between polls during the first five minutes after watchIntervalResetTime. It
            // is lowered to 0.5 after a relink and set back to 2.0 after a language reload.
            double watchInterval = 2.0;
            // Each entry pairs a path relative to RBRRootPath with the last write time already
            // handled. The baseline starts at thread start so that files which are already present
            // do not trigger a relink.
            List<KeyValuePair<string, DateTime>> WatchFileList = new()
            {
                new KeyValuePair<string, DateTime>("misc\\digidash.ini", DateTime.Now),
                new KeyValuePair<string, DateTime>("misc\\digidash_640.ini", DateTime.Now),
                new KeyValuePair<string, DateTime>("misc\\digidash_800.ini", DateTime.Now),
                new KeyValuePair<string, DateTime>("misc\\digidash_1024.ini", DateTime.Now),
                new KeyValuePair<string, DateTime>("misc\\digidash_1280.ini", DateTime.Now),
                new KeyValuePair<string, DateTime>("misc\\digidash_replay.ini", DateTime.Now),
                new KeyValuePair<string, DateTime>("misc\\digidash_replay_640.ini", DateTime.Now),
                new KeyValuePair<string, DateTime>("misc\\digidash_replay_800.ini", DateTime.Now),
                new KeyValuePair<string, DateTime>("misc\\digidash_replay_1024.ini", DateTime.Now),
                new KeyValuePair<string, DateTime>("misc\\digidash_replay_1280.ini", DateTime.Now),
                new KeyValuePair<string, DateTime>("plugins\\gaugerplugin.cfg", DateTime.Now),
                new KeyValuePair<string, DateTime>("plugins\\gaugerplugin_replay.cfg", DateTime.Now)
            };


            try
            {
                // Start of the current fast-poll window. It also serves as the cut-off time for
                // the translation file check.
                DateTime watchIntervalResetTime = DateTime.Now;

                while (!VELVETRAConfigData.Obj.IsAppClosing)
                {
                    // The page name is captured before the wait, so a page change that happens
                    // during the wait can be detected after it.
                    string excecutionFilterName = VELVETRAConfigData.Obj.CurrentSelectedPageName;
                    bool eventStatus;
                    // Outside debug mode and away from the dashboard page, nothing needs polling,
                    // so the thread sleeps until it is signaled. Otherwise it polls on a timeout.
                    // For example, 3 minutes after a relink it waits 0.5 s, and 6 minutes after it
                    // waits 10 s.
                    if (!VELVETRAConfigData.Obj.IsDebugMode && VELVETRAConfigData.Obj.CurrentSelectedPageName != "CockpitDashboardViewModel")
                    {
                        // wait indefinitely (can only be broken by signal event)
                        eventStatus = WorkerThreadSignalEvent.WaitOne();
                    }
                    else
                    {
                        // reset the register watch interval after X minutes
                        eventStatus = WorkerThreadSignalEvent.WaitOne(TimeSpan.FromSeconds((DateTime.Now - watchIntervalResetTime).TotalMinutes < 5.0 ? watchInterval : 10.0));     // increase watch interval to every 10 seconds after 5 minutes
                    }

                    // Get out when closing app
                    if (VELVETRAConfigData.Obj.IsAppClosing == true)
                    {
                        // The closing flag is checked again after the wait because the wake may
                        // have been caused by the signal sent at shutdown.
                        break;
                    }


                    // check if relink is needed
                    if (      !VELVETRAConfigData.Obj.IsApplyingSettings
                           && VELVETRAConfigData.Obj.CurrentSelectedPageName == "CockpitDashboardViewModel"
                       )
                    {
                        // When the dashboard page has just been entered, every baseline moves to
                        // now. Edits made while another page was shown therefore do not cause an
                        // immediate relink.
                        if (excecutionFilterName != VELVETRAConfigData.Obj.CurrentSelectedPageName)
                        {
                            for (int i = 0; i < WatchFileList.Count; i++)
                            {
                                string fileName = WatchFileList[i].Key;
                                WatchFileList[i] = new KeyValuePair<string, DateTime>(fileName, DateTime.Now);
                            }
                        }

                        bool needRelink = false;
                        for (int i = 0; i < WatchFileList.Count; i++)
                        {
                            string fileName = WatchFileList[i].Key;
                            // Missing files are skipped and keep their old baseline, so a file
                            // created later is detected once its write time exceeds that baseline.
                            if (File.Exists(VELVETRAConfigData.Obj.RBRRootPath + "\\" + fileName))
                            {
                                DateTime lastWriteTime = File.GetLastWriteTime(VELVETRAConfigData.Obj.RBRRootPath + "\\" + fileName);
                                if (lastWriteTime > WatchFileList[i].Value)
                                {
                                    needRelink = true;
                                    // The new baseline is the write time plus one second, so the
                                    // same write is not detected again on the next pass. A further
                                    // write stamped within that second is also not detected.
                                    WatchFileList[i] = new KeyValuePair<string, DateTime>(fileName, lastWriteTime.AddSeconds(1.0));
                                }
                            }
                        }

                        // All changed files are handled by a single relink, however many of them
                        // changed in this pass.
                        if (needRelink)
                        {
                            // give a minor delay
                            Thread.Sleep(50);

                            // next check shall be 0.5 s after last fingertip command
                            watchInterval = 0.500;
                            // Restarting the window keeps polling at 0.5 s for the next five
                            // minutes after this relink.
                            watchIntervalResetTime = DateTime.Now;

                            // relink
                            RBRIntegrator RBRIntegrator = new RBRIntegrator();
                            // The command is sent only when RelinkRBR reports success.
                            if (RBRIntegrator.RelinkRBR())
                            {
                                RBRIntegrator.SendRBRCommand(0xDEAF00, 4096, "", true);
                            }
                        }
                    }


                    // Only in DebugMode
                    if(      VELVETRAConfigData.Obj.IsDebugMode
                      )
                    {
                        // If the GUI language has changed we shall refresh the GUI menu in DebugMode

                        if (TranslationSource.Instance.CurrentCulture != null)
                        {
                            // Both the full culture name and its two-letter language are used to
                            // build the search patterns below.
                            string originalCultureName = TranslationSource.Instance.CurrentCulture.Name;
                            string originalCultureNameTwoLetterISOLanguageName = TranslationSource.Instance.CurrentCulture.TwoLetterISOLanguageName;
                            // These are patterns relative to tornevan\Translations: a folder
                            // followed by a file mask. For culture "sk-SK" they are
                            // default\Lang.*.sk-SK.resx, default\Lang.*.sk.resx,
                            // sk-SK\Lang.*.sk-SK.resx and sk\Lang.*.sk.resx. For "en", the
                            // two-letter pair is skipped as identical, and default\Lang.*.resx is
                            // added first.
                            List<string> resxFileDirList = new List<string>();
                            if (originalCultureName.ToLower() == "en")
                            {
                                // fallback resx
                                resxFileDirList.Add("default" + "\\" + "Lang.*" + ".resx");
                            }
                            resxFileDirList.Add("default" + "\\" + "Lang.*." + originalCultureName + ".resx");
                            if (originalCultureNameTwoLetterISOLanguageName != originalCultureName)
                            {
                                resxFileDirList.Add("default" + "\\" + "Lang.*." + originalCultureNameTwoLetterISOLanguageName + ".resx");
                            }
                            resxFileDirList.Add(originalCultureName + "\\" + "Lang.*." + originalCultureName + ".resx");
                            if (originalCultureNameTwoLetterISOLanguageName != originalCultureName)
                            {
                                resxFileDirList.Add(originalCultureNameTwoLetterISOLanguageName + "\\" + "Lang.*." + originalCultureNameTwoLetterISOLanguageName + ".resx");
                            }

                            bool needRebuildLanguageMenu = false;

                            foreach (string originalResxFileName in resxFileDirList)
                            {
                                // The folder and the mask are split apart again, because
                                // DirectoryInfo.GetFiles takes the mask separately from the
                                // folder.
                                string resxFileDir = VELVETRAConfigData.Obj.RBRRootPath + "\\tornevan\\Translations\\" + originalResxFileName;
                                resxFileDir = Path.GetDirectoryName(resxFileDir);
                                if (Directory.Exists(resxFileDir))
                                {
                                    string resxFileFilter = Path.GetFileName(originalResxFileName);
                                    DirectoryInfo info = new DirectoryInfo(resxFileDir);
                                    FileInfo[] files = info.GetFiles(resxFileFilter);

                                    foreach (FileInfo file in files)
                                    {
                                        DateTime lastWriteTime = File.GetLastWriteTime(file.FullName);
                                        // Files are compared with the window start, not with a
                                        // per-file baseline. After a reload moves
                                        // watchIntervalResetTime to now, only later writes trigger
                                        // another reload.
                                        if (lastWriteTime > watchIntervalResetTime)
                                        {
                                            needRebuildLanguageMenu = true;
                                            break;
                                        }
                                    }
                                }

                                // The first changed file found ends the search across all
                                // patterns.
                                if (needRebuildLanguageMenu)
                                {
                                    break;
                                }
                            }

                            // A reload restores the 2.0 s interval and starts a new five-minute
                            // window.
                            if (needRebuildLanguageMenu)
                            {
                                // give a minor delay
                                Thread.Sleep(50);

                                // next check shall be 2.0 s after last fingertip command
                                watchInterval = 2.0;
                                watchIntervalResetTime = DateTime.Now;

                                // reload input resx files
                                Lang.SetLangLocale("(" + originalCultureName + ")");
                            }
                        }
                    }


                    // The handle is reset only after a signaled wake, so the next wait blocks
                    // again. After a timeout there is nothing to reset.
                    if (eventStatus)
                    {
                        // loop once and wait again
                        WorkerThreadSignalEvent.Reset();
                    }
                }
            }
            catch (ThreadAbortException)
            {
            }
        }
   }

   internal class FileTools
   {
        /// <summary>
        /// Appends one line to tornevan\debug.log with a UTC time stamp. It swallows every
        /// exception, so logging can never throw to callers.
        /// </summary>
        public static void DebugOutput(string logMessage, bool clearLogFile = false)
        {
            try
            {
                string logFileName = VELVETRAConfigData.Obj.RBRRootPath + "\\tornevan\\debug.log";
                // When clearLogFile is true, File.CreateText truncates an existing log. Only the
                // header line remains, followed by this call's message.
                if (clearLogFile || !File.Exists(logFileName))
                {
                    // Create if not already exists
                    using (StreamWriter sw = File.CreateText(logFileName))
                    {
                        // Header will be written only the first time
                        sw.WriteLine("[" + DateTime.UtcNow.ToString("yyyyMMdd HH:mm:ss.fff", CultureInfo.InvariantCulture) + "] " + "TorneVan " + VELVETRAConfigData.Obj.AppVersionText + ". " + "Plugin " + VELVETRAConfigData.Obj.VELVETRAPluginVersionText);
                    }
                }

                // An empty message writes nothing beyond the header, so DebugOutput("", true) just
                // restarts the log.
                if (!String.IsNullOrEmpty(logMessage))
                {
                    // This will be appended to the end of existing file each time
                    using (StreamWriter sw = File.AppendText(logFileName))
                    {
                        sw.WriteLine("[" + DateTime.UtcNow.ToString("yyyyMMdd HH:mm:ss.fff", CultureInfo.InvariantCulture) + "] " + logMessage);
                    }
                }
            }
            catch
            {
                // never fails - only for debug purpose
            }
        }

        /// <summary>
        /// Copies the current log beside itself, named debug_ plus the local time in
        /// yyyyMMddHHmmss. A copy made in the same second overwrites the earlier one, and a missing
        /// log makes CopyFile return false without any notice.
        /// </summary>
        public static void PreserveDebugLogfileWithTimestamp()
        {
            try
            {
                string logFileName = VELVETRAConfigData.Obj.RBRRootPath + "\\tornevan\\debug.log";
                string backupFileName = VELVETRAConfigData.Obj.RBRRootPath + "\\tornevan\\debug_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".log";
                FileTools.CopyFile(logFileName, backupFileName, true);
            }
            catch
            {
                // never fails - only for debug purpose
            }
        }

        /// <summary>
        /// Returns the folder that holds the marker executable RichardBurnsRally_sse.exe. It looks
        /// in the executable's parent folder, then the executable's own folder, then the registry,
        /// and returns an empty string after showing any exception in a message box.
        /// </summary>
        public static string GetRBRRootPath()
        {
            string RBRRootPath;
            try
            {
                // first try currect executable folder
                RBRRootPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                // If the marker is in the parent folder, the parent is returned. For example,
                // running from X\sub returns X.
                if (File.Exists(RBRRootPath + "\\..\\RichardBurnsRally_sse.exe"))
                {
                    return Path.GetDirectoryName(RBRRootPath);
                }

                if (File.Exists(RBRRootPath + "\\RichardBurnsRally_sse.exe"))
                {
                    return RBRRootPath;
                }

                // Then installation folder from registry
                RBRRootPath = HelperFunctions.GetRegistryKeyValue(@"SOFTWARE\Wow6432Node\SCi Games\Richard Burns Rally", "InstallPath", "ALL");

                if (String.IsNullOrEmpty(RBRRootPath))
                    RBRRootPath = HelperFunctions.GetRegistryKeyValue(@"SOFTWARE\Wow6432Node\SCi Games\Richard Burns Rally\InstallPath", "", "ALL");

                if (String.IsNullOrEmpty(RBRRootPath))
                    RBRRootPath = HelperFunctions.GetRegistryKeyValue(@"SOFTWARE\SCi Games\Richard Burns Rally", "InstallPath", "ALL");

                if (String.IsNullOrEmpty(RBRRootPath))
                    RBRRootPath = HelperFunctions.GetRegistryKeyValue(@"SOFTWARE\SCi Games\Richard Burns Rally\InstallPath", "", "ALL");

                // If every lookup yields nothing, the last helper result is returned as it stands,
                // without cleanup.
                if (!String.IsNullOrEmpty(RBRRootPath))
                {
                    RBRRootPath = RBRRootPath.Trim();

                    // Strip leading and trailing double quotes if exists
                    string tempSubstring  = HelperFunctions.SubstringBetweenTags(RBRRootPath, "\"", "\"");
                    // The unquoted text is used only when SubstringBetweenTags returns something
                    // non-empty, so a path without quotes is kept as it is.
                    if (!String.IsNullOrEmpty(tempSubstring))
                    {
                        RBRRootPath = tempSubstring;
                    }

                    // Strip last backslash character if exist
                    if (RBRRootPath.Length > 1 && RBRRootPath[RBRRootPath.Length - 1] == '\\')
                    {
                        RBRRootPath = RBRRootPath.Substring(0, RBRRootPath.Length - 1);
                    }
                }
            }
            catch (System.Exception ex)
            {
                System.Windows.MessageBox.Show(ex.ToString(), "ERROR: GetRBRRootPath");
                RBRRootPath = "";
            }

            return RBRRootPath;
        }

        /// <summary>
        /// Extracts a whole archive, or a single entry when extractFileName is given, and returns
        /// false on missing input, a refused overwrite or an extraction error. The folder is
        /// created before the try, so a failure there reaches the caller.
        /// </summary>
        public static bool ExtractArchive(string archiveFileName, string outputFolder, bool overwriteFiles, string extractFileName = "")
        {
            if (!File.Exists(archiveFileName) || String.IsNullOrEmpty(outputFolder))
            {
                return false;
            }

            if (!Directory.Exists(outputFolder))
            {
                Directory.CreateDirectory(outputFolder);
            }

            try
            {
                // SevenZipExtractor.ArchiveFile: handle src *.7z, *.zip and others
                if (String.IsNullOrEmpty(extractFileName))
                {
                    // extract all files in archive file
                    using (var archiveFile = new SevenZipExtractor.ArchiveFile(archiveFileName))
                    {
                        archiveFile.Extract(outputFolder, overwriteFiles); // extract all
                    }
                }
                else
                {
                    // extract only given file (including optional relative folder structure) in archive file
                    using (var archiveFile = new SevenZipExtractor.ArchiveFile(archiveFileName))
                    {
                        // Names are matched with slashes normalised to backslashes and without
                        // regard to case. For example, "a/B.txt" matches the entry "A\b.txt".
                        string subFilename = extractFileName.Replace('/', '\\');
                        foreach (var entry in archiveFile.Entries)
                        {
                            if (String.Compare(subFilename, entry.FileName.Replace('/', '\\'), true) == 0)
                            {
                                // the requested file to extract is found in archive file
                                string outputFile = outputFolder + "\\" + extractFileName;
                                if (File.Exists(outputFile))
                                {
                                    if (overwriteFiles)
                                    {
                                        File.Delete(outputFile);
                                    }
                                    else
                                    {
                                        // If the single target already exists and overwriting is
                                        // off, the method returns false, and nothing is extracted.
                                        return false;
                                    }
                                }

                                entry.Extract(outputFile, true);
                                // If no entry matches, nothing is written, and the method still
                                // returns true.
                                break;
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                DebugOutput("ERROR. Failed to extract " + archiveFileName);
                DebugOutput(ex.ToString());
                return false;
            }
            return true;
        }

        /// <summary>
        /// Appends matching entry names to fileNameList without clearing the list or removing
        /// duplicates. It returns false only when the archive file is missing, and errors from
        /// opening the archive are not caught.
        /// </summary>
        public static bool GetArchiveFileContent(string archiveFileName, ObservableCollection<string> fileNameList, bool foldersOnly = false, int skipFirstNFolderLevels = 0, int scanNthFolderLevelOnly = 0)
        {
            // Params
            // skipFirstNFolderLevels : how many folder levels to skip at start until we process content
            // scanNthFolderLevelOnly : specify how many levels to go down and finally return name at that level (if 0: return all names)
            // 
            //  Example: skipFirstNFolderLevels = 0, and scanNthFolderLevelOnly = 2
            //
            //  Archive contents:
            //
            //      tornevan/Translations/sk/Lang.sk.resx
            //      tornevan/Translations/default/Lang.en.resx
            //      tornevan/Translations/default/Lang.resx
            //
            //  Output from this function:
            //
            //      sk
            //      default
            //      default

            if (!File.Exists(archiveFileName))
            {
                return false;
            }

            using (var archiveFile = new SevenZipExtractor.ArchiveFile(archiveFileName))
            {
                foreach (var entry in archiveFile.Entries)
                {
                    // Entry names are normalised to forward slashes so that the slash counting and
                    // Split work for both separators.
                    string foundFileName = entry.FileName.Replace('\\', '/');
                    // Example: "tornevan/Translations/sk/Lang.sk.resx" has 3 slashes, and the
                    // folder entry "tornevan/Translations/" has 2.
                    int slashCount = foundFileName.Length - foundFileName.Replace("/", "").Length;
                    // With skipFirstNFolderLevels = 1, a top-level name with no slash or a single
                    // trailing slash is skipped.
                    if (slashCount > skipFirstNFolderLevels)
                    {
                        if (scanNthFolderLevelOnly <= 0 || slashCount == scanNthFolderLevelOnly)
                        {
                            // With foldersOnly set, only entries whose names end in '/' pass. File
                            // entries are dropped.
                            if (!foldersOnly || foundFileName.EndsWith('/'))
                            {
                                if(scanNthFolderLevelOnly > 0)
                                {
                                    // The returned name is the path segment at the requested
                                    // level. With scanNthFolderLevelOnly = 3, both
                                    // "tornevan/Translations/sk/Lang.sk.resx" and the folder entry
                                    // "tornevan/Translations/sk/" have 3 slashes, and each yields
                                    // "sk", which is added twice.
                                    foundFileName = foundFileName.Split('/')[scanNthFolderLevelOnly - 1];
                                }
                                fileNameList.Add(foundFileName);
                            }
                        }
                    }
                }
            }

            return true;
        }


        /// <summary>
        /// Returns true only when the file exists and the attribute was set. A missing file and any
        /// exception both give false.
        /// </summary>
        public static bool SetFileReadOnlyFlag(string fileName, bool readOnlyFlag)
        {
            try
            {
                if (File.Exists(fileName))
                {
                    FileInfo fileInfo = new FileInfo(fileName);
                    fileInfo.IsReadOnly = readOnlyFlag;
                    return true;
                }
            }
            catch
            {
                // do not care
            }

            return false;
        }

        /// <summary>
        /// Returns false, with no message, for empty names, a missing source, an existing target
        /// when forceOverwrite is off, or any copy exception.
        /// </summary>
        public static bool CopyFile(string srcFile, string trgFile, bool forceOverwrite = false)
        {
            try
            {
                if (String.IsNullOrEmpty(srcFile) || String.IsNullOrEmpty(trgFile) || !File.Exists(srcFile))
                {
                    return false;
                }

                if (!forceOverwrite && File.Exists(trgFile))
                {
                    // Trg file already exists
                    return false;
                }

                File.Copy(srcFile, trgFile, forceOverwrite);
                return true;

            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// Overwrites trgFile only when the version comparison of source against target is zero or
        /// more. A missing or unversioned file reads as 0.0.0.0. The method returns true whether or
        /// not a copy happened, and shows a message box on an exception.
        /// </summary>
        public static bool CopyFileKeepNewer(string srcFile, string trgFile)
        {
            string excpMsg;
            try
            {
                int srcVerMajor = 0, srcVerMinor = 0, srcVerBuild = 0, srcVerPrivate = 0, trgVerMajor = 0, trgVerMinor = 0, trgVerBuild = 0, trgVerPrivate = 0;

                if (String.IsNullOrEmpty(srcFile) || String.IsNullOrEmpty(trgFile) || !File.Exists(srcFile))
                {
                    return false;
                }

                // Compare file versions and copy if source is the same or newer
                FileTools.GetFileVersionInformation(srcFile, out srcVerMajor, out srcVerMinor, out srcVerBuild, out srcVerPrivate);
                FileTools.GetFileVersionInformation(trgFile, out trgVerMajor, out trgVerMinor, out trgVerBuild, out trgVerPrivate);

                // The meaning of the comparison result comes from HelperFunctions. This code
                // copies on any non-negative value.
                if (HelperFunctions.IsVersion1NewerThanVersion2(srcVerMajor, srcVerMinor, srcVerBuild, srcVerPrivate, trgVerMajor, trgVerMinor, trgVerBuild, trgVerPrivate) >= 0)
                {
                    File.Copy(srcFile, trgFile, true);
                }

                return true;

            }
            catch (IOException ioExp)
            {
               excpMsg = " IOException "  + ioExp.Message;
            }
            catch (UnauthorizedAccessException authExp)
            {
                excpMsg = " AuthorizationException " + authExp.Message;
            }
            catch
            {
                excpMsg = "";
            }

            // The failure text joins the file names with the exception type and message gathered
            // above.
            excpMsg = String.Format("Failed to copy {0} file to {1}", srcFile, trgFile) + excpMsg;
            MessageBox.Show(excpMsg, "CopyFile", MessageBoxButton.OK, MessageBoxImage.Error);

            return false;
        }


        /// <summary>
        /// Copies every file that matches fileMask into an existing folder, overwriting targets.
        /// The first exception stops the loop and returns false, and files copied before it stay in
        /// place.
        /// </summary>
        public static bool CopyFiles(string srcFolder, string trgFolder, string fileMask, string findFileNameTag = "", string replaceFileNameTag = "")
        {

            try
            {
                if (String.IsNullOrEmpty(srcFolder) || String.IsNullOrEmpty(trgFolder) || String.IsNullOrEmpty(fileMask) || !Directory.Exists(srcFolder) || !Directory.Exists(trgFolder))
                {
                    return false;
                }

                string[] fileNamesToCopy = Directory.GetFiles(srcFolder, fileMask);
                string fileName;

                foreach (string sourceFileName in fileNamesToCopy)
                {
                    fileName = Path.GetFileName(sourceFileName);

                    // Replace occurances inside file name with supplied string
                    if (!String.IsNullOrEmpty(findFileNameTag) && findFileNameTag != replaceFileNameTag)
                    {
                        fileName = fileName.Replace(findFileNameTag, replaceFileNameTag);
                    }

                    File.Copy(sourceFileName, Path.Combine(trgFolder, fileName), true);
                }

                return true;
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Moves every file that matches fileMask into an existing folder, replacing targets of the
        /// same name. The first failure stops the loop and returns false after the earlier moves.
        /// </summary>
        public static bool MoveFiles(string srcFolder, string trgFolder, string fileMask)
        {

            try
            {
                if (String.IsNullOrEmpty(srcFolder) || String.IsNullOrEmpty(trgFolder) || String.IsNullOrEmpty(fileMask) || !Directory.Exists(srcFolder) || !Directory.Exists(trgFolder))
                {
                    return false;
                }

                string[] fileNamesToCopy = Directory.GetFiles(srcFolder, fileMask);
                string fileName;

                foreach (string sourceFileName in fileNamesToCopy)
                {
                    fileName = Path.GetFileName(sourceFileName);

                    File.Move(sourceFileName, Path.Combine(trgFolder, fileName), true);
                }

                return true;

            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// Renames a file within its own folder. File.Move is called without overwrite, so an
        /// existing target raises IOException, which is reported in a message box, and the method
        /// returns false.
        /// </summary>
        public static bool RenameFile (string srcFile, string trgFileName)
        {
            string excpMsg = "";
            // The target path is built from the source's folder, so trgFileName is expected to be
            // a bare name.
            string trgFile = Path.Combine(Path.GetDirectoryName(srcFile), trgFileName);

            try
            {
                if (!String.IsNullOrEmpty(srcFile) && !String.IsNullOrEmpty(trgFileName) && File.Exists(srcFile))
                {
                    File.Move(srcFile, trgFile);
                    return true;
                }

                return false;

            }
            catch (IOException ioExp)
            {
                excpMsg = " IOException " + ioExp.Message;
            }
            catch (UnauthorizedAccessException authExp)
            {
                excpMsg = " AuthorizationException " + authExp.Message;
            }
            catch
            {
                excpMsg = "";
            }

            excpMsg = String.Format(Lang.T("ErrorMsg_FailedToRenameFile"), srcFile, trgFileName) + excpMsg;
            MessageBox.Show(excpMsg, "RenameFile", MessageBoxButton.OK, MessageBoxImage.Error);

            return false;
        }

        /// <summary>
        /// Keeps the newer of the source and an existing target, then renames the survivor. The
        /// result is whether the target exists afterwards.
        /// </summary>
        public static bool RenameFileKeepNewer(string srcFile, string trgFileName)
        {
            string excpMsg = "";
            string trgFile = Path.Combine(Path.GetDirectoryName(srcFile), trgFileName);

            try
            {
                // If the target wins, the source is deleted, RenameFile then finds no source and
                // returns false, and the method still returns true because the target exists.
                FileTools.KeepNewerFileVersion(srcFile, trgFile);

                RenameFile(srcFile, trgFileName);

                return File.Exists(trgFile);
            }
            catch (IOException ioExp)
            {
                excpMsg = " IOException " + ioExp.Message;
            }
            catch (UnauthorizedAccessException authExp)
            {
                excpMsg = " AuthorizationException " + authExp.Message;
            }
            catch
            {
                excpMsg = "";
            }

            excpMsg = String.Format(Lang.T("ErrorMsg_FailedToRenameFile"), srcFile, trgFileName) + excpMsg;
            MessageBox.Show(excpMsg, "RenameFile", MessageBoxButton.OK, MessageBoxImage.Error);

            return false;
        }

        /// <summary>
        /// Scans the file's bytes for the ASCII bytes of searchKeyword. With unicodeText set, each
        /// matched byte must be followed by a zero byte, as in UTF-16 little-endian text. For
        /// example, "AB" matches 41 00 42 00.
        /// </summary>
        public static bool BinarySearchFile(string srcFile, string searchKeyword, bool unicodeText = false)
        {
            if (!File.Exists(srcFile) || String.IsNullOrEmpty(searchKeyword))
            {
                return false;
            }

            // The whole file is read into memory, and a read failure is not caught.
            byte[]  searchArray     = System.Text.Encoding.ASCII.GetBytes(searchKeyword);
            byte[]  dataArray       = File.ReadAllBytes(srcFile);

            bool    nextUniCharBytePairSkipCheck    = false;        // flag set if ACKII char expected (second byte of pair) - applies only to unicode text
            int searchArrayOffset   = 0;

            foreach (byte dataArrayByte in dataArray)
            {
                // In Unicode mode, the byte after each matched character is consumed here. A
                // non-zero byte restarts the match at offset 0, without retesting that byte as a
                // possible new start.
                if (unicodeText && nextUniCharBytePairSkipCheck == true)
                {
                    // expecting second byte of unicode char here, so skip check and consume
                    nextUniCharBytePairSkipCheck = false;

                    // restart match if pair contents appears NOT to be a unicode encoded version of ascii - no check made of encoding validity
                    if (dataArrayByte != 0)
                    {
                        searchArrayOffset = 0;
                    }
                }
                else if (dataArrayByte == searchArray[searchArrayOffset])
                {
                    searchArrayOffset++;
                    // The match ends as soon as the last keyword byte is found. In Unicode mode,
                    // the zero byte that would follow it is not checked.
                    if (searchArrayOffset == searchKeyword.Length)
                    {
                        return true;
                    }

                    nextUniCharBytePairSkipCheck = unicodeText;
                }
                else
                {
                    // A mismatch restarts the match with the current byte retested as a new start,
                    // so "aab" matches the keyword "ab".
                    searchArrayOffset = dataArrayByte == searchArray[0] ? 1 : 0;
                    // After a restart that matched the first keyword byte, Unicode mode again
                    // expects a zero byte next.
                    nextUniCharBytePairSkipCheck = unicodeText && searchArrayOffset == 1;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns false when either name is empty or either file is missing. Different lengths are
        /// rejected before both files are read fully into memory for a byte-by-byte compare.
        /// </summary>
        public static bool BinaryIdenticalFiles (string file1, string file2)
        {
            if (String.IsNullOrEmpty(file1) || String.IsNullOrEmpty(file2) || !File.Exists(file1) || !File.Exists(file2))
            {
                return false;
            }

            FileInfo fileInfo1 = new FileInfo(file1);
            FileInfo fileInfo2 = new FileInfo(file2);
            if (fileInfo1.Length != fileInfo2.Length)
            {
                return false;
            }

            return File.ReadAllBytes(file1).SequenceEqual(File.ReadAllBytes(file2));
        }

        /// <summary>
        /// Returns the FileVersion string of the given file, or of the running assembly when no
        /// name is passed. An exception is logged, and an empty string is returned.
        /// </summary>
        public static string GetNetAssemblyVersionInformation(string fileName = "")
        {
            try
            {
                if (String.IsNullOrEmpty(fileName))
                {
                    fileName = Assembly.GetExecutingAssembly().Location;
                }
                return System.Diagnostics.FileVersionInfo.GetVersionInfo(fileName).FileVersion;
            }
            catch
            {
                DebugOutput("ERROR. Failed to read assembly version information. " + fileName);
                return string.Empty;
            }
        }   

        /// <summary>
        /// Returns the FileVersion string and sets all four out parts on every path. A missing
        /// file, unreadable version data or an empty FileVersion gives "" and 0.0.0.0.
        /// </summary>
        public static string GetFileVersionInformation(string fileName, out int verMajor, out int verMinor, out int verBuild, out int verPrivate)
        {
            string fileVersion = string.Empty;
            try
            {
                System.Diagnostics.FileVersionInfo versionInfo = null;

                if (File.Exists(fileName) && !String.IsNullOrEmpty(fileName))
                {
                    // A failure inside GetVersionInfo is caught here and treated as having no
                    // version data, so the outer catch only logs other errors.
                    try
                    {
                        versionInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(fileName);
                    }
                    catch
                    {
                        versionInfo = null;
                    }
                }

                if (versionInfo != null && !String.IsNullOrEmpty(versionInfo.FileVersion))
                {
                    fileVersion = versionInfo.FileVersion;
                    verMajor    = versionInfo.FileMajorPart;
                    verMinor    = versionInfo.FileMinorPart;
                    verBuild    = versionInfo.FileBuildPart;
                    verPrivate  = versionInfo.FilePrivatePart;
                }
                else
                {
                    fileVersion = string.Empty;
                    verMajor    = 0;
                    verMinor    = 0;
                    verBuild    = 0;
                    verPrivate  = 0;
                }
            }
            catch (Exception ex)
            {
                fileVersion = string.Empty;
                verMajor    = 0;
                verMinor    = 0;
                verBuild    = 0;
                verPrivate  = 0;

                DebugOutput("ERROR. GetFileVersionInformation. " + fileName);
                DebugOutput(ex.ToString());
            }

            return fileVersion;
        }

        /// <summary>
        /// Deletes the older of two files and returns which one was kept. The deletes are not
        /// wrapped in a try, so their exceptions reach the caller.
        /// </summary>
        public static int KeepNewerFileVersion(string fileName1, string fileName2)
        {
            // 0: no file
            // 1: file1
            // 2: file2
            int versionComparison;
            int verMajor1, verMinor1, verBuild1, verPrivate1;
            int verMajor2, verMinor2, verBuild2, verPrivate2;

            if (!File.Exists(fileName1) && !File.Exists(fileName2))
            {
                return 0;
            }
            
            // When only one file exists, nothing is deleted, and the code of the existing file is
            // returned.
            if (!File.Exists(fileName2))
            {
                return 1;
            }

            if (!File.Exists(fileName1))
            {
                return 2;
            }

            FileTools.GetFileVersionInformation(fileName1, out verMajor1, out verMinor1, out verBuild1, out verPrivate1);
            FileTools.GetFileVersionInformation(fileName2, out verMajor2, out verMinor2, out verBuild2, out verPrivate2);

            versionComparison =  HelperFunctions.IsVersion1NewerThanVersion2(verMajor1, verMinor1, verBuild1, verPrivate1, verMajor2, verMinor2, verBuild2, verPrivate2);

            if (versionComparison == 0)
            {
                // For OpenRBRVRDLL we SHALL handle file timestamps also as OpenRBR frequently don't increment due to frequent changes
                if (fileName1.Contains("openrbrvr", StringComparison.InvariantCultureIgnoreCase) || fileName2.Contains("openrbrvr", StringComparison.InvariantCultureIgnoreCase))
                {
                    DateTime fileTimestamp1 = File.GetLastWriteTime(fileName1);
                    DateTime fileTimestamp2 = File.GetLastWriteTime(fileName2);
                    if (fileTimestamp1 < fileTimestamp2)
                    {
                        versionComparison = -1;
                    }
                }
            }

            // A non-negative comparison, including a tie that the timestamp check leaves
            // unchanged, keeps fileName1 and deletes fileName2.
            if (versionComparison >= 0)
            {
                File.Delete(fileName2);
                return 1;
            }
            else
            {
                File.Delete(fileName1);
                return 2;
            }
        }
    }
}
