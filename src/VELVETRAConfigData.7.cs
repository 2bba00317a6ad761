using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using AdonisUI.Controls;
using AlriRex.Translations;

namespace AlriRex
{
    public partial class VELVETRAConfigData
    {
        #region Reading

        /// <summary>
        /// Loads every setting at start: the counterpart of ApplyChanges and the other Apply
        /// methods. Each value is read from the file, section and key its writer uses, with the
        /// inverse conversion, and a missing key gives what the writer would write. Reads go
        /// through INIFile's property list as the writes do, so the launcher profile keeps its
        /// "Section.Key" entries. Fields are set directly, so loading leaves PendingChanges alone.
        /// The files are read in order: a later file (the launcher profile last) may fall back to
        /// what an earlier one set. At the end the dashboard file watch starts.
        /// </summary>
        public void ReadAllConfigurations()
        {
            CreateLists();

            // A read error stops the later reads, as a write error does in ApplyChanges; the lists
            // made above still let every page open.
            try
            {
                ReadLauncherState();
                ReadListsFromDisk();
                ReadMiveRelIni();
                ReadRichardBurnsRallyIni();
                ReadNGPCarMenuIni();
                ReadPluginFiles();
                ReadLauncherProfile();

                UpdateMyCarsList();
                PacenoteManager.UpdateMyPacenoteMapList();

                if (IsDebugMode) FileTools.DebugOutput("Completed reading all configuration options");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                FileTools.DebugOutput("ERROR Exception while reading configuration options");
                FileTools.DebugOutput(ex.ToString());
            }

            // WorkerThreadProc resets the event itself after each signal, so it is a manual-reset
            // event.
            if (WorkerThread == null)
            {
                FileMonitorThread.WorkerThreadSignalEvent = new EventWaitHandle(false, EventResetMode.ManualReset);
                WorkerThread = new Thread(FileMonitorThread.WorkerThreadProc) { IsBackground = true };
                WorkerThread.Start();
            }
        }

        /// <summary>
        /// Makes every list the pages bind. The race statistics lists stay empty: nothing in the
        /// code names where race statistics come from. The welcome tips window fills its own list.
        /// </summary>
        private void CreateLists()
        {
            OneTimeErrorMsgShownStateList = new List<string>();
            TorneVanLangList = new ObservableCollection<string>();
            RBRUDPTelemetryBindList = new ObservableCollection<UDPTelemetryBind>();
            NGPCarMenuRallyRadioList = new ObservableCollection<string>();
            NGPMyPacenotesMapList = new ObservableCollection<string>();
            NGPMyPacenotesFileList = new ObservableCollection<string>();
            RBRCoDriverArchiveFileList = new ObservableCollection<string>();
            RBRCoDriverOptionList = new ObservableCollection<string>();
            RBRResolutionList = new ObservableCollection<string>();
            // The forms ApplyChanges parses: "Off", "<label> x<n>" and "SRS <label> x<n>" (sample
            // rate shading); the label holds no 'x'.
            NGPDXVKAntiAliasingList = new ObservableCollection<string> { "Off", "MSAA x2", "MSAA x4", "MSAA x8", "SRS MSAA x2", "SRS MSAA x4", "SRS MSAA x8" };
            NGPSteeringFFBRegFixModelList = new ObservableCollection<string> { "[model]" };
            RBRDigidashStyleList = new ObservableCollection<string> { "Disabled", "Custom" };
            RBRGaugerPluginStyleList = new ObservableCollection<string> { "Disabled", "Custom" };
            RBRDamageHUDStyleList = new ObservableCollection<string> { "Disabled", "Custom" };
            RSFVRControlsList = new ObservableCollection<CommandableControlMappingItem>();
            WelcomeTipsList = new ObservableCollection<WelcomeTipsItem>();
            RBRRaceStatQueryList = new ObservableCollection<string>();
            RBRRaceStatCarList = new ObservableCollection<string>();
            RBRRaceStatCarCategoryList = new ObservableCollection<string>();
            RBRRaceStatStageList = new ObservableCollection<string>();
            RBRRaceStatOnlineRallyList = new ObservableCollection<string>();
            PluginsList = new ObservableCollection<CheckBoxListItem>();
        }

        /// <summary>
        /// The launcher's own state: its options in tornevan\Configs\default.ini, the plugins and
        /// the install type the game folder holds, the NGP version and the language.
        /// </summary>
        private void ReadLauncherState()
        {
            // No code names another profile, so the launcher uses the default one.
            LauncherProfileName = "default";

            INIFile defaultLauncherProfileIniFile = new INIFile(RBRRootPath + "\\tornevan\\Configs\\default.ini");
            IsDebugMode = defaultLauncherProfileIniFile.ReadValueBool("TorneVan", "DebugMode", false, false);
            if (IsDebugMode) FileTools.DebugOutput("Reading all configuration options", true);
            IsAdvancedMode = defaultLauncherProfileIniFile.ReadValueBool("TorneVan", "ShowAdvancedOptions", false);
            // Read outside the property list; the welcome tips window saves it at once and updates
            // the property list as it writes.
            HideWelcomeTips = defaultLauncherProfileIniFile.ReadValueBool("TorneVan", "HideWelcomeTips", false, false);

            // One item per plugin found as Plugins\<name>.dll, .dll.disabled or .dll.off, checked
            // when the .dll is there, which is the name ApplyEnableDisablePlugin gives an enabled
            // plugin.
            SortedSet<string> pluginNames = new SortedSet<string>(StringComparer.OrdinalIgnoreCase);
            if (Directory.Exists(RBRRootPath + "\\Plugins"))
            {
                foreach (string fileName in Directory.GetFiles(RBRRootPath + "\\Plugins").Select(Path.GetFileName))
                {
                    string pluginExtension = new[] { ".dll", ".dll.disabled", ".dll.off" }.FirstOrDefault(ext => fileName.EndsWith(ext, StringComparison.OrdinalIgnoreCase));
                    if (pluginExtension != null)
                        pluginNames.Add(fileName[..^pluginExtension.Length]);
                }
            }
            foreach (string pluginName in pluginNames)
            {
                PluginsList.Add(new CheckBoxListItem(pluginName, File.Exists(RBRRootPath + "\\Plugins\\" + pluginName + ".dll")));
            }

            // The online plugin the game folder holds tells the install type.
            if (File.Exists(RBRRootPath + "\\rsfdata\\Miverel.hu.dll") || PluginExists("RSFstub"))
                InstallType = RBRInstallType.VELVETRA;
            else if (PluginExists("RBRTM"))
                InstallType = RBRInstallType.RBRTM;
            else
                InstallType = RBRInstallType.Other;

            // ApplyChanges compares one number with 770 and 772: the build part of the NGP plugin's
            // file version, 0 when the plugin is not there.
            FileTools.GetFileVersionInformation(RBRRootPath + "\\Plugins\\NGP.dll", out _, out _, out int ngpBuild, out _);
            NGPVersion = ngpBuild;

            // English first, then each language that has a folder under tornevan\Translations, as
            // "<native name> (<code>)". The region part of a native name is cut off, since the code
            // must be the first text in brackets.
            TorneVanLangList.Add("English (en)");
            foreach (string langCode in FolderEntries(RBRRootPath + "\\tornevan\\Translations", true, "*").Where(x => string.Compare(x, "default", true) != 0))
            {
                try
                {
                    string nativeName = new CultureInfo(langCode).NativeName;
                    if (nativeName.IndexOf('(') > 0)
                        nativeName = nativeName[..nativeName.IndexOf('(')].TrimEnd();
                    if (!TorneVanLangList.Any(x => string.Compare(Lang.GetLangISOCode(x), langCode, true) == 0))
                        TorneVanLangList.Add(nativeName + " (" + langCode + ")");
                }
                catch (CultureNotFoundException)
                {
                    FileTools.DebugOutput("WARNING. Translation folder " + langCode + " names no language");
                }
            }

            // The saved code (as ApplyChanges writes it) picks the entry and the language at start.
            string torneVanLangCode = defaultLauncherProfileIniFile.ReadValue("TorneVan", "TorneVanLang", "en");
            TorneVanLang = TorneVanLangList.FirstOrDefault(x => string.Compare(Lang.GetLangISOCode(x), torneVanLangCode, true) == 0) ?? TorneVanLangList[0];
            TranslationSource.Instance.CurrentCulture = new CultureInfo(Lang.GetLangISOCode(TorneVanLang));
        }

        /// <summary>
        /// The choice lists whose entries are files and folders on disk.
        /// </summary>
        private void ReadListsFromDisk()
        {
            // Resolutions: the ones ApplyChanges saved, then "Custom".
            INIFile torneVanCustomOptionsFile = new INIFile(RBRRootPath + "\\tornevan\\Configs\\customOptions.ini");
            for (int x = 0; x < 20; x++)
            {
                string resolution = torneVanCustomOptionsFile.ReadValue("ResolutionList", $"Reso{x}", "", false);
                if (!string.IsNullOrEmpty(resolution) && !RBRResolutionList.Contains(resolution))
                    RBRResolutionList.Add(resolution);
            }
            RBRResolutionList.Add("Custom");

            // Digidash styles are the folders ApplyDigidashSetup reads a misc folder from, so the
            // GaugerStyles folder beside them is not one.
            foreach (string styleName in FolderEntries(RBRRootPath + "\\tornevan\\Dashboards", true, "*").Where(x => Directory.Exists(RBRRootPath + "\\tornevan\\Dashboards\\" + x + "\\misc")))
                RBRDigidashStyleList.Add(styleName);
            foreach (string styleName in FolderEntries(RBRRootPath + "\\tornevan\\Dashboards\\GaugerStyles", false, "*.cfg"))
                RBRGaugerPluginStyleList.Add(styleName);
            foreach (string styleName in FolderEntries(RBRRootPath + "\\Plugins\\RBRHUD", true, "*"))
                RBRDamageHUDStyleList.Add(styleName);

            // The wheel models' registry files; the backups RegistryModifier makes start with "_".
            foreach (string modelName in FolderEntries(RBRRootPath + "\\tornevan\\VELVETRAControlConfig\\registry", false, "*.reg").Where(x => !x.StartsWith('_')))
                NGPSteeringFFBRegFixModelList.Add(modelName);

            // Co-driver archives by the name MiveRelViewModel turns back into CoDriverMod-<name>.zip.
            // No file keeps the choice, so the first archive is chosen, with its first option.
            foreach (string archiveName in FolderEntries(RBRRootPath + "\\velvetra_installer_files", false, "CoDriverMod-*.zip"))
                RBRCoDriverArchiveFileList.Add(archiveName["CoDriverMod-".Length..]);
            if (RBRCoDriverArchiveFileList.Count > 0)
            {
                RBRCoDriverArchiveFile = RBRCoDriverArchiveFileList[0];
                FileTools.GetArchiveFileContent(RBRRootPath + @"\velvetra_installer_files\CoDriverMod-" + RBRCoDriverArchiveFile + ".zip", RBRCoDriverOptionList, true, 1, 2);
                RBRCoDriverOption = RBRCoDriverOptionList.Count > 0 ? RBRCoDriverOptionList[0] : "";
            }
        }

        /// <summary>
        /// MiveRel.ini: the online account, drive and stage options, and the VR control mappings.
        /// </summary>
        private void ReadMiveRelIni()
        {
            INIFile velvetraIniFile = new INIFile(RBRRootPath + "\\MiveRel.ini");

            if (InstallType == RBRInstallType.VELVETRA)
            {
                VELVETRAUserName = velvetraIniFile.ReadValue("login", "name", "", false);
                VELVETRAWebAutologon = velvetraIniFile.ReadValueBool("login", "auto", false);
                // A stored password shows as the placeholder, which ApplyChanges never writes.
                VELVETRAUserPwd = string.IsNullOrEmpty(velvetraIniFile.ReadValue("login", "pass", "", false)) ? "" : "**********";
                // The name is written only while the override is on.
                RBRRaceName = velvetraIniFile.ReadValue("drive", "custom_racename", "", false);
                RBROverrideRaceName = !string.IsNullOrEmpty(RBRRaceName);
                VELVETRAAutoGear = velvetraIniFile.ReadValueBool("drive", "auto", false);
            }

            RBRTelemetryMotecConversion = velvetraIniFile.ReadValueBool("drive", "telemetry_motec_conversion", false);
            RBRTelemetryKeepOnlyMotecFiles = velvetraIniFile.ReadValueBool("drive", "telemetry_keeponly_motec", false);
            VELVETRAStartClockTypeIdx = velvetraIniFile.ReadValueInt("stage", "startclock_type", 0);
            VELVETRAPauseCountdown = velvetraIniFile.ReadValueBool("drive", "pausecountdown", false);

            // Bit flags: handbrake 1, pause 2, ignition 4.
            int releaseButtons = velvetraIniFile.ReadValueInt("drive", "pausecountdownreleasebuttons", 0);
            VELVETRAPauseCountdownReleaseKeyHandbrake = (releaseButtons & 1) != 0;
            VELVETRAPauseCountdownReleaseKeyPause = (releaseButtons & 2) != 0;
            VELVETRAPauseCountdownReleaseKeyIgnition = (releaseButtons & 4) != 0;

            ReadControlMappings();
        }

        /// <summary>
        /// RichardBurnsRally.ini: the game's and NGP's settings. The game resolution read here is
        /// the fallback of the launcher profile's 2D resolution.
        /// </summary>
        private void ReadRichardBurnsRallyIni()
        {
            INIFile rbrIniFile = new INIFile(RBRRootPath + "\\RichardBurnsRally.ini");

            if (InstallType == RBRInstallType.RBRTM)
            {
                VELVETRAUserName = rbrIniFile.ReadValue("RBRTMSettings", "AutoLoginName", "", false);
                VELVETRAUserPwd = string.IsNullOrEmpty(rbrIniFile.ReadValue("RBRTMSettings", "AutoLoginPassword", "", false)) ? "" : "**********";
            }

            // The fix writes its durability, and 1 when it is off.
            NGPHeadgasketDurability = rbrIniFile.ReadValueInt("NGP", "headGasketDurability", 1);
            VELVETRAGasketFix = NGPHeadgasketDurability > 1;

            RBRTelemetryUDP = rbrIniFile.ReadValueBool("NGP", "udpTelemetry", false);
            // "address:port,address:port" since NGP 772; the single address and port before it.
            // The empty row at the end is the one UDPTelemetryBind keeps for a new endpoint.
            string udpEndpoints = rbrIniFile.ReadValue("NGP", "udpTelemetryEndpoints", "");
            if (!string.IsNullOrEmpty(udpEndpoints))
            {
                foreach (string endpoint in udpEndpoints.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
                {
                    int portSeparator = endpoint.LastIndexOf(':');
                    RBRUDPTelemetryBindList.Add(portSeparator > 0 ? new UDPTelemetryBind(endpoint[..portSeparator], endpoint[(portSeparator + 1)..]) : new UDPTelemetryBind(endpoint, ""));
                }
            }
            else
            {
                string udpAddress = rbrIniFile.ReadValue("NGP", "udpTelemetryAddress", "");
                if (!string.IsNullOrEmpty(udpAddress))
                    RBRUDPTelemetryBindList.Add(new UDPTelemetryBind(udpAddress, rbrIniFile.ReadValue("NGP", "udpTelemetryPort", "")));
            }
            RBRUDPTelemetryBindList.Add(new UDPTelemetryBind());
            RBRTelemetryTics = rbrIniFile.ReadValueInt("NGP", "telemetryTics", 0);
            RBRTelemetryRecord = rbrIniFile.ReadValueBool("NGP", "telemetryRecording", false);

            // The game renders at this resolution; see ReadLauncherProfile.
            RBRXRes = RBRXResOriginal = rbrIniFile.ReadValueInt("Settings", "XRes", 0);
            RBRYRes = RBRYResOriginal = rbrIniFile.ReadValueInt("Settings", "YRes", 0);

            // ApplyFullscreenMode: exclusive fullscreen is mode 1, a window that is not fullscreen
            // is mode 2, a fullscreen window mode 0. The profile's mode comes first (VRModeChanged).
            if (rbrIniFile.ReadValueBool("Settings", "Fullscreen", false))
                RBRFullscreenModeIdx = 1;
            else
                RBRFullscreenModeIdx = rbrIniFile.ReadValueBool("NGP", "fullscreenWindow", true) ? 0 : 2;

            FIXVSyncActive = rbrIniFile.ReadValueBool("NGP", "vSyncActive", false);
            RBRUseTrackIR = rbrIniFile.ReadValueBool("Settings", "UseTrackIR", false);
            RBRShowFPS = rbrIniFile.ReadValueBool("Settings", "ShowFPS", false);

            // Cubic maps: off 0, on 1, high quality 2.
            RBRCubicEnvironmentMapsIdx = !rbrIniFile.ReadValueBool("Settings", "UseCubicEnvironmentMaps", false) ? 0 : rbrIniFile.ReadValueBool("NGP", "highQualityCubicEnvironmentMaps", false) ? 2 : 1;
            RBRCubicEnvironmentMapsReplayIdx = rbrIniFile.ReadValueBool("Settings", "UseCubicEnvironmentMaps_replay", false) ? 1 : 0;
            RBRCubicEnvironmentMapsVRIdx = rbrIniFile.ReadValueBool("Settings", "UseCubicEnvironmentMaps_vr", false) ? 1 : 0;

            RBRRenderQualityIdx = QualityIndex(rbrIniFile.ReadValue("Settings", "RenderQuality", ""), "low", "medium", "high");
            RBRRenderQualityReplayIdx = QualityIndex(rbrIniFile.ReadValue("Settings", "RenderQuality_replay", ""), "low", "medium", "high");
            RBRRenderQualityVRIdx = QualityIndex(rbrIniFile.ReadValue("Settings", "RenderQuality_vr", ""), "low", "medium", "high");
            RBRBTBRenderQualityIdx = QualityIndex(rbrIniFile.ReadValue("Settings", "BTBRenderQuality", ""), "low", "high");
            RBRBTBRenderQualityReplayIdx = QualityIndex(rbrIniFile.ReadValue("Settings", "BTBRenderQuality_replay", ""), "low", "high");
            RBRBTBRenderQualityVRIdx = QualityIndex(rbrIniFile.ReadValue("Settings", "BTBRenderQuality_vr", ""), "low", "high");
            RBRRenderCarShadows = rbrIniFile.ReadValueBool("Settings", "RenderCarShadow", false);
            RBRRenderCarShadowsReplay = rbrIniFile.ReadValueBool("Settings", "RenderCarShadow_replay", false);
            RBRRenderCarShadowsVR = rbrIniFile.ReadValueBool("Settings", "RenderCarShadow_vr", false);
            RBRParticleQualityIdx = QualityIndex(rbrIniFile.ReadValue("Settings", "ParticleQuality", ""), "off", "low", "high");
            RBRParticleQualityReplayIdx = QualityIndex(rbrIniFile.ReadValue("Settings", "ParticleQuality_replay", ""), "off", "low", "high");
            RBRParticleQualityVRIdx = QualityIndex(rbrIniFile.ReadValue("Settings", "ParticleQuality_vr", ""), "off", "low", "high");
            // No file keeps the preset: the settings read above are shown as custom (3).
            RBRPresetQualityIdx = 3;

            RBRUseFFB = rbrIniFile.ReadValueBool("Settings", "ForceFeedback", false);
            // The adaptive FFB keys exist only for a known NGP version below 770.
            if (NGPVersion > 0 && NGPVersion < 770)
            {
                FIXAdaptiveFFB = rbrIniFile.ReadValueBool("NGP", "adaptiveFFB", false);
                FIXAdaptiveFFBBufferCycles = rbrIniFile.ReadValueInt("NGP", "ffbBufferCycles", 0);
                FIXAdaptiveFFBMinFPS = rbrIniFile.ReadValueInt("NGP", "ffbMinFPS", 0);
            }
            FIXFFBDeadzone = ReadValuePercent(rbrIniFile, "NGP", "ffbDeadZone", 0);
            FIXFFBDeadzoneThreshold = ReadValuePercent(rbrIniFile, "NGP", "ffbDeadZoneThreshold", 0);
            NGPInputRate = rbrIniFile.ReadValueInt("NGP", "inputRate", 0);
            NGPFFBRate = rbrIniFile.ReadValueInt("NGP", "ffbRate", 0);
            RBRSensitivityGravelFFB = rbrIniFile.ReadValueInt("NGP", "ForceFeedbackSensitivityGravel", 0);
            RBRSensitivityTarmacFFB = rbrIniFile.ReadValueInt("NGP", "ForceFeedbackSensitivityTarmac", 0);
            RBRSensitivitySnowFFB = rbrIniFile.ReadValueInt("NGP", "ForceFeedbackSensitivitySnow", 0);
        }

        /// <summary>
        /// Plugins\NGPCarMenu.ini: menus, radio, window, cockpit, units and controls. The window
        /// upscale read here is turned back into the render upscale in ReadLauncherProfile.
        /// </summary>
        private void ReadNGPCarMenuIni()
        {
            INIFile ngpCarMenuIniFile = new INIFile(RBRRootPath + "\\plugins\\NGPCarMenu.ini");

            // The install type's own menu name is written while its default menu is on, any other
            // value (kept unchanged in the custom fields) while it is off.
            string menuName = InstallType == RBRInstallType.VELVETRA ? "Miverel.hu" : InstallType == RBRInstallType.RBRTM ? "RBR Tournament" : null;
            if (menuName != null)
            {
                NGPCarMenuAutoLogonCustom = ngpCarMenuIniFile.ReadValue("Default", "AutoLogon", "");
                VELVETRADefaultMenu = string.Compare(NGPCarMenuAutoLogonCustom, menuName, true) == 0;
                NGPCarMenuRallySchoolMenuReplacementCustom = ngpCarMenuIniFile.ReadValue("Default", "RallySchoolMenuReplacement", "");
                VELVETRARallySchoolMenuReplacement = string.Compare(NGPCarMenuRallySchoolMenuReplacementCustom, menuName, true) == 0;
            }

            NGPKeepRBRAliveInBackground = ngpCarMenuIniFile.ReadValueBool("Default", "KeepRBRAliveInBackground", false);
            // 16 seconds is what is written while the override is off.
            NGPOverrideReplayTimeResultMessageSecs = ngpCarMenuIniFile.ReadValueInt("Default", "ShowReplayTimeResultMessage", 16);
            NGPOverrideReplayTimeResultMessage = NGPOverrideReplayTimeResultMessageSecs != 16;

            // "<station>" or "<station> [API<n>]".
            NGPCarMenuRallyRadio = ngpCarMenuIniFile.ReadValue("Default", "RallyRadio", "");
            Match rallyRadioApi = Regex.Match(NGPCarMenuRallyRadio, @"^(.*) \[API(\d+)\]$");
            NGPCarMenuRallyRadioAPIIdx = rallyRadioApi.Success ? int.Parse(rallyRadioApi.Groups[2].Value) : 0;
            if (rallyRadioApi.Success) NGPCarMenuRallyRadio = rallyRadioApi.Groups[1].Value;
            // A missing or empty station is null, so that the page's station box takes a typed one.
            if (!string.IsNullOrEmpty(NGPCarMenuRallyRadio)) NGPCarMenuRallyRadioList.Add(NGPCarMenuRallyRadio);
            else NGPCarMenuRallyRadio = null;
            NGPHidePressESCForAssistanceMessage = ngpCarMenuIniFile.ReadValueBool("Default", "HidePressESCForAssistanceMessage", false);
            NGPHideWrongWayMessage = ngpCarMenuIniFile.ReadValueBool("Default", "HideWrongWayMessage", false);

            // "disabled" while MyPacenotes is off; the path otherwise.
            NGPMyPacenotesPath = ngpCarMenuIniFile.ReadValue("Default", "MyPacenotesPath", "disabled");
            NGPMyPacenotes = string.Compare(NGPMyPacenotesPath, "disabled", true) != 0 && NGPMyPacenotesPath != "0";

            NGPRBRWindowUpscale = ngpCarMenuIniFile.ReadValue("Default", "RBRWindowUpscale", "");

            // "" is position 0, "1" to "4" the positions, anything else the custom position 5.
            NGPRBRWindowPositionCustom = ngpCarMenuIniFile.ReadValue("Default", "RBRWindowPosition", "");
            if (!int.TryParse(NGPRBRWindowPositionCustom, out NGPRBRWindowPositionIdx) || NGPRBRWindowPositionIdx < 1 || NGPRBRWindowPositionIdx > 4)
                NGPRBRWindowPositionIdx = string.IsNullOrEmpty(NGPRBRWindowPositionCustom) ? 0 : 5;

            NGPTrackIRViewRangeUpscale = ngpCarMenuIniFile.ReadValueInt("Default", "TrackIRViewRangeUpscale", 0);
            NGPRBRF11ScreenshotModeIdx = ngpCarMenuIniFile.ReadValueInt("Default", "F11ScreenshotMode", 0);

            NGPCockpitShowRacingSteeringWheel = ngpCarMenuIniFile.ReadValueInt("Default", "CockpitSteeringWheel", 0);
            NGPCockpitShowRacingWindscreen = ngpCarMenuIniFile.ReadValueInt("Default", "CockpitWindscreen", 0);
            NGPCockpitShowRacingWipers = ngpCarMenuIniFile.ReadValueInt("Default", "CockpitWipers", 0);
            NGPCockpitShowReplaySteeringWheel = ngpCarMenuIniFile.ReadValueInt("Default", "CockpitSteeringWheel_Replay", 0);
            NGPCockpitShowReplayWindscreen = ngpCarMenuIniFile.ReadValueInt("Default", "CockpitWindscreen_Replay", 0);
            NGPCockpitShowReplayWipers = ngpCarMenuIniFile.ReadValueInt("Default", "CockpitWipers_Replay", 0);
            NGPCockpitShowVRSteeringWheel = ngpCarMenuIniFile.ReadValueInt("Default", "CockpitSteeringWheel_VR", 0);
            NGPCockpitShowVRWindscreen = ngpCarMenuIniFile.ReadValueInt("Default", "CockpitWindscreen_VR", 0);
            NGPCockpitShowVRWipers = ngpCarMenuIniFile.ReadValueInt("Default", "CockpitWipers_VR", 0);
            NGPCockpitDisableCameraShaking = ngpCarMenuIniFile.ReadValueBool("Default", "CockpitCameraShaking", false);
            VRDisableCamShake = ngpCarMenuIniFile.ReadValueBool("Default", "CockpitCameraShaking_VR", false);
            NGPCockpitOverrideFOV = ngpCarMenuIniFile.ReadValueBool("Default", "CockpitOverrideFOV", false);
            NGPCockpitOverrideFOVValue = ngpCarMenuIniFile.ReadValueFloat("Default", "CockpitOverrideFOVValue", 0);
            NGPCockpitOverrideVRFOV = ngpCarMenuIniFile.ReadValueBool("Default", "CockpitOverrideFOV_VR", false);
            NGPCockpitOverrideVRFOVValue = ngpCarMenuIniFile.ReadValueFloat("Default", "CockpitOverrideFOVValue_VR", 0);
            RBRDigidashHideUnlitWarningIcons = ngpCarMenuIniFile.ReadValueBool("Default", "HideUnlitDigidashWarningIcons", false);

            // The camera is stored, its index in ApplyChanges' table is shown; an unknown camera
            // is index 0 (camera 10), as the writer's fallback.
            NGPDefaultCountdownCam = Math.Max(0, Array.IndexOf(new[] { 10, 5, 3, 4, 1 }, ngpCarMenuIniFile.ReadValueInt("Default", "DefaultCountdownCam", 10)));

            NGPDistanceUnitIdx = ngpCarMenuIniFile.ReadValueInt("Default", "DistanceUnit", 0);
            NGPTemperatureUnitIdx = ngpCarMenuIniFile.ReadValueInt("Default", "TemperatureUnit", 0);

            NGPSplitXInputTriggers = ngpCarMenuIniFile.ReadValueInt("Default", "SplitCombinedThrottleBrakeAxis", 0) != 0;
            NGPPauseKeyFreezeFrameMode = ngpCarMenuIniFile.ReadValueInt("Default", "PauseKeyFreezeFrame", 0);
            // Both are written as 0 while their switch is off.
            NGPShowMouseCursorMinMoveDistance = ngpCarMenuIniFile.ReadValueInt("Default", "ShowMouseCursorMinMoveDistance", 0);
            NGPAutohideMouseCursor = NGPShowMouseCursorMinMoveDistance != 0;
            NGPDeadzoneByTimeMSecGearShift = ngpCarMenuIniFile.ReadValueInt("Default", "DeadzoneByTimeMSecGearShift", 0);
            NGPOverrideDeadzoneByTimeMSecGearShift = NGPDeadzoneByTimeMSecGearShift != 0;
            NGPAdjustSteeringRotation = ngpCarMenuIniFile.ReadValueBool("Default", "AdjustSteeringRotation", false);
            NGPAdjustSteeringRotationProtocol = ngpCarMenuIniFile.ReadValueInt("Default", "WheelProtocol", 0);
        }

        /// <summary>
        /// The other game and plugin files ApplyChanges writes. The HUD and VR values read here
        /// are the fallbacks of the launcher profile's keys.
        /// </summary>
        private void ReadPluginFiles()
        {
            // Telemetry.ini: each group's first key, under the property name its writer gives it;
            // a commented-out key reads as off.
            INIFile telemetryIniFile = new INIFile(RBRRootPath + "\\Plugins\\NGP\\Telemetry.ini");
            RBRTelemetryRecordCarMapPosition = telemetryIniFile.ReadValueBool("NGP", "position", false, true, "Telemetry.RecordCarMapPosition");
            RBRTelemetryRecordCar3DMotion = telemetryIniFile.ReadValueBool("NGP", "vecRelativeLinearVelocity", false, true, "Telemetry.RecordCar3DMotion");
            RBRTelemetryRecordEngineTemps = telemetryIniFile.ReadValueBool("NGP", "engineTemperature", false, true, "Telemetry.RecordEngineTemps");
            RBRTelemetryRecordSpringsDampersRollbars = telemetryIniFile.ReadValueBool("NGP", "LF.springForce", false, true, "Telemetry.RecordSpringsDampersRollbars");
            RBRTelemetryRecordTyreTemps = telemetryIniFile.ReadValueBool("NGP", "LF.tyreTemperature", false, true, "Telemetry.RecordTyreTemps");
            RBRTelemetryRecordTyreWear = telemetryIniFile.ReadValueBool("NGP", "LF.brakeWear", false, true, "Telemetry.RecordTyreWear");

            // AudioFMOD.ini: the same volume is written to Car00 to Car07.
            INIFile rbrAudioFMODIniFile = new INIFile(RBRRootPath + "\\AudioFMOD\\AudioFMOD.ini");
            RBRAudioFMOD = rbrAudioFMODIniFile.ReadValueBool("Settings", "enableFMOD", false);
            RBRAudioFMODVolume = (int)Math.Round(ReadValuePercent(rbrAudioFMODIniFile, "Car00", "masterVolume", 1));

            // The custom menu background keeps what the file holds unless it is the transparent
            // one, so that unticking the box writes no transparent value (or clears it).
            RBRTransparentMenuBackgroundCustom = new INIFile(RBRRootPath + "\\Misc\\Colors.ini").ReadValue("Color", "MenuBackground", "");
            RBRTransparentMenuBackground = RBRTransparentMenuBackgroundCustom == "0.0 0.0 0.0 0.5";
            if (RBRTransparentMenuBackground) RBRTransparentMenuBackgroundCustom = "";

            // LM_Driver.ini holds half the steering wheel rotation.
            RBRSteeringWheelRotation = new INIFile(RBRRootPath + "\\misc\\LM_Driver.ini").ReadValueInt("Settings", "Max Steeringwheel degrees", 0) * 2;

            INIFile rbrInputIniFile = new INIFile(RBRRootPath + "\\Input.ini");
            RBRControlThrottleInverted = rbrInputIniFile.ReadValueBool("Settings", "InvertThrottleAxis", false);
            RBRControlBrakeInverted = rbrInputIniFile.ReadValueBool("Settings", "InvertBrakeAxis", false);
            RBRControlClutchInverted = rbrInputIniFile.ReadValueBool("Settings", "InvertClutchAxis", false);
            RBRControlHandbrakeInverted = rbrInputIniFile.ReadValueBool("Settings", "InvertHandbrakeAxis", false);

            // VR plugins' own files: factors are shown as percentages.
            INIFile rbrVrConfigFile = new INIFile(RBRRootPath + "\\RBRvr.cfg");
            INIFile openRbrVrConfigFile = new INIFile(RBRRootPath + "\\Plugins\\openrbrvr.toml", INIFile.IniFileType.Toml);
            VRRenderScale = ReadValuePercent(rbrVrConfigFile, "Settings", "renderScale", 1);
            VRSuperSampling = ReadValuePercent(openRbrVrConfigFile, "gfx.default", "superSampling", 1);
            VRFoveatedRendering = openRbrVrConfigFile.ReadValueBool("OpenXR", "quadViewRendering", false);
            // desktopWindowMode is 'off' or the mode written while the desktop window is on; with
            // 'off' in the file, the mode it gets when turned on is 'companion'.
            string desktopWindowMode = openRbrVrConfigFile.ReadValue("", "desktopWindowMode", "off");
            VRDrawDesktopWindowEnabledStr = string.Compare(desktopWindowMode, "off", true) != 0 ? desktopWindowMode : "companion";
            VRDrawDesktopWindow = openRbrVrConfigFile.FileExists ? string.Compare(desktopWindowMode, "off", true) != 0 : !rbrVrConfigFile.ReadValueBool("Settings", "noDesktop", false);

            // The dashboard styles the dashboard files name, by the writers ApplyDigidashSetup
            // (lower-case names in DashPositions.ini) and ApplyGaugerPluginSetup; "Custom" leaves
            // the dashboard files as they are.
            INIFile iniDashPositions = new INIFile(RBRRootPath + "\\plugins\\Pacenote\\DashPositions.ini");
            RBRFullDigidash2DRaceStyle = RBRFullDigidashVRRaceStyle = StyleListEntry(RBRDigidashStyleList, iniDashPositions.ReadValue("VELVETRA", "fullDashStyle", "", false), "Custom");
            RBRFullDigidashReplayStyle = StyleListEntry(RBRDigidashStyleList, iniDashPositions.ReadValue("VELVETRA", "fullDashStyle_replay", "", false), "Custom");
            RBRMiniDigidashRaceStyle = StyleListEntry(RBRDigidashStyleList, iniDashPositions.ReadValue("VELVETRA", "miniDashStyle", "", false), "Disabled");
            RBRMiniDigidashReplayStyle = StyleListEntry(RBRDigidashStyleList, iniDashPositions.ReadValue("VELVETRA", "miniDashStyle_replay", "", false), "Disabled");
            INIFile gaugerPluginCfgIniFile = new INIFile(RBRRootPath + "\\Plugins\\GaugerPlugin.cfg");
            INIFile gaugerPluginCfgReplayIniFile = new INIFile(RBRRootPath + "\\Plugins\\GaugerPlugin_replay.cfg");
            RBRGaugerPluginRaceStyle = gaugerPluginCfgIniFile.ReadValueBool("Misc", "VisibleInRaces", false, false) ? StyleListEntry(RBRGaugerPluginStyleList, gaugerPluginCfgIniFile.ReadValue("Misc", "StyleName", "", false), "Custom") : "Disabled";
            RBRGaugerPluginReplayStyle = gaugerPluginCfgReplayIniFile.ReadValueBool("Misc", "VisibleInReplays", false, false) ? StyleListEntry(RBRGaugerPluginStyleList, gaugerPluginCfgReplayIniFile.ReadValue("Misc", "StyleName", "", false), "Custom") : "Disabled";
            // The HUD styles that leave the RBRHUD files as they are.
            RBRDamageHUDRaceStyle = RBRDamageHUDReplayStyle = "Custom";
            RBRShowGaugesHUDRace = RBRShowGaugesHUDReplay = RBRShowTireHUDRace = RBRShowTireHUDReplay = 2;
        }

        /// <summary>
        /// The launcher profile tornevan\Configs\&lt;profile&gt;.ini. Where it has no key, the value
        /// read from the game's files before stays.
        /// </summary>
        private void ReadLauncherProfile()
        {
            INIFile launcherProfileIniFile = new INIFile(RBRRootPath + "\\tornevan\\Configs\\" + LauncherProfileName + ".ini");

            MinimizeOnRBRBootup = launcherProfileIniFile.ReadValueBool("TorneVan", "MinimizeOnRBRBootup", false);

            // ApplyChangesNoPendingChanges: "[model]" is written as "".
            NGPSteeringFFBRegFix = launcherProfileIniFile.ReadValueBool("TorneVan", "SteeringFFBRegFix", false);
            NGPSteeringFFBRegFixModel = StyleListEntry(NGPSteeringFFBRegFixModelList, launcherProfileIniFile.ReadValue("TorneVan", "SteeringFFBRegFixModel", ""), "[model]");

            // Without a saved mode, the wrapper the game folder holds.
            NGPUseDXVKMode = launcherProfileIniFile.ReadValueInt("TorneVan", "UseDXVKMode", -1);
            if (NGPUseDXVKMode < 0) NGPUseDXVKMode = ReadGraphicsWrapperMode();
            NGPDXVKDriverVersion = launcherProfileIniFile.ReadValueInt("TorneVan", "DXVKDriverVersion", 0);
            NGPDXVKAntiAliasing = StyleListEntry(NGPDXVKAntiAliasingList, launcherProfileIniFile.ReadValue("TorneVan", "AntiAliasing", ""), "Off");
            NGPDXVKAntiAliasingVR = StyleListEntry(NGPDXVKAntiAliasingList, launcherProfileIniFile.ReadValue("TorneVan", "AntiAliasingVR", ""), "Off");

            // VR is on while a VR plugin is enabled, as ApplyChanges enables them. Without a saved
            // type, the type of the plugin that is there.
            VRUseVirtualReality = IsVRPluginEnabled();
            VRPluginType = launcherProfileIniFile.ReadValueInt("TorneVan", "VRPluginType", GetEnableDisablePluginStatus("OpenRBRVR") ? C_VRPLUGIN_TYPE_OPENRBRVR : C_VRPLUGIN_TYPE_RBRVR);
            // 1 = roll, 2 = pitch, 3 = both, as openrbrvr.toml also keeps it.
            int lockToHorizon = launcherProfileIniFile.ReadValueInt("TorneVan", "VRLockToHorizon", new INIFile(RBRRootPath + "\\Plugins\\openrbrvr.toml", INIFile.IniFileType.Toml).ReadValueInt("", "lockToHorizon", 0));
            VRLockToHorizonRoll = (lockToHorizon & 1) != 0;
            VRLockToHorizonPitch = (lockToHorizon & 2) != 0;
            VRDrawDesktopWindow = launcherProfileIniFile.ReadValueBool("TorneVan", "VRDrawDesktopWindow", VRDrawDesktopWindow);
            VRAutoDisableGaugerPlugin = launcherProfileIniFile.ReadValueBool("RBRvr", "AutoDisableGaugerPlugin", false);
            VROverrideResolution = launcherProfileIniFile.ReadValueBool("RBRvr", "OverrideResolution", false);
            VRXRes = launcherProfileIniFile.ReadValueInt("RBRvr", "VRXRes", 0);
            VRYRes = launcherProfileIniFile.ReadValueInt("RBRvr", "VRYRes", 0);

            TriplesEnabled = launcherProfileIniFile.ReadValueBool("openRBRTriples", "Enabled", GetEnableDisablePluginStatus("openRBRTriples"));
            TriplesNVIDIASurround = launcherProfileIniFile.ReadValueBool("openRBRTriples", "NVIDIASurround", false);
            TriplesBezelSize = launcherProfileIniFile.ReadValueInt("openRBRTriples", "BezelSize", 0);
            TriplesLeftXRes = launcherProfileIniFile.ReadValueInt("openRBRTriples", "LeftXRes", 0);
            TriplesLeftYRes = launcherProfileIniFile.ReadValueInt("openRBRTriples", "LeftYRes", 0);
            TriplesCenterXRes = launcherProfileIniFile.ReadValueInt("openRBRTriples", "CenterXRes", 0);
            TriplesCenterYRes = launcherProfileIniFile.ReadValueInt("openRBRTriples", "CenterYRes", 0);
            TriplesRightXRes = launcherProfileIniFile.ReadValueInt("openRBRTriples", "RightXRes", 0);
            TriplesRightYRes = launcherProfileIniFile.ReadValueInt("openRBRTriples", "RightYRes", 0);
            RBRCubicEnvironmentMapsIdxPrevious = launcherProfileIniFile.ReadValueInt("openRBRTriples", "SavedCubicEnvMapsValue", RBRCubicEnvironmentMapsIdx);

            // The 2D resolution; the game's XRes/YRes may be the upscaled, VR or triples one.
            RBRXRes = launcherProfileIniFile.ReadValueInt("RBRvr", "2DXRes", RBRXRes);
            RBRYRes = launcherProfileIniFile.ReadValueInt("RBRvr", "2DYRes", RBRYRes);
            // RBRWindowUpscale is "" without upscaling (100 %). "<2DXRes> <2DYRes>" is the window
            // of a game rendered at a share of it; any other size is a fixed window (a negative
            // upscale) for the game's resolution. Both need the "Custom" resolution.
            NGPRenderUpscale = 100;
            if (!string.IsNullOrEmpty(NGPRBRWindowUpscale))
                NGPRenderUpscale = (NGPRBRWindowUpscale == $"{RBRXRes} {RBRYRes}" && RBRXRes > 0) ? Math.Round(RBRXResOriginal * 100.0 / RBRXRes, 2) : -1;
            RBRResolution = (NGPRenderUpscale == 100 && RBRResolutionList.Contains($"{RBRXRes}x{RBRYRes}")) ? $"{RBRXRes}x{RBRYRes}" : "Custom";

            // The fullscreen mode of the current VR mode, as VRModeChanged reads it.
            VRModeChanged();

            RBRFullDigidash2DRaceStyle = StyleListEntry(RBRDigidashStyleList, launcherProfileIniFile.ReadValue("RichardBurnsRally", "FullDigidashRaceStyle", ""), RBRFullDigidash2DRaceStyle);
            RBRFullDigidashReplayStyle = StyleListEntry(RBRDigidashStyleList, launcherProfileIniFile.ReadValue("RichardBurnsRally", "FullDigidashReplayStyle", ""), RBRFullDigidashReplayStyle);
            RBRFullDigidashVRRaceStyle = StyleListEntry(RBRDigidashStyleList, launcherProfileIniFile.ReadValue("RichardBurnsRally", "FullDigidashVRRaceStyle", ""), RBRFullDigidashVRRaceStyle);
            DigidashStyleOptionsChanged();
            RBRDigidash2DVRPositions = launcherProfileIniFile.ReadValueBool("RBRvr", "Digidash2DVRPositions", false);
            RBRGaugerPluginRaceStyle = StyleListEntry(RBRGaugerPluginStyleList, launcherProfileIniFile.ReadValue("GaugerPlugin", "RaceStyle", ""), RBRGaugerPluginRaceStyle);
            RBRGaugerPluginReplayStyle = StyleListEntry(RBRGaugerPluginStyleList, launcherProfileIniFile.ReadValue("GaugerPlugin", "ReplayStyle", ""), RBRGaugerPluginReplayStyle);
            RBRDamageHUDRaceStyle = StyleListEntry(RBRDamageHUDStyleList, launcherProfileIniFile.ReadValue("RBRHUD", "DamageHUDStyle", ""), RBRDamageHUDRaceStyle);
            RBRDamageHUDReplayStyle = StyleListEntry(RBRDamageHUDStyleList, launcherProfileIniFile.ReadValue("RBRHUD", "DamageHUDStyle_Replay", ""), RBRDamageHUDReplayStyle);
            RBRShowGaugesHUDRace = launcherProfileIniFile.ReadValueInt("RBRHUD", "GaugesHUDStyle", RBRShowGaugesHUDRace);
            RBRShowGaugesHUDReplay = launcherProfileIniFile.ReadValueInt("RBRHUD", "GaugesHUDStyle_Replay", RBRShowGaugesHUDReplay);
            RBRShowTireHUDRace = launcherProfileIniFile.ReadValueInt("RBRHUD", "TireHUDStyle", RBRShowTireHUDRace);
            RBRShowTireHUDReplay = launcherProfileIniFile.ReadValueInt("RBRHUD", "TireHUDStyle_Replay", RBRShowTireHUDReplay);
            RBRShowInGameRaceClock = launcherProfileIniFile.ReadValueInt("TorneVan", "ShowInGameRaceClock", 0);
            RBRShowInGameRaceClockReplay = launcherProfileIniFile.ReadValueInt("TorneVan", "ShowInGameRaceClock_Replay", 0);
        }

        /// <summary>
        /// The NGPUseDXVKMode that the game folder's files stand for, as ApplyDXVKStatus,
        /// ApplyDGVStatus and ApplyChanges leave them: 3 for dgVoodoo (4 with a Direct3D 12
        /// OutputAPI), 1 for DXVK (2 with NGPCarMenu's overlay support), 0 otherwise. The
        /// OpenRBRVR d3d9.dll also holds the Vulkan marker and is not DXVK.
        /// </summary>
        private int ReadGraphicsWrapperMode()
        {
            string d3d9FileName = RBRRootPath + "\\d3d9.dll";

            if (FileTools.BinarySearchFile(d3d9FileName, "dgVoodoo", true))
                return new INIFile(RBRRootPath + "\\dgVoodoo.conf").ReadValue("General", "OutputAPI", "bestavailable").StartsWith("d3d12_", StringComparison.InvariantCultureIgnoreCase) ? 4 : 3;
            if (FileTools.BinarySearchFile(d3d9FileName, "Required Vulkan extension", false) && !FileTools.BinarySearchFile(d3d9FileName, "Direct3DCreateVR", false))
                return new INIFile(RBRRootPath + "\\plugins\\NGPCarMenu.ini").ReadValueBool("Default", "ForceOverlaySupport", false) ? 2 : 1;
            return 0;
        }

        /// <summary>
        /// The names (without extension) of the files, or of the folders, in a folder that match
        /// the mask, in name order; none when the folder is missing.
        /// </summary>
        private static IEnumerable<string> FolderEntries(string folder, bool folders, string mask)
        {
            if (!Directory.Exists(folder))
                return Enumerable.Empty<string>();

            return (folders ? Directory.GetDirectories(folder, mask).Select(Path.GetFileName) : Directory.GetFiles(folder, mask).Select(Path.GetFileNameWithoutExtension)).OrderBy(x => x, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The list entry a file names, found without regard to case; the fallback when the value
        /// is empty or names no entry (a style whose folder is gone would stop ApplyChanges).
        /// </summary>
        private static string StyleListEntry(ObservableCollection<string> list, string value, string fallback)
        {
            return list.FirstOrDefault(x => string.Compare(x, value, true) == 0) ?? fallback;
        }

        /// <summary>
        /// The index of a quality word among the words the writer writes for index 0, 1, ...; any
        /// other word gives the last index, as the writer's last branch covers every higher index.
        /// </summary>
        private static int QualityIndex(string value, params string[] words)
        {
            int index = Array.FindIndex(words, x => string.Compare(x, value, true) == 0);
            return index >= 0 ? index : words.Length - 1;
        }

        /// <summary>
        /// A factor the writers store as a fraction (0.8) read back as the percentage they write
        /// it from (80), rounded so that writing it again gives the same text.
        /// </summary>
        private static float ReadValuePercent(INIFile iniFile, string section, string key, float defaultFraction)
        {
            return (float)Math.Round(iniFile.ReadValueFloat(section, key, defaultFraction) * 100.0, 4);
        }

        #endregion
    }
}
