/*
 * Holds the launcher's settings in one shared instance: a case-insensitive string key/value store
 * plus typed public fields grouped by feature, which the rest of the class reads and writes.
 * Setting PendingChanges mirrors the unsaved state onto the main window's title, the launch
 * button's tooltip and the apply button. The constructor builds plugin display texts and picks the
 * shifter text from the DLL's file version. VRModeChanged loads the fullscreen mode stored for the
 * current 2D or VR mode from the profile INI, and ApplyFullscreenMode writes it back under the
 * same key along with the game INI flags it implies.
 */
namespace AlriRex
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using AlriRex.Translations;
    using AlriRex.ViewModels;

    public partial class VELVETRAConfigData
    {
        /// <summary>
        /// Case-insensitive map from plugin key to the text shown for that plugin, filled once in
        /// the constructor; a lookup such as "openrbrvr" finds the "openRBRVR" entry.
        /// </summary>
        public Dictionary<string, string> PluginsDisplayText;

        private const int C_LAUNCHER_PROFILEVERSION = 1;
        /// <summary>
        /// VR plugin type values for VRPluginType. The OPENRBRVR and OPENRBRVR_STEAMVR names share
        /// the value 1, so a stored 1 matches both names.
        /// </summary>
        public const int C_VRPLUGIN_TYPE_RBRVR = 0;                 // Original RBRvrConfig VR. Full SteamVR only support
        public const int C_VRPLUGIN_TYPE_OPENRBRVR = 1;             // Open source openRBRVR plugin. Full SteamVR only support
        public const int C_VRPLUGIN_TYPE_OPENRBRVR_STEAMVR = 1;     // Open source openRBRVR plugin. Full SteamVR only support
        public const int C_VRPLUGIN_TYPE_OPENRBRVR_OPENXR = 2;      // Open source openRBRVR plugin. Full OpenXR support

        /// <summary>
        /// Backing field for Obj; it stays null until Obj is first read.
        /// </summary>
        private static VELVETRAConfigData _singleInstance;
        /// <summary>
        /// Generic setting store behind Set, Get and Exists. Keys compare with OrdinalIgnoreCase,
        /// so "Foo" and "foo" are the same entry, and entries stay sorted by key.
        /// </summary>
        private readonly SortedDictionary<string, string> configData;
        /// <summary>
        /// Backing field for PendingChanges. It is written directly only in the constructor, so
        /// that no window updates happen during construction.
        /// </summary>
        private bool _pendingChanges;
        protected Thread WorkerThread;
        public string CurrentSelectedPageName;
        public bool IsApplyingSettings;
        private bool _IsAppClosing;
        public bool IsAdvancedMode;
        public bool IsDebugMode;
        public List<string> OneTimeErrorMsgShownStateList;

        public RBRInstallType InstallType;

        /// <summary>
        /// Backing field for the game root path, which the constructor and the INI helpers prepend
        /// to their file paths.
        /// </summary>
        private string _RBRRootPath;

        // ---------------
        // | Launcher    |
        // ---------------
        public string LauncherProfileName;
        public int NGPVersion;
        public ObservableCollection<string> TorneVanLangList;
        public string TorneVanLang;
        public bool HideWelcomeTips;

        // --------------------
        // | VELVETRA online rally |
        // --------------------
        public string VELVETRAUserName;
        public string VELVETRAUserPwd;
        public bool VELVETRAWebAutologon;
        public bool RBROverrideRaceName;
        public string RBRRaceName;
        public bool VELVETRADefaultMenu;
        private string NGPCarMenuAutoLogonCustom;
        public bool VELVETRARallySchoolMenuReplacement;
        private string NGPCarMenuRallySchoolMenuReplacementCustom;
        public bool RBRTransparentMenuBackground;
        private string RBRTransparentMenuBackgroundCustom;
        public bool NGPKeepRBRAliveInBackground;
        public bool MinimizeOnRBRBootup;
        public bool VELVETRAGasketFix;
        public int NGPHeadgasketDurability;
        public bool VELVETRAAutoGear;
        public bool NGPOverrideReplayTimeResultMessage;
        public int NGPOverrideReplayTimeResultMessageSecs;

        // --------------------
        // | RBR Telemetry plugin   |
        // --------------------
        public bool RBRTelemetryUDP;
        public ObservableCollection<UDPTelemetryBind> RBRUDPTelemetryBindList;
        public int RBRTelemetryTics;
        public bool RBRTelemetryRecord;
        public bool RBRTelemetryRecordEngineTemps;
        public bool RBRTelemetryRecordTyreTemps;
        public bool RBRTelemetryRecordSpringsDampersRollbars;
        public bool RBRTelemetryRecordTyreWear;
        public bool RBRTelemetryRecordCar3DMotion;
        public bool RBRTelemetryRecordCarMapPosition;
        public bool RBRTelemetryMotecConversion;
        public bool RBRTelemetryKeepOnlyMotecFiles;

        // -------------
        // | Radio     |
        // -------------
        public bool RBRAudioFMOD;
        public int RBRAudioFMODVolume;
        public ObservableCollection<string> NGPCarMenuRallyRadioList;
        public string NGPCarMenuRallyRadio;
        public int NGPCarMenuRallyRadioAPIIdx;

        // ------------------   
        // | Pacenotes      |
        // ------------------
        public bool NGPHidePressESCForAssistanceMessage;
        public bool NGPHideWrongWayMessage;

        // ------------------   
        // | MyHUD settings |
        // ------------------
        public int VELVETRAStartClockTypeIdx;
        public int NGPDistanceUnitIdx;
        public int NGPTemperatureUnitIdx;

        // ------------------
        // | MyPacenotes    |
        // ------------------
        public ObservableCollection<string> NGPMyPacenotesMapList;
        public string NGPMyPacenotesPath;
        public bool NGPMyPacenotes;
        public ObservableCollection<string> NGPMyPacenotesFileList;

        // ------------------
        // | CoDriver Archive |
        // ------------------
        public ObservableCollection<string> RBRCoDriverArchiveFileList;
        public string RBRCoDriverArchiveFile;
        public ObservableCollection<string> RBRCoDriverOptionList;
        public string RBRCoDriverOption;

        // -----------
        // | MyCars  |
        // -----------
        public ObservableCollection<string> NGPMyCarsList;

        // -----------------
        // | Video         |
        // -----------------
        public ObservableCollection<string> RBRResolutionList;
        /// <summary>
        /// RBRXRes and RBRYRes are the screen size that RemapRBRCoordinate scales dashboard
        /// positions against.
        /// </summary>
        public string RBRResolution;
        public int RBRXRes;
        public int RBRYRes;
        /// <summary>
        /// 1 requests exclusive fullscreen and 2 windowed mode in ApplyFullscreenMode; any other
        /// value gives a non-exclusive fullscreen window. Its value is kept separately for 2D and
        /// VR in the profile INI.
        /// </summary>
        public int RBRFullscreenModeIdx;
        public int NGPRBRWindowPositionIdx;
        private string NGPRBRWindowPositionCustom;

        // -----------------
        // | DXVK          |
        // -----------------
        public int NGPUseDXVKMode;
        public ObservableCollection<string> NGPDXVKAntiAliasingList;
        public string NGPDXVKAntiAliasing;
        public string NGPDXVKAntiAliasingVR;
        public int NGPDXVKDriverVersion;

        // -----------------
        // | FIXVSync      |
        // -----------------
        public bool FIXVSyncActive;

        // -----------------
        // | TrackIR       |
        // -----------------
        public bool RBRUseTrackIR;
        public int NGPTrackIRViewRangeUpscale;

        // -----------------
        // | Graphics      |
        // -----------------
        public bool RBRShowFPS;
        public int RBRPresetQualityIdx;
        public int RBRCubicEnvironmentMapsIdx;
        public int RBRCubicEnvironmentMapsReplayIdx;
        public int RBRCubicEnvironmentMapsVRIdx;
        public int RBRCubicEnvironmentMapsIdxPrevious;
        public int RBRRenderQualityIdx;
        public int RBRRenderQualityReplayIdx;
        public int RBRRenderQualityVRIdx;
        public int RBRBTBRenderQualityIdx;
        public int RBRBTBRenderQualityReplayIdx;
        public int RBRBTBRenderQualityVRIdx;
        public int RBRParticleQualityIdx;
        public int RBRParticleQualityReplayIdx;
        public int RBRParticleQualityVRIdx;
        public bool RBRRenderCarShadows;
        public bool RBRRenderCarShadowsReplay;
        public bool RBRRenderCarShadowsVR;
        public bool NGPShowParticleEffectsOnRaceMode;

        // --------------
        // | VR         |
        // --------------
        public int VRPluginType;
        /// <summary>
        /// Selects the "_VR" key suffix in VRModeChanged and ApplyFullscreenMode, and selects the
        /// VR or 2D digidash style in DigidashStyleOptionsChanged.
        /// </summary>
        public bool VRUseVirtualReality;
        public bool VRAutoDisableGaugerPlugin;
        public bool VRGaugerPluginStateBeforeVR;
        public bool VRDisableCamShake;
        public float VRRenderScale;
        public float VRSuperSampling;
        public bool VRLockToHorizonRoll;
        public bool VRLockToHorizonPitch;
        public bool VRDrawDesktopWindow;
        private string VRDrawDesktopWindowEnabledStr;
        public bool NGPCockpitOverrideVRFOV;
        public float NGPCockpitOverrideVRFOVValue;
        public bool VRFoveatedRendering;
        public bool VROverrideResolution;
        public int VRXRes;
        public int VRYRes;

        // --------------
        // | Upscaling  |
        // --------------
        public double NGPRenderUpscale;
        public string NGPRBRWindowUpscale;     // Double to SWriteText --> no decimals, etc.
        public int RBRXResOriginal;
        public int RBRYResOriginal;

        // -----------------
        // | Miscellaneous |
        // -----------------
        public int NGPRBRF11ScreenshotModeIdx;
        public bool NGPSteeringFFBRegFix;
        public string NGPSteeringFFBRegFixModel;
        public ObservableCollection<string> NGPSteeringFFBRegFixModelList;

        // --------------
        // | Triples    |
        // --------------
        public bool TriplesEnabled;
        public bool TriplesNVIDIASurround;
        public int TriplesBezelSize;
        public int TriplesLeftXRes;
        public int TriplesLeftYRes;
        public int TriplesCenterXRes;
        public int TriplesCenterYRes;
        public int TriplesRightXRes;
        public int TriplesRightYRes;

        // ----------------
        // | Cockpit view |
        // ----------------
        public int NGPCockpitShowRacingSteeringWheel;
        public int NGPCockpitShowRacingWindscreen;
        public int NGPCockpitShowRacingWipers;
        public int NGPCockpitShowReplaySteeringWheel;
        public int NGPCockpitShowReplayWindscreen;
        public int NGPCockpitShowReplayWipers;
        public int NGPCockpitShowVRSteeringWheel;
        public int NGPCockpitShowVRWindscreen;
        public int NGPCockpitShowVRWipers;
        public bool NGPCockpitDisableCameraShaking;
        public bool NGPCockpitOverrideFOV;
        public float NGPCockpitOverrideFOVValue;
        public int RBRSteeringWheelRotation;
        public int NGPDefaultCountdownCam;

        // ----------------
        // | Digidash HUD |
        // ----------------
        public ObservableCollection<string> RBRDigidashStyleList;
        /// <summary>
        /// Effective race style, derived from the 2D or VR style by DigidashStyleOptionsChanged; a
        /// direct change to it is overwritten by the next call.
        /// </summary>
        public string RBRFullDigidashRaceStyle;
        public string RBRFullDigidashReplayStyle;
        public string RBRFullDigidash2DRaceStyle;
        public string RBRFullDigidashVRRaceStyle;
        public string RBRMiniDigidashRaceStyle;
        public string RBRMiniDigidashReplayStyle;
        public ObservableCollection<string> RBRGaugerPluginStyleList;
        public string RBRGaugerPluginRaceStyle;
        public string RBRGaugerPluginReplayStyle;
        public ObservableCollection<string> RBRDamageHUDStyleList;
        public string RBRDamageHUDRaceStyle;
        public string RBRDamageHUDReplayStyle;
        public int RBRShowGaugesHUDRace;
        public int RBRShowGaugesHUDReplay;
        public int RBRShowTireHUDRace;
        public int RBRShowTireHUDReplay;
        public bool RBRDigidash2DVRPositions;
        public bool RBRDigidashHideUnlitWarningIcons;
        public int RBRShowInGameRaceClock;
        public int RBRShowInGameRaceClockReplay;

        // --------------
        // | FFB        |
        // --------------
        public bool RBRControlThrottleInverted;
        public bool RBRControlBrakeInverted;
        public bool RBRControlClutchInverted;
        public bool RBRControlHandbrakeInverted;

        public bool NGPSplitXInputTriggers;
        public bool RBRUseFFB;
        public bool FIXAdaptiveFFB;
        public int FIXAdaptiveFFBBufferCycles;
        public int  FIXAdaptiveFFBMinFPS;
        public float FIXFFBDeadzone;
        public float FIXFFBDeadzoneThreshold;
        public int RBRSensitivityGravelFFB;
        public int RBRSensitivityTarmacFFB;
        public int RBRSensitivitySnowFFB;

        // --------------
        // | Pause      |
        // --------------
        public int NGPPauseKeyFreezeFrameMode;
        public bool VELVETRAPauseCountdown;
        public bool VELVETRAPauseCountdownReleaseKeyHandbrake;
        public bool VELVETRAPauseCountdownReleaseKeyPause;
        public bool VELVETRAPauseCountdownReleaseKeyIgnition;

        // --------------------
        // | Fixes            |
        // --------------------
        public bool NGPAutohideMouseCursor;
        public int NGPShowMouseCursorMinMoveDistance;
        public bool NGPOverrideDeadzoneByTimeMSecGearShift;
        public int NGPDeadzoneByTimeMSecGearShift;
        public int NGPInputRate;
        public int NGPFFBRate;
        public bool NGPAdjustSteeringRotation;
        public int NGPAdjustSteeringRotationProtocol;

        // ------------------
        // | Control mapping |
        // ------------------
        public ObservableCollection<CommandableControlMappingItem> RSFVRControlsList;

        // --------------------
        // | Welcome tips     |
        // --------------------
        public ObservableCollection<WelcomeTipsItem> WelcomeTipsList;

        // ---------------------
        // | RBR Race statistics |
        // ---------------------
        public ObservableCollection<string> RBRRaceStatQueryList;
        public string RBRRaceStatQuery;
        public ObservableCollection<string> RBRRaceStatCarList;
        public string RBRRaceStatCar;
        public ObservableCollection<string> RBRRaceStatCarCategoryList;
        public string RBRRaceStatCarCategory;
        public ObservableCollection<string> RBRRaceStatStageList;
        public string RBRRaceStatStage;
        public ObservableCollection<string> RBRRaceStatOnlineRallyList;
        public string RBRRaceStatOnlineRally;
        public string RBRRaceStatSearchKeywords;

        // ---------------------
        // | Plugin management |
        // ---------------------
        public ObservableCollection<CheckBoxListItem> PluginsList;

        // -----------------
        // | Properties    |
        // -----------------
        public bool PendingChanges
        {
            // Returns the flag only; the window updates happen in the setter.
            get
            {
                return _pendingChanges;
            }
            set
            {
                // Setting the same value again does nothing, so repeated calls don't append the
                // title suffix twice or restyle the buttons again.
                if (_pendingChanges != value)
                {
                    _pendingChanges = value;

                    // The lookups go through Application.Current.MainWindow, so the setter must
                    // run on the thread that owns that window, after the window exists.
                    FrameworkElement obj_launchBtn = (FrameworkElement)Application.Current.MainWindow.FindName("ButtonLaunchRBR");

                    if (_pendingChanges == true)
                    {
                        // The suffix is appended only when the title has no " - " yet. A title
                        // that already holds " - " for another reason therefore gets no
                        // pending-changes marker.
                        if (Application.Current.MainWindow.Title.IndexOf(" - ") < 0)
                        {
                            // For example "Launcher" becomes "Launcher - " followed by the
                            // translated "Pending_changes" text.
                            Application.Current.MainWindow.Title = Application.Current.MainWindow.Title + " - " + Lang.T("Pending_changes");
                        }

                        // A missing button leaves FindName returning null; the check skips the
                        // tooltip update instead of failing.
                        if (obj_launchBtn != null)
                        {
                            (obj_launchBtn as Button).ToolTip = Obj.RBRRootPath + " (" + Lang.T("Pending_changes") + ")";
                        }

                    }
                    else
                    {
                        // Clearing cuts the title at its first " - ", which undoes the suffix
                        // added above. The pos > 1 test leaves a title starting with " - " (pos 0
                        // or 1) unchanged.
                        int pos = Application.Current.MainWindow.Title.IndexOf(" - ");
                        if (pos > 1)
                        {
                            // For example "Launcher - Pending changes" has " - " at 8, and
                            // Substring(0, 8) gives back "Launcher".
                            Application.Current.MainWindow.Title = Application.Current.MainWindow.Title.Substring(0, pos); ;
                        }

                        if (obj_launchBtn != null)
                        {
                            (obj_launchBtn as Button).ToolTip = Obj.RBRRootPath;
                        }

                    }

                    // The apply button is enabled only while changes are pending, and is
                    // highlighted green while enabled and transparent otherwise.
                    FrameworkElement obj = (FrameworkElement)Application.Current.MainWindow.FindName("ButtonApplyChanges");
                    if (obj != null)
                    {
                        (obj as Button).IsEnabled = _pendingChanges;
                        if (_pendingChanges == true)
                        {
                            (obj as Button).Background = Brushes.DarkOliveGreen;
                        }
                        else
                        {
                            (obj as Button).Background = Brushes.Transparent;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Private so that the only way to get an instance is Obj.
        /// </summary>
        private VELVETRAConfigData()
        {
            // Created before anything else, so Set and Get work on the new instance even before
            // any settings are loaded.
            configData = new SortedDictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            // Controls
            _pendingChanges = false;

            // Dynamically loaded items
            PluginsDisplayText = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            // Add throws on a duplicate key, so each plugin key may appear only once in this list,
            // case-insensitively.
            PluginsDisplayText.Add("RSFstub", "RSFstub - MiveRel online rallies. © Kestrel12, TJona, Pemba4, jori-k");
            PluginsDisplayText.Add("PhysicsNG", "PhysicsNG - The Next-Gen car physics. © GearSmith");
            PluginsDisplayText.Add("NGP", "NGP - The Next-Gen car physics and several RBR improvements. © GearSmith");
            PluginsDisplayText.Add("FixUp", "FixUp - Several RBR improvements.  © GearSmith");
            PluginsDisplayText.Add("PaceNote", "PaceNote - Enhanced pacenotes and cameras. © GearSmith");
            PluginsDisplayText.Add("NGPCarMenu", "NGPCarMenu - © jori-k");
            PluginsDisplayText.Add("GaugerPlugin", "GaugerPlugin - Live gauges. © Q482ZX");
            PluginsDisplayText.Add("RBRvrConfig", "RBRvrConfig - VR. © Olli 'Ollix' Hakala");
            PluginsDisplayText.Add("openRBRVR", "openRBRVR - VR. @ Ville Laakso (Portions @ SilverLynx)");
            PluginsDisplayText.Add("openRBRtriples", "openRBRtriples - True triple screen for RBR. @ Ville Laakso");
            PluginsDisplayText.Add("RBR_RX", "RBR_RX - RBR BTB special stages. © grey k./mbardo");
            PluginsDisplayText.Add("RBRTM", "RBRTM - Tournament online rallies. © Benno");
            PluginsDisplayText.Add("light", "Light - NightMod lights. © grey k./mbardo");
            PluginsDisplayText.Add("DirectorsCut", "DirectorsCut - Advanced cinematic camera director and a freecam. © Mister Odran");
            // The version is read from the active DLL first. A major version of 0 is taken as "no
            // version found", and the renamed .disabled copy is tried next.
            FileTools.GetFileVersionInformation(RBRRootPath + "\\Plugins\\shifter.dll", out int shifterMajorVer, out int shifterMinorVer, out int shifterBuildNum, out int shifterRevisionNum);
            if (shifterMajorVer == 0) { FileTools.GetFileVersionInformation(RBRRootPath + "\\Plugins\\shifter.dll.disabled", out shifterMajorVer, out shifterMinorVer, out shifterBuildNum, out shifterRevisionNum); }
            // The text chosen depends on the file version: below major version 5, and also when
            // neither file yields a version (major 0), the shorter shifter text is used; from 5 up
            // the longer text is used.
            if (shifterMajorVer < 5) {
                PluginsDisplayText.Add("shifter", "HShifter - © Driver_T");
            } else {
                PluginsDisplayText.Add("shifter", "HShifter - © Driver_T. © Improved by Bridgemate, jori-k, Sip_Fizz");
            }
            PluginsDisplayText.Add("TrainingDay", "TrainingDay - Offline rallies. © GearSmith");
            PluginsDisplayText.Add("CrewChief", "CrewChief - CrewChief co-driver connector for RBR. © SilverLynx");
            PluginsDisplayText.Add("RBRCountdown", "RBRCountdown - A graphical on-screen 3-2-1-GO countdown timer. © BobbyMcBobface");
            PluginsDisplayText.Add("RBRControls", "RBRControls - © Qx_Lumo, jori-k, Bridgemate. HShifter © Driver_T, Bridgemate, jori-k, Sip_Fizz");
            PluginsDisplayText.Add("RBRHUD", "RBRHUD - Live dashboard gauges and a damage+tire hud. © Bridgemate");
        }

        /// <summary>
        /// Creates the instance on first read and returns that same instance afterwards, so every
        /// caller shares one set of settings.
        /// </summary>
        public static VELVETRAConfigData Obj
        {
            get
            {
                if (_singleInstance == null)
                {
                    _singleInstance = new VELVETRAConfigData();
                }

                return _singleInstance;
            }
        }

        /// <summary>
        /// Adds the key or overwrites its value; because of the comparer, setting "key" replaces an
        /// entry stored as "KEY". A null name makes SortedDictionary throw ArgumentNullException.
        /// </summary>
        public void Set(string propName, string propValue)
        {
            configData[propName] = propValue;
        }

        /// <summary>
        /// Never returns null for a missing setting: a null or empty name, or an absent key, gives
        /// string.Empty. Callers therefore can't tell an absent key from one stored as empty; use
        /// Exists for that.
        /// </summary>
        public string Get(string propName)
        {
            string? retStr;

            if (!string.IsNullOrEmpty(propName) && configData.TryGetValue(propName, out retStr))
            {
                return retStr;
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Unlike Get, a null name is not screened here, so SortedDictionary throws
        /// ArgumentNullException for it.
        /// </summary>
        public bool Exists(string propName)
        {
            return configData.ContainsKey(propName);
        }

        /// <summary>
        /// Rescales a dashboard template coordinate, given for a template of dashTemplateBaseSizeX
        /// by dashTemplateBaseSizeY, to the current RBRYRes. The return value tells whether the
        /// screen is treated as horizontally wide for this dash size. Passing double.MinValue for
        /// either coordinate leaves that axis untouched.
        /// </summary>
        private bool RemapRBRCoordinate(ref double xPos, ref double yPos, int dashSize, int dashTemplateBaseSizeX, int dashTemplateBaseSizeY, bool addXOffset)
        {
            int yDimension;
            int aspectRatioX;

            bool isHorizWide = false;

            yDimension = RBRYRes;
            // Width of a 4:3 area at the current height, rounded half away from zero; for 1080
            // rows this is 1440, for 600 rows 800.
            aspectRatioX = Convert.ToInt32(Math.Round((double)4 / (double)3 * Convert.ToDouble(yDimension), MidpointRounding.AwayFromZero));

            // Each dash size accepts one band of 4:3 widths. Inside the band, the real screen
            // width is used and the screen is flagged wide. Outside it, the dash's own 4:3 base
            // size is used instead. The 640 band is any width below 800.
            if (dashSize == 640)
            {
                if (aspectRatioX < 800)
                {
                    aspectRatioX = RBRXRes;
                    isHorizWide = true;
                }
                else
                {
                    aspectRatioX = 640;
                    yDimension = 480;
                }
            }
            else if (dashSize == 800)
            {
                if (aspectRatioX >= 800 && aspectRatioX < 1024)
                {
                    aspectRatioX = RBRXRes;
                    isHorizWide = true;
                }
                else
                {
                    aspectRatioX = 800;
                    yDimension = 600;
                }
            }
            else if (dashSize == 1024)
            {
                if (aspectRatioX >= 1024 && aspectRatioX < 1280)
                {
                    aspectRatioX = RBRXRes;
                    isHorizWide = true;
                }
                else
                {
                    aspectRatioX = 1024;
                    yDimension = 768;
                }
            }
            else if (dashSize == 1280)
            {
                if (aspectRatioX >= 1280 && aspectRatioX < 1600)
                {
                    aspectRatioX = RBRXRes;
                    isHorizWide = true;
                }
                else
                {
                    aspectRatioX = 1280;
                    yDimension = 1024;
                }
            }
            else
            {
                //dash is 1440
                if (aspectRatioX >= 1600)
                {
                    aspectRatioX = RBRXRes;
                    isHorizWide = true;
                }
                else
                {
                    aspectRatioX = 1440;
                    yDimension = 1080;
                }
            }

            // aspectRatioX is the calculated aspectRatio
            if (aspectRatioX == dashTemplateBaseSizeX && yDimension == dashTemplateBaseSizeY)
            {
                //  NOT NECESSSARY TO CALCULATE - SAME AS DEFAULT
                return isHorizWide;
            }

            // May be off by a couple pixels in some cases
            int dashAspectX = aspectRatioX;

            // The four standard base sizes keep their width. Any other pair, such as the wide
            // case, gets its width reset to the 4:3 width of yDimension, so the dash is scaled
            // into a 4:3 area.
            if (aspectRatioX == 640 && yDimension == 480)
            {
            }
            else if (aspectRatioX == 800 && yDimension == 600)
            {
            }
            else if (aspectRatioX == 1024 && yDimension == 768)
            {
            }
            else if (aspectRatioX == 1280 && yDimension == 1024)
            {
            }
            else
            {
                aspectRatioX = Convert.ToInt32(Math.Round((double)4 / (double)3 * Convert.ToDouble(yDimension), MidpointRounding.AwayFromZero));
            }


            if (xPos != double.MinValue)
            {
                double dXOffset;

                if (addXOffset)
                {
                    // Centers that 4:3 area on a wider screen. Example at 1280x600 with the 800
                    // dash and an 800x600 template: dashAspectX is 1280, aspectRatioX becomes 800,
                    // and the offset is (1280 - 800) / 2 = 240.
                    dXOffset = (Convert.ToDouble(dashAspectX) - Convert.ToDouble(aspectRatioX)) / 2.0;
                }
                else
                {
                    dXOffset = 0;
                }

                // A zero template width is treated as 640 (and a zero height below as 480), which
                // also avoids dividing by zero.
                if (dashTemplateBaseSizeX == 0) dashTemplateBaseSizeX = 640;

                // Continuing the example, x = 240 + x * 800 / 800, so a template x of 100 lands at
                // 340.
                xPos = dXOffset + Convert.ToDouble(xPos) * ((Convert.ToDouble(aspectRatioX) / Convert.ToDouble(dashTemplateBaseSizeX)));
            }
            if (yPos != double.MinValue)
            {
                if (dashTemplateBaseSizeY == 0) dashTemplateBaseSizeY = 480;
                // The vertical axis is only scaled, never offset; in the example 600 / 600 leaves
                // y as it is, while a 1080-row screen with a 480 template scales y by 2.25.
                yPos = Convert.ToDouble(yPos) * Convert.ToDouble(yDimension) / Convert.ToDouble(dashTemplateBaseSizeY);
            }

            return isHorizWide;
        }

        /// <summary>
        /// Call after VRUseVirtualReality or either source style changes, so that the effective
        /// race style follows the active mode.
        /// </summary>
        public void DigidashStyleOptionsChanged()
        {
            if (VRUseVirtualReality)
            {
                RBRFullDigidashRaceStyle = RBRFullDigidashVRRaceStyle;
            }
            else
            {
                RBRFullDigidashRaceStyle = RBRFullDigidash2DRaceStyle;
            }
        }

        /// <summary>
        /// Loads the fullscreen mode saved for the mode now active, reading key FullscreenMode or
        /// FullscreenMode_VR in section TorneVan. The -1 default marks a missing or unreadable
        /// value, and any negative result keeps the current RBRFullscreenModeIdx.
        /// </summary>
        public void VRModeChanged()
        {
            INIFile iniFile = new INIFile(RBRRootPath + "\\tornevan\\Configs\\" + LauncherProfileName + ".ini", INIFile.IniFileType.Ini);
            
            int fullscreenMode = iniFile.ReadValueInt("TorneVan", "FullscreenMode" + (VRUseVirtualReality ? "_VR" : ""), -1);
            if (fullscreenMode >= 0)
            {
                RBRFullscreenModeIdx = fullscreenMode;
            }
        }

        /// <summary>
        /// Derives two game INI flags from RBRFullscreenModeIdx and stores the index in the profile
        /// under the same 2D or VR key that VRModeChanged reads. Change VRUseVirtualReality before
        /// calling it, or the value lands under the other mode's key.
        /// </summary>
        public void ApplyFullscreenMode()
        {
            // These defaults, not exclusive but fullscreen window, are what every index other than
            // 1 and 2 ends with.
            bool RBRFullScreen = false;
            bool NGPFullscreenWindow = true;

            if (RBRFullscreenModeIdx == 1)
            {
                // fullScreen (exclusive)
                if (NGPUseDXVKMode != 2) 
                { 
                    RBRFullScreen = true; 
                }
            }
            else if (RBRFullscreenModeIdx == 2)
            {
                // windowed mode
                NGPFullscreenWindow = false;
            }

            // Both INI paths are built from the root path; the profile path also depends on
            // LauncherProfileName.
            INIFile iniFileRBR = new INIFile(RBRRootPath + "\\RichardBurnsRally.ini", INIFile.IniFileType.Ini);
            INIFile iniFileVELVETRA = new INIFile(RBRRootPath + "\\tornevan\\Configs\\" + LauncherProfileName + ".ini", INIFile.IniFileType.Ini);

            // Written as "true"/"false" text: exclusive Fullscreen in Settings, and the
            // non-exclusive fullscreen window flag in section NGP.
            iniFileRBR.WriteValueBool("Settings", "Fullscreen", RBRFullScreen, INIFile.BoolValueType.TrueFalse);
            iniFileRBR.WriteValueBool("NGP", "fullscreenWindow", NGPFullscreenWindow, INIFile.BoolValueType.TrueFalse);
            // The raw index is stored, not the derived flags, so a later VRModeChanged restores
            // the choice even if it was changed by the DXVK rule above.
            iniFileVELVETRA.WriteValueInt("TorneVan", "FullscreenMode" + (VRUseVirtualReality ? "_VR" : ""), RBRFullscreenModeIdx);
        }
    }
}
