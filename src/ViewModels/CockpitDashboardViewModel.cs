/*
 * Backs the cockpit and dashboard settings page by passing each bound value straight through to
 * the shared configuration object. Setters for style choices then raise change notifications for
 * the computed properties that depend on them: previews, readme paths and warning visibilities.
 * Digital dashboard previews and readme files are found by trying a fixed, ordered list of file
 * names under the dashboards folder below RBRRootPath, and the first one that works is used. The
 * Gauger style setters also update the plugin's enabled status from both the race and replay
 * styles. Init does its work once per instance, guarded by a flag.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using AlriRex.Framework;
using AlriRex.Translations;

namespace AlriRex.ViewModels
{
    /// <summary>
    /// View model for the cockpit and dashboard settings page. Nearly every property reads and
    /// writes a field of VELVETRAConfigData.Obj directly, so changes land in the shared
    /// configuration as soon as a binding sets them; there is no local copy to save or discard.
    /// </summary>
    internal class CockpitDashboardViewModel
        : ViewModel, IApplicationContentView
    {
        #region Fields

        /// <summary>
        /// Backing field for IsLoading; only the IsLoading setter writes it in this class.
        /// </summary>
        private bool _isLoading;

        #endregion

        #region Properties

        /// <summary>
        /// Looked up through Lang.T on every read, so the page title follows the current
        /// translation.
        /// </summary>
        public string Name { get { return Lang.T("Cockpit_Dashboard"); } }

        public ApplicationNavigationGroup Group
        {
            get { return ApplicationNavigationGroup.Default; }
        }

        /// <summary>
        /// Joins two translated labels with one space: the short virtual reality label first, then
        /// the racing cockpit style label.
        /// </summary>
        public string VRRacingLabel
        {
            get { return Lang.T("Common.Virtual_Reality_ShortLabel") + " " + Lang.T("CockpitDashboard.CockpitStyle_Racing"); }
        }

        public bool VRUseVirtualReality
        {
            get
            {
                return VELVETRAConfigData.Obj.VRUseVirtualReality;
            }

            set
            {
                RaisePropertyChanged(nameof(VRUseVirtualReality));
            }
        }

        /// <summary>
        /// Returns the first image that loads from three candidate paths in the style's folder, or
        /// null. For style "X" it tries preview.X.png, then X.png, then preview.png. The image's
        /// tooltip is the style name, plus the first line of the style's readme when
        /// GetDigidashReadmeFileName finds one.
        /// </summary>
        private BitmapImage GetDigidashPreviewImage(string styleName)
        {
            // Array order is the priority order; the loop below stops at the first path that
            // yields an image.
            string[] imgFilePaths =
            {
                $"{VELVETRAConfigData.Obj.RBRRootPath}\\tornevan\\Dashboards\\{styleName}\\preview.{styleName}.png",
                $"{VELVETRAConfigData.Obj.RBRRootPath}\\tornevan\\Dashboards\\{styleName}\\{styleName}.png",
                $"{VELVETRAConfigData.Obj.RBRRootPath}\\tornevan\\Dashboards\\{styleName}\\preview.png",
            };


            // "Disabled" and "Custom" are choices without a dashboard folder, so no file is probed
            // and null is returned.
            if (styleName != "Disabled" && styleName != "Custom")
            {
                string tooltip = styleName;
                string readMeFile = GetDigidashReadmeFileName(styleName);

                if (!string.IsNullOrEmpty(readMeFile))
                {
                    try
                    {
                        // An empty readme makes First throw, and read errors also throw; the empty
                        // catch leaves the tooltip as just the style name in both cases.
                        tooltip += " " + File.ReadLines(readMeFile).First();
                    }
                    catch { }
                }

                foreach (var imgFilePath in imgFilePaths)
                {
                    // A null result means this candidate gave no image, so the loop moves on to
                    // the next path.
                    var img = HelperFunctions.GetImageFileAsBitmap(imgFilePath, tooltip);
                    if (img != null)
                    {
                        return img;
                    }
                }
            }

            // Reached for "Disabled", for "Custom", or when none of the three candidates gave an
            // image.
            return null;
        }

        /// <summary>
        /// Returns the full path of the first existing readme among three candidates, or the empty
        /// string. For style "X" it checks Readme.X.txt, then X.txt, then Readme.txt. The empty
        /// string is the "no readme" signal tested by GetDigidashPreviewImage and passed to the
        /// bound InfoTextUri properties.
        /// </summary>
        private string GetDigidashReadmeFileName(string styleName)
        {
            string[] txtFilePaths =
            {
                $"{VELVETRAConfigData.Obj.RBRRootPath}\\tornevan\\Dashboards\\{styleName}\\Readme.{styleName}.txt",
                $"{VELVETRAConfigData.Obj.RBRRootPath}\\tornevan\\Dashboards\\{styleName}\\{styleName}.txt",
                $"{VELVETRAConfigData.Obj.RBRRootPath}\\tornevan\\Dashboards\\{styleName}\\Readme.txt",
            };

            try
            {
                // The paths are built for every style, but only real styles are probed; "Disabled"
                // and "Custom" fall through to the empty string.
                if (styleName != "Disabled" && styleName != "Custom")
                {
                    foreach (var txtFilePath in txtFilePaths)
                    {
                        if (File.Exists(txtFilePath))
                        {
                            return txtFilePath;
                        }
                    }
                }
            }
            catch { }

            return string.Empty;
        }

        /// <summary>
        /// Race, replay and VR each store steering wheel, wipers and windscreen as int values; all
        /// nine setters pass any int through without a range check.
        /// </summary>
        public int NGPCockpitShowRacingSteeringWheel
        {
            get { return VELVETRAConfigData.Obj.NGPCockpitShowRacingSteeringWheel; }
            set { SetProperty(ref VELVETRAConfigData.Obj.NGPCockpitShowRacingSteeringWheel, value, nameof(NGPCockpitShowRacingSteeringWheel)); }
        }

        public int NGPCockpitShowRacingWipers
        {
            get { return VELVETRAConfigData.Obj.NGPCockpitShowRacingWipers; }
            set { SetProperty(ref VELVETRAConfigData.Obj.NGPCockpitShowRacingWipers, value, nameof(NGPCockpitShowRacingWipers)); }
        }

        public int NGPCockpitShowRacingWindscreen
        {
            get { return VELVETRAConfigData.Obj.NGPCockpitShowRacingWindscreen; }
            set { SetProperty(ref VELVETRAConfigData.Obj.NGPCockpitShowRacingWindscreen, value, nameof(NGPCockpitShowRacingWindscreen)); }
        }

        public int NGPCockpitShowReplaySteeringWheel
        {
            get { return VELVETRAConfigData.Obj.NGPCockpitShowReplaySteeringWheel; }
            set { SetProperty(ref VELVETRAConfigData.Obj.NGPCockpitShowReplaySteeringWheel, value, nameof(NGPCockpitShowReplaySteeringWheel)); }
        }

        public int NGPCockpitShowReplayWipers
        {
            get { return VELVETRAConfigData.Obj.NGPCockpitShowReplayWipers; }
            set { SetProperty(ref VELVETRAConfigData.Obj.NGPCockpitShowReplayWipers, value, nameof(NGPCockpitShowReplayWipers)); }
        }

        public int NGPCockpitShowReplayWindscreen
        {
            get { return VELVETRAConfigData.Obj.NGPCockpitShowReplayWindscreen; }
            set { SetProperty(ref VELVETRAConfigData.Obj.NGPCockpitShowReplayWindscreen, value, nameof(NGPCockpitShowReplayWindscreen)); }
        }

        public int NGPCockpitShowVRSteeringWheel
        {
            get { return VELVETRAConfigData.Obj.NGPCockpitShowVRSteeringWheel; }
            set { SetProperty(ref VELVETRAConfigData.Obj.NGPCockpitShowVRSteeringWheel, value, nameof(NGPCockpitShowVRSteeringWheel)); }
        }

        public int NGPCockpitShowVRWipers
        {
            get { return VELVETRAConfigData.Obj.NGPCockpitShowVRWipers; }
            set { SetProperty(ref VELVETRAConfigData.Obj.NGPCockpitShowVRWipers, value, nameof(NGPCockpitShowVRWipers)); }
        }

        public int NGPCockpitShowVRWindscreen
        {
            get { return VELVETRAConfigData.Obj.NGPCockpitShowVRWindscreen; }
            set { SetProperty(ref VELVETRAConfigData.Obj.NGPCockpitShowVRWindscreen, value, nameof(NGPCockpitShowVRWindscreen)); }
        }

        public bool NGPCockpitDisableCameraShaking
        {
            get { return VELVETRAConfigData.Obj.NGPCockpitDisableCameraShaking; }
            set { SetProperty(ref VELVETRAConfigData.Obj.NGPCockpitDisableCameraShaking, value, nameof(NGPCockpitDisableCameraShaking)); }
        }

        /// <summary>
        /// The flag and the value are stored separately. The value setter ignores the flag, so a
        /// value can be kept while the override is off.
        /// </summary>
        public bool NGPCockpitOverrideFOV
        {
            get { return VELVETRAConfigData.Obj.NGPCockpitOverrideFOV; }
            set { SetProperty(ref VELVETRAConfigData.Obj.NGPCockpitOverrideFOV, value, nameof(NGPCockpitOverrideFOV)); }
        }

        public float NGPCockpitOverrideFOVValue
        {
            get { return VELVETRAConfigData.Obj.NGPCockpitOverrideFOVValue; }
            set { SetProperty(ref VELVETRAConfigData.Obj.NGPCockpitOverrideFOVValue, value, nameof(NGPCockpitOverrideFOVValue)); }
        }



        public int RBRSteeringWheelRotation
        {
            get { return VELVETRAConfigData.Obj.RBRSteeringWheelRotation; }
            set { SetProperty(ref VELVETRAConfigData.Obj.RBRSteeringWheelRotation, value, nameof(RBRSteeringWheelRotation)); }
        }

        public int NGPDefaultCountdownCam
        {
            get { return VELVETRAConfigData.Obj.NGPDefaultCountdownCam; }
            set { SetProperty(ref VELVETRAConfigData.Obj.NGPDefaultCountdownCam, value, nameof(NGPDefaultCountdownCam)); }
        }


        /// <summary>
        /// Returns the configuration's own collection, so items added or removed there reach the
        /// bound list through its collection notifications, without a change event from this
        /// property.
        /// </summary>
        public ObservableCollection<string> RBRDigidashStyleList
        {
            get
            {
                return VELVETRAConfigData.Obj.RBRDigidashStyleList;
            }
        }

        /// <summary>
        /// Updates the full 2D race dashboard style, then tells the configuration that digidash
        /// options changed, then refreshes the readme link and preview.
        /// </summary>
        public string RBRFullDigidash2DRaceStyle
        {
            get
            {
                return VELVETRAConfigData.Obj.RBRFullDigidash2DRaceStyle;
            }
            set
            {
                SetProperty(ref VELVETRAConfigData.Obj.RBRFullDigidash2DRaceStyle, value, nameof(RBRFullDigidash2DRaceStyle));
                // Called after SetProperty, so the configuration already holds the new style when
                // it reacts. The dependent notifications below are raised even when SetProperty
                // found no change.
                VELVETRAConfigData.Obj.DigidashStyleOptionsChanged();
                // The readme path and the preview depend on the style, so the bound info link and
                // image must refresh whenever the style is set.
                RaisePropertyChanged(nameof(RBRFullDigidash2DRaceStyleInfoTextUri));
                RaisePropertyChanged(nameof(RBRFullDigidash2DRacePreviewImg));
            }
        }

        /// <summary>
        /// Both mini styles feed RBRMiniDigidashWarningVisibility, so each mini setter raises that
        /// notification after storing its value.
        /// </summary>
        public string RBRMiniDigidashRaceStyle
        {
            get
            {
                return VELVETRAConfigData.Obj.RBRMiniDigidashRaceStyle;
            }
            set
            {
                SetProperty(ref VELVETRAConfigData.Obj.RBRMiniDigidashRaceStyle, value, nameof(RBRMiniDigidashRaceStyle));
                RaisePropertyChanged(nameof(RBRMiniDigidashWarningVisibility));
                RaisePropertyChanged("RBRMiniDigidashRaceStyleInfoTextUri");
            }
        }

        /// <summary>
        /// The replay style has its own readme link and preview, refreshed here after the style is
        /// stored.
        /// </summary>
        public string RBRFullDigidashReplayStyle
        {
            get
            {
                return VELVETRAConfigData.Obj.RBRFullDigidashReplayStyle;
            }
            set
            {
                SetProperty(ref VELVETRAConfigData.Obj.RBRFullDigidashReplayStyle, value, nameof(RBRFullDigidashReplayStyle));
                RaisePropertyChanged(nameof(RBRFullDigidashReplayStyleInfoTextUri));
                RaisePropertyChanged(nameof(RBRFullDigidashReplayPreviewImg));
            }
        }

        public string RBRMiniDigidashReplayStyle
        {
            get
            {
                return VELVETRAConfigData.Obj.RBRMiniDigidashReplayStyle;
            }
            set
            {
                SetProperty(ref VELVETRAConfigData.Obj.RBRMiniDigidashReplayStyle, value, nameof(RBRMiniDigidashReplayStyle));
                RaisePropertyChanged(nameof(RBRMiniDigidashWarningVisibility));
                RaisePropertyChanged("RBRMiniDigidashReplayStyleInfoTextUri");
            }
        }

        /// <summary>
        /// Follows the same order as the 2D race setter: store the style, notify the configuration,
        /// then refresh the dependent readme link and preview.
        /// </summary>
        public string RBRFullDigidashVRRaceStyle
        {
            get
            {
                return VELVETRAConfigData.Obj.RBRFullDigidashVRRaceStyle;
            }
            set
            {
                SetProperty(ref VELVETRAConfigData.Obj.RBRFullDigidashVRRaceStyle, value, nameof(RBRFullDigidashVRRaceStyle));
                VELVETRAConfigData.Obj.DigidashStyleOptionsChanged();
                RaisePropertyChanged(nameof(RBRFullDigidashVRRaceStyleInfoTextUri));
                RaisePropertyChanged(nameof(RBRFullDigidashVRRacePreviewImg));
            }
        }

        /// <summary>
        /// Computed on every read, which touches the disk. Setting the style raises a change for
        /// this property, so the bound preview follows the chosen style.
        /// </summary>
        public BitmapImage RBRFullDigidash2DRacePreviewImg
        {
            get
            {
                return GetDigidashPreviewImage(RBRFullDigidash2DRaceStyle);
            }
        }

        /// <summary>
        /// Same lookup as the 2D race preview, applied to the replay style; it is recomputed on
        /// each read.
        /// </summary>
        public BitmapImage RBRFullDigidashReplayPreviewImg
        {
            get
            {
                return GetDigidashPreviewImage(RBRFullDigidashReplayStyle);
            }
        }

        public BitmapImage RBRFullDigidashVRRacePreviewImg
        {
            get
            {
                return GetDigidashPreviewImage(RBRFullDigidashVRRaceStyle);
            }
        }

        /// <summary>
        /// Returns a plain file path or the empty string. Unlike RBRShowGaugesHUDRaceInfoTextUri,
        /// it adds no scheme prefix.
        /// </summary>
        public string RBRFullDigidash2DRaceStyleInfoTextUri
        {
            get
            {
                return GetDigidashReadmeFileName(RBRFullDigidash2DRaceStyle);
            }
        }

        public string RBRFullDigidashReplayStyleInfoTextUri
        {
            get
            {
                return GetDigidashReadmeFileName(RBRFullDigidashReplayStyle);
            }
        }

        public string RBRFullDigidashVRRaceStyleInfoTextUri
        {
            get
            {
                return GetDigidashReadmeFileName(RBRFullDigidashVRRaceStyle);
            }
        }

        /// <summary>
        /// Visible when at least one mini style is not "Disabled", and Collapsed only when both
        /// are. For example, race "Disabled" with replay "X" gives Visible. It is typed as object
        /// so the binding receives the Visibility value directly.
        /// </summary>
        public object RBRMiniDigidashWarningVisibility
        {
            get
            {
                return ((RBRMiniDigidashRaceStyle != "Disabled") || (RBRMiniDigidashReplayStyle != "Disabled"))
                    ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public bool RBRDigidash2DVRPositions
        {
            get
            {
                return VELVETRAConfigData.Obj.RBRDigidash2DVRPositions;
            }
            set
            {
                SetProperty(ref VELVETRAConfigData.Obj.RBRDigidash2DVRPositions, value, nameof(RBRDigidash2DVRPositions));
            }
        }

        public bool RBRDigidashHideUnlitWarningIcons
        {
            get
            {
                return VELVETRAConfigData.Obj.RBRDigidashHideUnlitWarningIcons;
            }
            set
            {
                SetProperty(ref VELVETRAConfigData.Obj.RBRDigidashHideUnlitWarningIcons, value, nameof(RBRDigidashHideUnlitWarningIcons));
            }
        }

        public ObservableCollection<string> RBRGaugerPluginStyleList
        {
            get
            {
                return VELVETRAConfigData.Obj.RBRGaugerPluginStyleList;
            }
        }

        /// <summary>
        /// Changing either Gauger style recomputes whether the plugin should be enabled. The result
        /// is true when the race or the replay style is not "Disabled".
        /// </summary>
        public string RBRGaugerPluginRaceStyle
        {
            get
            {
                return VELVETRAConfigData.Obj.RBRGaugerPluginRaceStyle;
            }
            set
            {
                // The plugin status is pushed only when SetProperty reports a real change. The
                // warning notification below is raised on every set.
                if (SetProperty(ref VELVETRAConfigData.Obj.RBRGaugerPluginRaceStyle, value, nameof(RBRGaugerPluginRaceStyle)))
                {
                    // The plugin name string "GaugerPlugin" is the key that
                    // SetEnableDisablePluginStatus receives.
                    VELVETRAConfigData.Obj.SetEnableDisablePluginStatus("GaugerPlugin",
                        VELVETRAConfigData.Obj.RBRGaugerPluginRaceStyle != "Disabled" ||
                        VELVETRAConfigData.Obj.RBRGaugerPluginReplayStyle != "Disabled");
                }

                RaisePropertyChanged(nameof(RBRGaugerPluginWarningVisibility));
            }
        }

        public string RBRGaugerPluginReplayStyle
        {
            get
            {
                return VELVETRAConfigData.Obj.RBRGaugerPluginReplayStyle;
            }
            set
            {
                if (SetProperty(ref VELVETRAConfigData.Obj.RBRGaugerPluginReplayStyle, value, nameof(RBRGaugerPluginReplayStyle)))
                {
                    VELVETRAConfigData.Obj.SetEnableDisablePluginStatus("GaugerPlugin",
                        VELVETRAConfigData.Obj.RBRGaugerPluginRaceStyle != "Disabled" ||
                        VELVETRAConfigData.Obj.RBRGaugerPluginReplayStyle != "Disabled");
                }

                RaisePropertyChanged(nameof(RBRGaugerPluginWarningVisibility));
            }
        }

        /// <summary>
        /// Collapsed when both Gauger styles are "Disabled", or when GaugerPlugin.dll exists in
        /// Plugins, either as is or with the ".disabled" suffix. It is Visible only when a style is
        /// active and neither file exists. For example, race "X" with no dll file present gives
        /// Visible. The check hits the disk on each read.
        /// </summary>
        public object RBRGaugerPluginWarningVisibility
        {
            get
            {
                return ((RBRGaugerPluginRaceStyle == "Disabled") && (RBRGaugerPluginReplayStyle == "Disabled")) ||
                    (File.Exists(VELVETRAConfigData.Obj.RBRRootPath + "\\Plugins\\GaugerPlugin.dll") ||
                    File.Exists(VELVETRAConfigData.Obj.RBRRootPath + "\\Plugins\\GaugerPlugin.dll.disabled"))
                    ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        public int RBRShowGaugesHUDRace
        {
            get { return VELVETRAConfigData.Obj.RBRShowGaugesHUDRace; }
            set { SetProperty(ref VELVETRAConfigData.Obj.RBRShowGaugesHUDRace, value, nameof(RBRShowGaugesHUDRace)); }
        }

        public int RBRShowGaugesHUDReplay
        {
            get { return VELVETRAConfigData.Obj.RBRShowGaugesHUDReplay; }
            set { SetProperty(ref VELVETRAConfigData.Obj.RBRShowGaugesHUDReplay, value, nameof(RBRShowGaugesHUDReplay)); }
        }

        public string RBRShowGaugesHUDRaceInfoTextUri
        {
            get
            {
                if (!File.Exists(VELVETRAConfigData.Obj.RBRRootPath + "\\Plugins\\RBRHUD\\README.md"))
                {
                    return string.Empty;
                }

                return "notepad:///" + VELVETRAConfigData.Obj.RBRRootPath + "\\Plugins\\RBRHUD\\README.md";
            }
        }



        /// <summary>
        /// The damage HUD style setters below only store the value. They trigger no plugin status
        /// change and no dependent notifications.
        /// </summary>
        public ObservableCollection<string> RBRDamageHUDStyleList
        {
            get
            {
                return VELVETRAConfigData.Obj.RBRDamageHUDStyleList;
            }
        }

        public string RBRDamageHUDRaceStyle
        {
            get
            {
                return VELVETRAConfigData.Obj.RBRDamageHUDRaceStyle;
            }
            set
            {
                SetProperty(ref VELVETRAConfigData.Obj.RBRDamageHUDRaceStyle, value, nameof(RBRDamageHUDRaceStyle));
            }
        }

        public string RBRDamageHUDReplayStyle
        {
            get
            {
                return VELVETRAConfigData.Obj.RBRDamageHUDReplayStyle;
            }
            set
            {
                SetProperty(ref VELVETRAConfigData.Obj.RBRDamageHUDReplayStyle, value, nameof(RBRDamageHUDReplayStyle));
            }
        }

        /// <summary>
        /// The tire HUD and in-game clock settings keep separate race and replay int values, passed
        /// through unchanged.
        /// </summary>
        public int RBRShowTireHUDRace
        {
            get { return VELVETRAConfigData.Obj.RBRShowTireHUDRace; }
            set { SetProperty(ref VELVETRAConfigData.Obj.RBRShowTireHUDRace, value, nameof(RBRShowTireHUDRace)); }
        }

        public int RBRShowTireHUDReplay
        {
            get { return VELVETRAConfigData.Obj.RBRShowTireHUDReplay; }
            set { SetProperty(ref VELVETRAConfigData.Obj.RBRShowTireHUDReplay, value, nameof(RBRShowTireHUDReplay)); }
        }

        public int RBRShowInGameRaceClock
        {
            get { return VELVETRAConfigData.Obj.RBRShowInGameRaceClock; }
            set { SetProperty(ref VELVETRAConfigData.Obj.RBRShowInGameRaceClock, value, nameof(RBRShowInGameRaceClock)); }
        }

        public int RBRShowInGameRaceClockReplay
        {
            get { return VELVETRAConfigData.Obj.RBRShowInGameRaceClockReplay; }
            set { SetProperty(ref VELVETRAConfigData.Obj.RBRShowInGameRaceClockReplay, value, nameof(RBRShowInGameRaceClockReplay)); }
        }

        /// <summary>
        /// The distance and temperature units are stored as int indexes, with no range check in
        /// this class.
        /// </summary>
        public int NGPDistanceUnitIdx
        {
            get { return VELVETRAConfigData.Obj.NGPDistanceUnitIdx; }
            set { SetProperty(ref VELVETRAConfigData.Obj.NGPDistanceUnitIdx, value, nameof(NGPDistanceUnitIdx)); }
        }

        public int NGPTemperatureUnitIdx
        {
            get { return VELVETRAConfigData.Obj.NGPTemperatureUnitIdx; }
            set { SetProperty(ref VELVETRAConfigData.Obj.NGPTemperatureUnitIdx, value, nameof(NGPTemperatureUnitIdx)); }
        }

        /// <summary>
        /// Raises a change only when the value actually differs, through SetProperty on the private
        /// field.
        /// </summary>
        public bool IsLoading
        {
            get { return _isLoading; }
            set { SetProperty(ref _isLoading, value, nameof(IsLoading)); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Repeat calls do nothing once AlreadyInitialized is true. Any exception in the guarded
        /// block is written through FileTools.DebugOutput rather than rethrown.
        /// </summary>
        public void Init()
        {
            if (!AlreadyInitialized)
            {
                try
                {
                    AlreadyInitialized = true;
                }
                catch (Exception ex)
                {
                    FileTools.DebugOutput("ERROR. CockpitDashboardView initialization error.", false);
                    FileTools.DebugOutput(ex.ToString(), false);
                }
            }
        }
        #endregion
    }
}
