/*
 * Exposes the screen and graphics settings page as bindable properties, each reading or writing a
 * field of the shared Obj configuration object by reference through SetProperty, so the stored
 * settings and the UI stay in step. Flag and visibility properties are computed on every read and
 * never stored; the setters that affect them raise change notifications for them by name. Quality
 * settings are coupled: choosing preset 0, 1 or 2 fills every quality field, and changing any
 * single quality field switches the preset to 3. The VR and triple-screen modes uncheck each
 * other's checkbox on the main window, refuse changes while the named game process runs, and
 * enable or disable their plugins. Init must run once to create the VR control mappings command.
 */
using AdonisUI.Controls;
using System.Collections.ObjectModel;
using System.Xml.Linq;
using System;
using System.Windows.Input;
using AlriRex.Framework;
using AlriRex.Translations;
using static AlriRex.VELVETRAConfigData;

namespace AlriRex.ViewModels
{
    class ScreenViewModel : Framework.ViewModel, IApplicationContentView
    {
        /// <summary>
        /// Page title for the navigation, looked up by key through Lang.T on every read, so it
        /// follows the current language.
        /// </summary>
        public string Name => Lang.T("Screen_Graphics");
        public ApplicationNavigationGroup Group => ApplicationNavigationGroup.Default;

        public string VRRacingLabel
        {
            get
            {
                // Built from two separately translated keys joined by one space, so each part can
                // be translated on its own.
                return Lang.T("Common.Virtual_Reality_ShortLabel") + " " + Lang.T("ScreenGraphics.Racing");
            }
        }

        #region Resolutions
        /// <summary>
        /// The Resolution list of RBR
        /// </summary>
        public ObservableCollection<string> RBRResolutionList
        {
            get
            {
                // Returns the collection held by Obj rather than a copy, so items added to or
                // removed from it there show up in bound lists without a change notification from
                // here.
                return Obj.RBRResolutionList;
            }
        }

        /// <summary>
        /// The DXVK anti-aliasing list
        /// </summary>
        public ObservableCollection<string> NGPDXVKAntiAliasingList
        {
            get
            {
                return Obj.NGPDXVKAntiAliasingList;
            }
        }

        /// <summary>
        /// Whether Custom resolution options should be visible in GUI
        /// </summary>
        /// <returns></returns>
        public bool IsCustomResolutionVisible
        {
            get
            {
                // The comparison is exact and case-sensitive, so only the literal "Custom" entry
                // shows the custom width and height fields.
                return Obj.RBRResolution == "Custom";
            }
        }

        /// <summary>
        /// Mode 0 hides every DXVK option; any positive mode shows them.
        /// </summary>
        public bool IsDXVKOptionsVisible
        {
            get
            {
                return Obj.NGPUseDXVKMode > 0;
            }
        }

        /// <summary>
        /// Only modes 1 and 2 show the driver version choice, so modes 3 and 4 show the other
        /// options but not this one.
        /// </summary>
        public bool IsDXVKVersionOptionsVisible
        {
            get
            {
                return (Obj.NGPUseDXVKMode >= 1 && Obj.NGPUseDXVKMode <= 2);
            }
        }

        /// <summary>
        /// Current RBR Resolution Item
        /// </summary>
        public string RBRResolution
        {
            get
            {
                return Obj.RBRResolution;
            }
            set
            {
                // The split runs only when the selection actually changed and is not "Custom".
                // Choosing "Custom" leaves RBRXRes and RBRYRes at the last preset values, which
                // then become the starting custom size.
                if (SetProperty(ref Obj.RBRResolution, value) && Obj.RBRResolution != "Custom")
                {
                    // Entries are expected to look like "1920x1080", which splits into "1920" and
                    // "1080". RemoveEmptyEntries drops blank parts, so "x1080" yields one part and
                    // the index into the second entry throws; a non-numeric part makes Int32.Parse
                    // throw FormatException.
                    string[] resolutionSplit = Obj.RBRResolution.Split(new char[] { 'x' }, StringSplitOptions.RemoveEmptyEntries);
                    // The explicit names make the notifications go to the RBRXRes and RBRYRes
                    // properties, so the custom size fields refresh even though they are written
                    // from this setter.
                    SetProperty(ref Obj.RBRXRes, Int32.Parse(resolutionSplit[0]), "RBRXRes");
                    SetProperty(ref Obj.RBRYRes, Int32.Parse(resolutionSplit[1]), "RBRYRes");
                }

                // Raised on every set, whether or not the value changed, because the visibility
                // depends only on the stored selection.
                RaisePropertyChanged("IsCustomResolutionVisible");
            }
        }

        /// <summary>
        /// Currenct RBR Custom X Resolution
        /// </summary>
        public int RBRXRes
        {
            get
            {
                return Obj.RBRXRes;
            }
            set
            {
                SetProperty(ref Obj.RBRXRes, value);
            }
        }

        /// <summary>
        /// Current RBR Custom Y Resolution
        /// </summary>
        public int RBRYRes
        {
            get
            {
                return Obj.RBRYRes;
            }
            set
            {
                SetProperty(ref Obj.RBRYRes, value);
            }
        }

        public int RBRFullscreenModeIdx
        {
            get
            {
                return Obj.RBRFullscreenModeIdx;
            }
            set
            {
                SetProperty(ref Obj.RBRFullscreenModeIdx, value);
            }
        }

        public int NGPUseDXVKMode
        {
            get
            {
                return Obj.NGPUseDXVKMode;
            }
            set
            {
                // The three dependent flags are raised even when the mode did not change; they are
                // cheap to recompute.
                SetProperty(ref Obj.NGPUseDXVKMode, value);

                RaisePropertyChanged("IsDXVKOptionsVisible");
                RaisePropertyChanged("IsDXVKVersionOptionsVisible");
                RaisePropertyChanged("DgVWarningVisibility");
            }
        }

        public object DgVWarningVisibility
        {
            get
            {
                // Warning shows for modes 3 and 4 only. With mode 3, IsDXVKOptionsVisible is true,
                // IsDXVKVersionOptionsVisible is false and this is Visible.
                return NGPUseDXVKMode is 3 or 4 ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            }
        }

        public string NGPDXVKAntiAliasing
        {
            get
            {
                return Obj.NGPDXVKAntiAliasing;
            }
            set
            {
                SetProperty(ref Obj.NGPDXVKAntiAliasing, value);
            }
        }

        public string NGPDXVKAntiAliasingVR
        {
            get
            {
                return Obj.NGPDXVKAntiAliasingVR;
            }
            set
            {
                SetProperty(ref Obj.NGPDXVKAntiAliasingVR, value);
            }
        }

        public int NGPDXVKDriverVersion
        {
            get
            {
                return Obj.NGPDXVKDriverVersion;
            }
            set
            {
                SetProperty(ref Obj.NGPDXVKDriverVersion, value);
            }
        }

        public int NGPRBRWindowPositionIdx
        {
            get
            {
                return Obj.NGPRBRWindowPositionIdx;
            }
            set
            {
                SetProperty(ref Obj.NGPRBRWindowPositionIdx, value);
            }
        }

        public int NGPRBRF11ScreenshotModeIdx
        {
            get
            {
                return Obj.NGPRBRF11ScreenshotModeIdx;
            }
            set
            {
                SetProperty(ref Obj.NGPRBRF11ScreenshotModeIdx, value);
            }
        }

        public bool FIXVSync
        {
            get
            {
                return Obj.FIXVSyncActive;
            }
            set
            {
                SetProperty(ref Obj.FIXVSyncActive, value);
            }
        }

        public bool RBRShowFPS
        {
            get
            {
                return Obj.RBRShowFPS;
            }
            set
            {
                SetProperty(ref Obj.RBRShowFPS, value);
            }
        }

        public bool RBRUseTrackIR
        {
            get
            {
                return Obj.RBRUseTrackIR;
            }
            set
            {
                SetProperty(ref Obj.RBRUseTrackIR, value);
            }
        }

        public int NGPTrackIRViewRangeUpscale
        {
            get
            {
                return Obj.NGPTrackIRViewRangeUpscale;
            }
            set
            {
                SetProperty(ref Obj.NGPTrackIRViewRangeUpscale, value);
            }
        }

        public bool VRUseVirtualReality
        {
            get
            {
                return Obj.VRUseVirtualReality;
            }
            set
            {
                // While the named process is running the change is refused with an error box and
                // nothing is stored, so the VR flag, the plugin states and the checkboxes keep
                // their old values.
                if (HelperFunctions.IsProcessRunning(@"richardburnsrally_sse"))
                {
                    MessageBox.Show(Lang.T("ErrorMsg_VRModeChange_RBRRunning"), "RBR Virtual Reality", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // The follow-up work below runs only when the stored flag really changed.
                if (SetProperty(ref Obj.VRUseVirtualReality, value))
                {
                    // Obj is told about the change so it can update dependent dashboard style
                    // options and VR state.
                    Obj.DigidashStyleOptionsChanged();
                    Obj.VRModeChanged();

                    // The checkbox is looked up by name on the main window; if no element with
                    // that name exists or it is not a CheckBox, the sync is skipped.
                    if (System.Windows.Application.Current.MainWindow.FindName("CheckBoxVRUseVirtualReality") is System.Windows.Controls.CheckBox vrUseVirtualReality)
                    {
                        vrUseVirtualReality.IsChecked = value;
                    }

                    // Turning VR on unchecks the triple-screen checkbox, so the UI never shows
                    // both modes selected. Turning VR off leaves that checkbox alone.
                    if (value && System.Windows.Application.Current.MainWindow.FindName("CheckBoxUseTriples") is System.Windows.Controls.CheckBox cbUseTriples)
                    {
                        cbUseTriples.IsChecked = false;
                    }

                    // These flags all depend on VRUseVirtualReality, so each is raised to refresh
                    // the bound controls. RBRFullscreenModeIdx is raised as well so its control
                    // reloads the stored value.
                    RaisePropertyChanged("RBRRenderQualityWarningVisibility");
                    RaisePropertyChanged("RBRFullscreenModeIdx");
                    RaisePropertyChanged("VRUseVirtualRealityRBRVR");
                    RaisePropertyChanged("VRUseVirtualRealityOpenRBRVR");
                    RaisePropertyChanged("VRUseVirtualRealityPluginType");
                    RaisePropertyChanged("VRShowFoveatedRenderingButton");
                }

                // The two plugin calls run on every accepted set, changed or not. With VR on,
                // plugin type 0 enables RBRvrConfig and any other type enables OpenRBRVR, so
                // exactly one is enabled; with VR off both are disabled.
                Obj.SetEnableDisablePluginStatus("RBRvrConfig", Obj.VRUseVirtualReality && Obj.VRPluginType == 0);
                Obj.SetEnableDisablePluginStatus("OpenRBRVR", Obj.VRUseVirtualReality && Obj.VRPluginType != 0);
            }
        }

        public bool NGPCockpitOverrideVRFOV
        {
            get
            {
                return Obj.NGPCockpitOverrideVRFOV;
            }
            set
            {
                SetProperty(ref Obj.NGPCockpitOverrideVRFOV, value);
            }
        }


        public float NGPCockpitOverrideVRFOVValue
        {
            get
            {
                return Obj.NGPCockpitOverrideVRFOVValue;
            }
            set
            {
                SetProperty(ref Obj.NGPCockpitOverrideVRFOVValue, value);
            }
        }

        /// <summary>
        /// True only with VR on and plugin type 0; it is the complement of
        /// VRUseVirtualRealityOpenRBRVR while VR is on.
        /// </summary>
        public bool VRUseVirtualRealityRBRVR
        {
            get
            {
                return Obj.VRUseVirtualReality && Obj.VRPluginType == 0;
            }
        }

        public bool VRUseVirtualRealityOpenRBRVR
        {
            get
            {
                return Obj.VRUseVirtualReality && Obj.VRPluginType != 0;
            }
        }

        /// <summary>
        /// The plugin type choice shows only when VR is on and Obj reports the OpenRBRVR plugin as
        /// present.
        /// </summary>
        public bool VRUseVirtualRealityPluginType
        {
            get
            {
                return Obj.VRUseVirtualReality && Obj.PluginExists("OpenRBRVR");
            }
        }

        /// <summary>
        /// Reads the VRPluginType property rather than the field; both return Obj.VRPluginType.
        /// Only plugin type 2 with VR on shows the button.
        /// </summary>
        public bool VRShowFoveatedRenderingButton
        {
            get
            {
                return Obj.VRUseVirtualReality && VRPluginType == 2;
            }
        }

        public bool VRAutoDisableGaugerPlugin
        {
            get
            {
                return Obj.VRAutoDisableGaugerPlugin;
            }
            set
            {
                SetProperty(ref Obj.VRAutoDisableGaugerPlugin, value);
            }
        }

        public bool VRDisableCamShake
        {
            get
            {
                return Obj.VRDisableCamShake;
            }
            set
            {
                SetProperty(ref Obj.VRDisableCamShake, value);
            }
        }

        public float VRRenderScale
        {
            get
            {
                return Obj.VRRenderScale;
            }
            set
            {
                SetProperty(ref Obj.VRRenderScale, value);
            }
        }

        public bool VRLockToHorizonRoll
        {
            get
            {
                return Obj.VRLockToHorizonRoll;
            }
            set
            {
                SetProperty(ref Obj.VRLockToHorizonRoll, value);
            }
        }

        public bool VRLockToHorizonPitch
        {
            get
            {
                return Obj.VRLockToHorizonPitch;
            }
            set
            {
                SetProperty(ref Obj.VRLockToHorizonPitch, value);
            }
        }

        public float VRSuperSampling
        {
            get
            {
                return Obj.VRSuperSampling;
            }
            set
            {
                SetProperty(ref Obj.VRSuperSampling, value);
            }
        }

        public bool VRDrawDesktopWindow
        {
            get
            {
                return Obj.VRDrawDesktopWindow;
            }
            set
            {
                SetProperty(ref Obj.VRDrawDesktopWindow, value);
            }
        }

        public bool VROverrideResolution
        {
            get
            {
                return Obj.VROverrideResolution;
            }
            set
            {
                SetProperty(ref Obj.VROverrideResolution, value);
            }
        }

        public bool VRFoveatedRendering
        {
            get
            {
                return Obj.VRFoveatedRendering;
            }
            set
            {
                SetProperty(ref Obj.VRFoveatedRendering, value);
            }
        }

        /// <summary>
        /// Shows the VR control mappings window as a dialog of the main window.
        /// </summary>
        public ICommand ShowVRControlMappingsCommand { get; private set; }

        /// <summary>
        /// Fixed address for the foveated rendering info link; it reads no settings.
        /// </summary>
        public string VRFoveatedRenderingInfoUri
        {
            get
            {
                return "https://github.com/mbucchia/Quad-Views-Foveated/wiki/What-is-Quad-Views-rendering%3F";
            }
        }

        public int VRPluginType
        {
            get
            {
                return Obj.VRPluginType;
            }
            set
            {
                // Dependent flags are raised only when the type actually changed.
                if (SetProperty(ref Obj.VRPluginType, value))
                {
                    RaisePropertyChanged("VRUseVirtualRealityRBRVR");
                    RaisePropertyChanged("VRUseVirtualRealityOpenRBRVR");
                    RaisePropertyChanged("VRShowFoveatedRenderingButton");


                    // The config link is built from the plugin type, so it must be rebuilt when
                    // the type changes.
                    RaisePropertyChanged("ConfigFileTextUri");

                    if (value >= 1)
                    {
                        // Writes the field directly instead of going through the
                        // RBRCubicEnvironmentMapsVRIdx setter, so the quality preset is not
                        // switched to 3. That setter would also force 0 for these plugin types.
                        SetProperty(ref Obj.RBRCubicEnvironmentMapsVRIdx, 0, "VRPluginType");
                        RaisePropertyChanged("RBRCubicEnvironmentMapsVRIdx");
                    }
                }
            }
        }

        public bool TriplesEnabled
        {
            get
            {
                return Obj.TriplesEnabled;
            }
            set
            {
                // Same guard as the VR setter: while the named process runs nothing is stored and
                // nothing below runs.
                if (HelperFunctions.IsProcessRunning(@"richardburnsrally_sse"))
                {
                    MessageBox.Show(Lang.T("ErrorMsg_VRModeChange_RBRRunning"), "RBR Virtual Reality", MessageBoxButton.OK, MessageBoxImage.Error);

                    return;
                }

                if (SetProperty(ref Obj.TriplesEnabled, value))
                {
                    // Keeps the named checkbox in step with the stored value when the change comes
                    // from elsewhere; it is skipped if no such checkbox exists.
                    if (System.Windows.Application.Current.MainWindow.FindName("CheckBoxUseTriples") is System.Windows.Controls.CheckBox cbUseTriples)
                    {
                        cbUseTriples.IsChecked = value;
                    }

                    // Turning triples on unchecks the VR checkbox; turning it off leaves VR alone.
                    if (value && System.Windows.Application.Current.MainWindow.FindName("CheckBoxVRUseVirtualReality") is System.Windows.Controls.CheckBox cbVRUseVirtualReality)
                    {
                        cbVRUseVirtualReality.IsChecked = false;
                    }
                }

                // Plugin status follows the stored flag, not the incoming value, so it reflects
                // what was actually saved.
                Obj.SetEnableDisablePluginStatus("openRBRTriples", Obj.TriplesEnabled);

                // This branch runs on every accepted set, even when the flag did not change.
                if (value)
                {
                    // The current cube map index is saved before it is forced to 0, so turning
                    // triples off can restore it. For example, index 1 is saved as previous and
                    // becomes 0. The fields are written directly, so the preset is not switched to
                    // 3.
                    SetProperty(ref Obj.RBRCubicEnvironmentMapsIdxPrevious, Obj.RBRCubicEnvironmentMapsIdx);
                    SetProperty(ref Obj.RBRCubicEnvironmentMapsIdx, 0);
                    RaisePropertyChanged("RBRCubicEnvironmentMapsIdx");
                }
                else
                {
                    // Puts back the index saved when triples was turned on, for example 1 again
                    // after the example above.
                    SetProperty(ref Obj.RBRCubicEnvironmentMapsIdx, Obj.RBRCubicEnvironmentMapsIdxPrevious);
                    RaisePropertyChanged("RBRCubicEnvironmentMapsIdx");
                }

                // Both flags are derived from TriplesEnabled, so they are refreshed after every
                // accepted set.
                RaisePropertyChanged("TriplesNotEnabled");
                RaisePropertyChanged("TriplesSurroundCheckboxVisible");
            }
        }

        /// <summary>
        /// Inverse of TriplesEnabled, for bindings that need the opposite state.
        /// </summary>
        public bool TriplesNotEnabled
        {
            get
            {
                return !TriplesEnabled;
            }
        }

        /// <summary>
        /// Shown only when triples is on and the TriplesNVIDIASurround flag is set. Both setters
        /// raise it.
        /// </summary>
        public bool TriplesSurroundCheckboxVisible
        {
            get
            {
                return TriplesEnabled && TriplesNVIDIASurround;
            }
        }

        public bool TriplesNVIDIASurround
        {
            get
            {
                return Obj.TriplesNVIDIASurround;
            }
            set
            {
                // Raised even when the value did not change, because the result also depends on
                // TriplesEnabled.
                SetProperty(ref Obj.TriplesNVIDIASurround, value);
                RaisePropertyChanged("TriplesSurroundCheckboxVisible");
            }
        }

        public int TriplesBezelSize
        {
            get
            {
                return Obj.TriplesBezelSize;
            }
            set
            {
                SetProperty(ref Obj.TriplesBezelSize, value);
            }
        }

        public int TriplesLeftXRes
        {
            get
            {
                return Obj.TriplesLeftXRes;
            }
            set
            {
                SetProperty(ref Obj.TriplesLeftXRes, value);
            }
        }

        public int TriplesLeftYRes
        {
            get
            {
                return Obj.TriplesLeftYRes;
            }
            set
            {
                SetProperty(ref Obj.TriplesLeftYRes, value);
            }
        }

        public int TriplesCenterXRes
        {
            get
            {
                return Obj.TriplesCenterXRes;
            }
            set
            {
                SetProperty(ref Obj.TriplesCenterXRes, value);
            }
        }

        public int TriplesCenterYRes
        {
            get
            {
                return Obj.TriplesCenterYRes;
            }
            set
            {
                SetProperty(ref Obj.TriplesCenterYRes, value);
            }
        }

        public int TriplesRightXRes
        {
            get
            {
                return Obj.TriplesRightXRes;
            }
            set
            {
                SetProperty(ref Obj.TriplesRightXRes, value);
            }
        }

        public int TriplesRightYRes
        {
            get
            {
                return Obj.TriplesRightYRes;
            }
            set
            {
                SetProperty(ref Obj.TriplesRightYRes, value);
            }
        }

        /// <summary>
        /// Built on every read from the plugin type and the game root path. Returns a file URI, or
        /// the empty or null result of GetPluginConfigFilePath unchanged when no config file path
        /// is found.
        /// </summary>
        public string ConfigFileTextUri
        {
            get
            {
                // Type 0 uses the RBRvrConfig plugin name; any other type uses openRBRVR, matching
                // the plugin split in the VR setter.
                string configPluginName = VRPluginType == 0 ? "RBRvrConfig" : "openRBRVR";
                // The plugin folder is joined with backslashes under the root. For example, root
                // D:\R with type 1 gives D:\R\Plugins\openRBRVR.
                string configFilePath = CheckBoxListItem.GetPluginConfigFilePath(configPluginName, Obj.RBRRootPath + "\\Plugins\\" + configPluginName, Obj.RBRRootPath);

                if (!String.IsNullOrEmpty(configFilePath))
                {
                    configFilePath = "file:///" + configFilePath;
                }

                return configFilePath;
            }
        }


        public int VRXRes
        {
            get
            {
                return Obj.VRXRes;
            }
            set
            {
                SetProperty(ref Obj.VRXRes, value);
            }
        }

        public int VRYRes
        {
            get
            {
                return Obj.VRYRes;
            }
            set
            {
                SetProperty(ref Obj.VRYRes, value);
            }
        }

        /// <summary>
        /// Setting this to 0, 1 or 2 applies a full preset through the individual quality setters.
        /// Those setters set this property to 3, which re-enters this setter with 3, stores 3 and
        /// applies nothing. For example, choosing 1 stores 1, the branch for 1 runs, each setter
        /// stores 3, and the final store puts 1 back.
        /// </summary>
        public int RBRPresetQualityIdx
        {
            get
            {
                return Obj.RBRPresetQualityIdx;
            }
            set
            {
                SetProperty(ref Obj.RBRPresetQualityIdx, value);

                // Presets 0 to 2 fill every quality setting. Each property setter used here sets
                // this preset to 3 (custom), so the chosen preset is stored again after them. Any
                // other value, including 3, leaves the individual settings alone.
                if (RBRPresetQualityIdx == 0)
                {
                    RBRCubicEnvironmentMapsIdx = 0;
                    RBRCubicEnvironmentMapsReplayIdx = 0;
                    RBRParticleQualityIdx = 0;
                    RBRParticleQualityReplayIdx = 1;
                    RBRRenderQualityIdx = 1;
                    RBRRenderQualityReplayIdx = 1;
                    RBRBTBRenderQualityIdx = 0;
                    RBRBTBRenderQualityReplayIdx = 1;
                    RBRRenderCarShadows = false;
                    RBRRenderCarShadowsReplay = false;

                    // The VR values are copied from the stored values read back through the
                    // getters, so any forcing is passed on. With triples on, the cube map index
                    // becomes 0 whatever the preset asks for, and the VR copy also gets 0.
                    RBRCubicEnvironmentMapsVRIdx = RBRCubicEnvironmentMapsIdx;
                    RBRParticleQualityVRIdx = RBRParticleQualityIdx;
                    RBRRenderQualityVRIdx = RBRRenderQualityIdx;
                    RBRBTBRenderQualityVRIdx = RBRBTBRenderQualityIdx;
                    RBRRenderCarShadowsVR = RBRRenderCarShadows;

                }
                else if (RBRPresetQualityIdx == 1)
                {
                    RBRCubicEnvironmentMapsIdx = 0;
                    RBRCubicEnvironmentMapsReplayIdx = 1;
                    RBRParticleQualityIdx = 2;
                    RBRParticleQualityReplayIdx = 2;
                    RBRRenderQualityIdx = 2;
                    RBRRenderQualityReplayIdx = 2;
                    RBRBTBRenderQualityIdx = 1;
                    RBRBTBRenderQualityReplayIdx = 1;
                    RBRRenderCarShadows = false;
                    RBRRenderCarShadowsReplay = true;

                    RBRCubicEnvironmentMapsVRIdx = RBRCubicEnvironmentMapsIdx;
                    RBRParticleQualityVRIdx = RBRParticleQualityIdx;
                    RBRRenderQualityVRIdx = RBRRenderQualityIdx;
                    RBRBTBRenderQualityVRIdx = RBRBTBRenderQualityIdx;
                    RBRRenderCarShadowsVR = RBRRenderCarShadows;
                }
                else if (RBRPresetQualityIdx == 2)
                {
                    RBRCubicEnvironmentMapsIdx = 1;
                    RBRCubicEnvironmentMapsReplayIdx = 1;
                    RBRParticleQualityIdx = 2;
                    RBRParticleQualityReplayIdx = 2;
                    RBRRenderQualityIdx = 2;
                    RBRRenderQualityReplayIdx = 2;
                    RBRBTBRenderQualityIdx = 1;
                    RBRBTBRenderQualityReplayIdx = 1;
                    RBRRenderCarShadows = true;
                    RBRRenderCarShadowsReplay = true;

                    RBRCubicEnvironmentMapsVRIdx = RBRCubicEnvironmentMapsIdx;
                    RBRParticleQualityVRIdx = RBRParticleQualityIdx;
                    RBRRenderQualityVRIdx = RBRRenderQualityIdx;
                    RBRBTBRenderQualityVRIdx = RBRBTBRenderQualityIdx;
                    RBRRenderCarShadowsVR = RBRRenderCarShadows;
                }

                // Needed because every setter call in the branches above left the stored preset at
                // 3.
                SetProperty(ref Obj.RBRPresetQualityIdx, value);
                // Raised even for preset 3, because the quality fields may have changed.
                RaisePropertyChanged("RBRRenderQualityWarningVisibility");
            }
        }

        public int RBRCubicEnvironmentMapsIdx
        {
            get
            {
                return Obj.RBRCubicEnvironmentMapsIdx;
            }
            set
            {
                // With triples on, any requested value is stored as 0, so the UI cannot pick cube
                // maps in that mode.
                SetProperty(ref Obj.RBRCubicEnvironmentMapsIdx, Obj.TriplesEnabled ? 0 : value);
                // Any manual change marks the quality settings as custom; this re-enters the
                // preset setter with 3, which changes no fields.
                RBRPresetQualityIdx = 3;
            }
        }

        public int RBRCubicEnvironmentMapsReplayIdx
        {
            get
            {
                return Obj.RBRCubicEnvironmentMapsReplayIdx;
            }
            set
            {
                SetProperty(ref Obj.RBRCubicEnvironmentMapsReplayIdx, value);
                RBRPresetQualityIdx = 3;
            }
        }

        public int RBRCubicEnvironmentMapsVRIdx
        {
            get
            {
                return Obj.RBRCubicEnvironmentMapsVRIdx;
            }
            set
            {
                // Every plugin type other than 0 forces 0, the same rule the VRPluginType setter
                // applies when the type changes.
                SetProperty(ref Obj.RBRCubicEnvironmentMapsVRIdx, VRPluginType >= 1 ? 0 : value);
                RBRPresetQualityIdx = 3;
            }
        }

        public int RBRRenderQualityIdx
        {
            get
            {
                return Obj.RBRRenderQualityIdx;
            }
            set
            {
                SetProperty(ref Obj.RBRRenderQualityIdx, value);
                RBRPresetQualityIdx = 3;
                // The warning depends on this index, so it is refreshed after each change.
                RaisePropertyChanged("RBRRenderQualityWarningVisibility");
            }
        }

        public int RBRRenderQualityReplayIdx
        {
            get
            {
                return Obj.RBRRenderQualityReplayIdx;
            }
            set
            {
                SetProperty(ref Obj.RBRRenderQualityReplayIdx, value);
                RBRPresetQualityIdx = 3;
                RaisePropertyChanged("RBRRenderQualityWarningVisibility");
            }
        }

        public int RBRRenderQualityVRIdx
        {
            get
            {
                return Obj.RBRRenderQualityVRIdx;
            }
            set
            {
                SetProperty(ref Obj.RBRRenderQualityVRIdx, value);
                RBRPresetQualityIdx = 3;
                RaisePropertyChanged("RBRRenderQualityWarningVisibility");
            }
        }

        /// <summary>
        /// Visible when the replay render quality is 0, or when the quality for the active mode (VR
        /// or not) is 0. For example, VR on, RBRRenderQualityIdx 0, RBRRenderQualityVRIdx 2 and
        /// replay 1 gives Collapsed, because the non-VR index is ignored while VR is on.
        /// </summary>
        public object RBRRenderQualityWarningVisibility
        {
            get
            {
                return RBRRenderQualityReplayIdx is 0 || (!VRUseVirtualReality && RBRRenderQualityIdx is 0) || (VRUseVirtualReality && RBRRenderQualityVRIdx is 0) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            }
        }

        public int RBRBTBRenderQualityIdx
        {
            get
            {
                return Obj.RBRBTBRenderQualityIdx;
            }
            set
            {
                SetProperty(ref Obj.RBRBTBRenderQualityIdx, value);
                RBRPresetQualityIdx = 3;
            }
        }

        public int RBRBTBRenderQualityReplayIdx
        {
            get
            {
                return Obj.RBRBTBRenderQualityReplayIdx;
            }
            set
            {
                SetProperty(ref Obj.RBRBTBRenderQualityReplayIdx, value);
                RBRPresetQualityIdx = 3;
            }
        }

        public int RBRBTBRenderQualityVRIdx
        {
            get
            {
                return Obj.RBRBTBRenderQualityVRIdx;
            }
            set
            {
                SetProperty(ref Obj.RBRBTBRenderQualityVRIdx, value);
                RBRPresetQualityIdx = 3;
            }
        }

        public int RBRParticleQualityIdx
        {
            get
            {
                return Obj.RBRParticleQualityIdx;
            }
            set
            {
                SetProperty(ref Obj.RBRParticleQualityIdx, value);
                RBRPresetQualityIdx = 3;
            }
        }

        public int RBRParticleQualityReplayIdx
        {
            get
            {
                return Obj.RBRParticleQualityReplayIdx;
            }
            set
            {
                SetProperty(ref Obj.RBRParticleQualityReplayIdx, value);
                RBRPresetQualityIdx = 3;
            }
        }

        public int RBRParticleQualityVRIdx
        {
            get
            {
                return Obj.RBRParticleQualityVRIdx;
            }
            set
            {
                SetProperty(ref Obj.RBRParticleQualityVRIdx, value);
                RBRPresetQualityIdx = 3;
            }
        }

        public bool RBRRenderCarShadows
        {
            get
            {
                return Obj.RBRRenderCarShadows;
            }
            set
            {
                SetProperty(ref Obj.RBRRenderCarShadows, value);
                RBRPresetQualityIdx = 3;
            }
        }

        public bool RBRRenderCarShadowsReplay
        {
            get
            {
                return Obj.RBRRenderCarShadowsReplay;
            }
            set
            {
                SetProperty(ref Obj.RBRRenderCarShadowsReplay, value);
                RBRPresetQualityIdx = 3;
            }
        }

        public bool RBRRenderCarShadowsVR
        {
            get
            {
                return Obj.RBRRenderCarShadowsVR;
            }
            set
            {
                SetProperty(ref Obj.RBRRenderCarShadowsVR, value);
                RBRPresetQualityIdx = 3;
            }
        }

        /// <summary>
        /// Whether to Build 3D Particle Effects on Race Mode Replay
        /// </summary>
        public bool NGPShowParticleEffectsOnRaceMode
        {
            get
            {
                return Obj.NGPShowParticleEffectsOnRaceMode;
            }
            set
            {
                SetProperty(ref Obj.NGPShowParticleEffectsOnRaceMode, value);
            }
        }

        public double NGPRenderUpscale
        {
            get
            {
                return Obj.NGPRenderUpscale;
            }
            set
            {
                SetProperty(ref Obj.NGPRenderUpscale, value);
            }
        }

        /// <summary>
        /// Backing field for IsLoading; unlike the other settings it is not stored in Obj.
        /// </summary>
        private bool _isLoading;
        public bool IsLoading
        {
            get
            {
                return _isLoading;
            }
            set
            {
                SetProperty(ref _isLoading, value);
            }
        }

        /// <summary>
        /// Until Init succeeds, ShowVRControlMappingsCommand stays null. AlreadyInitialized is set
        /// only after the command is created, so a failed attempt leaves it false and the next call
        /// tries again.
        /// </summary>
        public void Init()
        {
            // AlreadyInitialized is set once and never cleared here, so later calls do nothing.
            // An exception is only written to the debug output.
            if (!AlreadyInitialized)  // Needs to be like this, because it needs to be shown somewhere at startup, else the actual rendering is delayed until the screen comes up
            {
                try
                {
                    // The command ignores its parameter. Owner is set before ShowDialog so the
                    // window opens modal over the main window, and the command returns only after
                    // the window closes.
                    ShowVRControlMappingsCommand = DelegatedCommand.With((object _) =>
                    {
                        // OK in the window saves the mappings, Cancel reads them back.
                        ControlMappingsWindow controlMappingsWindow = new ControlMappingsWindow();
                        controlMappingsWindow.Owner = System.Windows.Application.Current.MainWindow;
                        controlMappingsWindow.ShowDialog();
                    });

                   AlreadyInitialized = true;
                }
                catch (Exception e)
                {
                    FileTools.DebugOutput("ERROR. ScreenView initialization error.");
                    FileTools.DebugOutput(e.ToString());
                }
            }
        }

        #endregion
    }
}
