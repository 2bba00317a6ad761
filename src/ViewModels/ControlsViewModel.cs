/*
 * Presents the controller and force-feedback settings page as bindable properties that read and
 * write fields of the shared VELVETRAConfigData.Obj directly, so the config object holds the state
 * and this view model holds almost none. Most setters pass the config field by ref to SetProperty.
 * A few values are derived from those fields and are re-raised by hand when a source setter
 * reports a change: the visibility flags, the parallel-thread switches and the registry-fix model
 * selection. Init must run before the command properties are used: it builds, once, the commands
 * that start the external controller config tool or call RegistryModifier with the selected model.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Windows.Input;
using AdonisUI.Controls;
using AlriRex.Framework;
using AlriRex.Translations;
using IniParser;
using MessageBox = AdonisUI.Controls.MessageBox;


namespace AlriRex.ViewModels
{
    internal class ControlsViewModel : ViewModel, IApplicationContentView
    {
        /// <summary>
        /// Lang.T is called on every read rather than cached.
        /// </summary>
        public string Name => Lang.T("Controls");
        public ApplicationNavigationGroup Group => ApplicationNavigationGroup.Default;

        /// <summary>
        /// Backing field for IsLoading; unlike the settings below it lives only in this instance
        /// and is never written to the config object.
        /// </summary>
        bool _isLoading = false;

        #region ApplicationSettings Data

        /// <summary>
        /// Pass-through pattern used by most properties in this region: the getter reads
        /// VELVETRAConfigData.Obj and the setter hands SetProperty a ref to the very same config
        /// field, so there is no local copy to keep in sync.
        /// </summary>
        public bool RBRControlThrottleInverted
        {
            get => VELVETRAConfigData.Obj.RBRControlThrottleInverted;
            set => SetProperty(ref VELVETRAConfigData.Obj.RBRControlThrottleInverted, value, nameof(RBRControlThrottleInverted));
        }

        public bool RBRControlBrakeInverted
        {
            get => VELVETRAConfigData.Obj.RBRControlBrakeInverted;
            set => SetProperty(ref VELVETRAConfigData.Obj.RBRControlBrakeInverted, value, nameof(RBRControlBrakeInverted));
        }
        public bool RBRControlClutchInverted
        {
            get => VELVETRAConfigData.Obj.RBRControlClutchInverted;
            set => SetProperty(ref VELVETRAConfigData.Obj.RBRControlClutchInverted, value, nameof(RBRControlClutchInverted));
        }
        public bool RBRControlHandbrakeInverted
        {
            get => VELVETRAConfigData.Obj.RBRControlHandbrakeInverted;
            set => SetProperty(ref VELVETRAConfigData.Obj.RBRControlHandbrakeInverted, value, nameof(RBRControlHandbrakeInverted));
        }

        public bool NGPSplitXInputTriggers
        {
            get => VELVETRAConfigData.Obj.NGPSplitXInputTriggers;
            set => SetProperty(ref VELVETRAConfigData.Obj.NGPSplitXInputTriggers, value, nameof(NGPSplitXInputTriggers));
        }

        /// <summary>
        /// Derived from RBRUseFFB and IsAdvancedMode; the RBRUseFFB setter re-raises it, but a
        /// change of IsAdvancedMode is not raised from this class.
        /// </summary>
        public bool RBRUseFFBVisibility => RBRUseFFB && VELVETRAConfigData.Obj.IsAdvancedMode;
        public bool RBRUseFFB
        {
            get => VELVETRAConfigData.Obj.RBRUseFFB;
            set 
            { 
                // Only when SetProperty reports a real change are the two dependent read-only
                // properties re-raised, so their bindings re-evaluate against the new value.
                if(SetProperty(ref VELVETRAConfigData.Obj.RBRUseFFB, value, nameof(RBRUseFFB))) 
                {
                    RaisePropertyChanged(nameof(RBRUseFFBVisibility));
                    RaisePropertyChanged(nameof(ShowAdaptiveFFBOptions));
                }
            }
        }
        /// <summary>
        /// True only for an NGP version strictly between 0 and 770, e.g. 769 shows the options
        /// while 0 (unknown) and 770 hide them. RBRUseFFB raises it when it changes; advanced mode
        /// and version changes do not raise it from here.
        /// </summary>
        public bool ShowAdaptiveFFBOptions => VELVETRAConfigData.Obj.IsAdvancedMode && VELVETRAConfigData.Obj.RBRUseFFB && VELVETRAConfigData.Obj.NGPVersion > 0 && VELVETRAConfigData.Obj.NGPVersion < 770;
        public bool FIXAdaptiveFFB
        {
            get => VELVETRAConfigData.Obj.FIXAdaptiveFFB;
            set => SetProperty(ref VELVETRAConfigData.Obj.FIXAdaptiveFFB, value, nameof(FIXAdaptiveFFB));
        }
        public int FIXAdaptiveFFBBufferCycles
        {
            get => VELVETRAConfigData.Obj.FIXAdaptiveFFBBufferCycles;
            set => SetProperty(ref VELVETRAConfigData.Obj.FIXAdaptiveFFBBufferCycles, value, nameof(FIXAdaptiveFFBBufferCycles));
        }
        public int FIXAdaptiveFFBMinFPS
        {
            get => VELVETRAConfigData.Obj.FIXAdaptiveFFBMinFPS;
            set => SetProperty(ref VELVETRAConfigData.Obj.FIXAdaptiveFFBMinFPS, value, nameof(FIXAdaptiveFFBMinFPS));
        }
        public float FIXFFBDeadzone
        {
            get => VELVETRAConfigData.Obj.FIXFFBDeadzone;
            set => SetProperty(ref VELVETRAConfigData.Obj.FIXFFBDeadzone, value, nameof(FIXFFBDeadzone));
        }
        public float FIXFFBDeadzoneThreshold
        {
            get => VELVETRAConfigData.Obj.FIXFFBDeadzoneThreshold;
            set => SetProperty(ref VELVETRAConfigData.Obj.FIXFFBDeadzoneThreshold, value, nameof(FIXFFBDeadzoneThreshold));
        }
        public int NGPInputRate
        {
            get => VELVETRAConfigData.Obj.NGPInputRate;
            set => SetProperty(ref VELVETRAConfigData.Obj.NGPInputRate, value, nameof(NGPInputRate));
        }
        public int NGPFFBRate
        {
            get => VELVETRAConfigData.Obj.NGPFFBRate;
            set =>SetProperty(ref VELVETRAConfigData.Obj.NGPFFBRate, value, nameof(NGPFFBRate));
        }
        /// <summary>
        /// Presents the input rate as an on/off switch: any rate above 0 reads as on, so rates of
        /// 250 and 1000 both show true and 0 shows false.
        /// </summary>
        public bool NGPInputRateParallelThread
        {
            get => VELVETRAConfigData.Obj.NGPInputRate > 0;
            set 
            { 
                // && binds tighter than ||, so this reads (turn on while rate <= 0) or (turn off
                // while rate > 0). Requesting the state already shown does nothing, which keeps a
                // custom rate such as 250 when the switch is set to true again.
                if(value && VELVETRAConfigData.Obj.NGPInputRate <= 0 || !value && VELVETRAConfigData.Obj.NGPInputRate > 0)
                {
                    // Writes through the NGPInputRate property rather than the field, so that
                    // setter's own change handling runs. Turning on always starts at 1000 and
                    // turning off stores 0: rate 0 set true gives 1000, and rate 1000 set false
                    // gives 0.
                    NGPInputRate = value ? 1000 : 0;
					RaisePropertyChanged(nameof(NGPInputRateParallelThread));
				}
			}
        }
        /// <summary>
        /// Same switch logic as NGPInputRateParallelThread, applied to NGPFFBRate: on means rate
        /// &gt; 0, turning on stores 1000 and turning off stores 0.
        /// </summary>
        public bool NGPFFBRateParallelThread
        {
            get => VELVETRAConfigData.Obj.NGPFFBRate > 0;
            set
            {
				if(value && VELVETRAConfigData.Obj.NGPFFBRate <= 0 || !value && VELVETRAConfigData.Obj.NGPFFBRate > 0)
				{
					NGPFFBRate = value ? 1000 : 0;
					RaisePropertyChanged(nameof(NGPFFBRateParallelThread));
				}
			}
        }
        public int RBRSensitivityGravelFFB
        {
            get => VELVETRAConfigData.Obj.RBRSensitivityGravelFFB;
            set => SetProperty(ref VELVETRAConfigData.Obj.RBRSensitivityGravelFFB, value, nameof(RBRSensitivityGravelFFB));
        }
        public int RBRSensitivityTarmacFFB
        {
            get => VELVETRAConfigData.Obj.RBRSensitivityTarmacFFB;
            set => SetProperty(ref VELVETRAConfigData.Obj.RBRSensitivityTarmacFFB, value, nameof(RBRSensitivityTarmacFFB));
        }
        public int RBRSensitivitySnowFFB
        {
            get => VELVETRAConfigData.Obj.RBRSensitivitySnowFFB;
            set => SetProperty(ref VELVETRAConfigData.Obj.RBRSensitivitySnowFFB, value, nameof(RBRSensitivitySnowFFB));
        }
        public int NGPPauseKeyFreezeFrameMode
        {
            get => VELVETRAConfigData.Obj.NGPPauseKeyFreezeFrameMode;
            set => SetProperty(ref VELVETRAConfigData.Obj.NGPPauseKeyFreezeFrameMode, value, nameof(NGPPauseKeyFreezeFrameMode));
        }
        public bool VELVETRAPauseCountdown
        {
            get => VELVETRAConfigData.Obj.VELVETRAPauseCountdown;
            set => SetProperty(ref VELVETRAConfigData.Obj.VELVETRAPauseCountdown, value, nameof(VELVETRAPauseCountdown));
        }
        public bool VELVETRAPauseCountdownReleaseKeyHandbrake
        {
            get => VELVETRAConfigData.Obj.VELVETRAPauseCountdownReleaseKeyHandbrake;
            set => SetProperty(ref VELVETRAConfigData.Obj.VELVETRAPauseCountdownReleaseKeyHandbrake, value, nameof(VELVETRAPauseCountdownReleaseKeyHandbrake));
        }
        public bool VELVETRAPauseCountdownReleaseKeyPause
        {
            get => VELVETRAConfigData.Obj.VELVETRAPauseCountdownReleaseKeyPause;
            set => SetProperty(ref VELVETRAConfigData.Obj.VELVETRAPauseCountdownReleaseKeyPause, value, nameof(VELVETRAPauseCountdownReleaseKeyPause));
        }
        public bool VELVETRAPauseCountdownReleaseKeyIgnition
        {
            get => VELVETRAConfigData.Obj.VELVETRAPauseCountdownReleaseKeyIgnition;
            set => SetProperty(ref VELVETRAConfigData.Obj.VELVETRAPauseCountdownReleaseKeyIgnition, value, nameof(VELVETRAPauseCountdownReleaseKeyIgnition));
        }
        public int NGPShowMouseCursorMinMoveDistance
        {
            get => VELVETRAConfigData.Obj.NGPShowMouseCursorMinMoveDistance;
            set => SetProperty(ref VELVETRAConfigData.Obj.NGPShowMouseCursorMinMoveDistance, value, nameof(NGPShowMouseCursorMinMoveDistance));
        }
        public bool NGPAutohideMouseCursor
        {
            get => VELVETRAConfigData.Obj.NGPAutohideMouseCursor;
            set => SetProperty(ref VELVETRAConfigData.Obj.NGPAutohideMouseCursor, value, nameof(NGPAutohideMouseCursor));
        }
        public bool NGPOverrideDeadzoneByTimeMSecGearShift
        {
            get => VELVETRAConfigData.Obj.NGPOverrideDeadzoneByTimeMSecGearShift;
            set => SetProperty(ref VELVETRAConfigData.Obj.NGPOverrideDeadzoneByTimeMSecGearShift, value, nameof(NGPOverrideDeadzoneByTimeMSecGearShift));
        }
        public int NGPDeadzoneByTimeMSecGearShift
        {
            get => VELVETRAConfigData.Obj.NGPDeadzoneByTimeMSecGearShift;
            set => SetProperty(ref VELVETRAConfigData.Obj.NGPDeadzoneByTimeMSecGearShift, value, nameof(NGPDeadzoneByTimeMSecGearShift));
        }
        public bool NGPAdjustSteeringRotation
        {
            get => VELVETRAConfigData.Obj.NGPAdjustSteeringRotation;
            set => SetProperty(ref VELVETRAConfigData.Obj.NGPAdjustSteeringRotation, value, nameof(NGPAdjustSteeringRotation));
        }
        public int NGPAdjustSteeringRotationProtocol
        {
            get => VELVETRAConfigData.Obj.NGPAdjustSteeringRotationProtocol;
            set => SetProperty(ref VELVETRAConfigData.Obj.NGPAdjustSteeringRotationProtocol, value, nameof(NGPAdjustSteeringRotationProtocol));
        }

        // ====== setting for auto-gear option ======
        public bool VELVETRAAutoGear
        {
            get => VELVETRAConfigData.Obj.VELVETRAAutoGear;
            set => SetProperty(ref VELVETRAConfigData.Obj.VELVETRAAutoGear, value, nameof(VELVETRAAutoGear));
        }


        public ICommand ShowControllerSupportListCommand { get; private set; }
        public ICommand ScanControllerListCommand { get; private set; }
        /// <summary>
        /// Starts the controller config tool with the given argument string and returns without
        /// waiting for it to exit. The two controller commands in Init call it with "-v COMPACT"
        /// and "-s".
        /// </summary>
        private void RunVELVETRAControllerConfigTool(string cmd)
        {
            // The tool is looked up at a fixed location beneath RBRRootPath, built by plain string
            // concatenation.
            string appPath = VELVETRAConfigData.Obj.RBRRootPath + "\\tornevan\\VELVETRAControlConfig\\VELVETRAControlConfig.exe";

            // Checking first turns a missing installation into an error message box instead of the
            // exception Process.Start raises for a file that cannot be found.
            if (File.Exists(appPath))
            {
                ProcessStartInfo source = new ProcessStartInfo()
                {
                    FileName = appPath,
                    Arguments = cmd
                };

                Process.Start(source);
            }
            else
            {
                MessageBox.Show($"Error. Required VELVETRA component {appPath} does not exist. Missing installation?",
                                "GalveVia_Launcher - Controllers",
                                AdonisUI.Controls.MessageBoxButton.OK,
                                AdonisUI.Controls.MessageBoxImage.Error);
            }
        }

        public bool NGPSteeringFFBRegFix
        {
            get => VELVETRAConfigData.Obj.NGPSteeringFFBRegFix;
            set
            {
                // Each real change is passed to ApplyChangesNoPendingChanges at once, whereas the
                // plain pass-through settings above only update the config object.
                if (SetProperty(ref VELVETRAConfigData.Obj.NGPSteeringFFBRegFix, value, nameof(NGPSteeringFFBRegFix)))
                    VELVETRAConfigData.Obj.ApplyChangesNoPendingChanges();
            }
        }

        /// <summary>
        /// The literal "[model]" is treated the same as a null or empty model, so nothing counts as
        /// selected until another entry is chosen.
        /// </summary>
        public bool NGPSteeringFFBRegFixModelSelected => !string.IsNullOrEmpty(NGPSteeringFFBRegFixModel) && NGPSteeringFFBRegFixModel != "[model]";
        public string NGPSteeringFFBRegFixModelUri => NGPSteeringFFBRegFixModelSelected
            ? $"notepad:///{VELVETRAConfigData.Obj.RBRRootPath}\\tornevan\\VELVETRAControlConfig\\registry\\{NGPSteeringFFBRegFixModel}.reg"
            : "";

        public string NGPSteeringFFBRegFixModel
        {
            get => VELVETRAConfigData.Obj.NGPSteeringFFBRegFixModel;
            set
            {
                // NGPSteeringFFBRegFixModelSelected and NGPSteeringFFBRegFixModelUri are computed
                // from this value, so both are re-raised after a change, and the new model is
                // applied at once in the same way as NGPSteeringFFBRegFix.
                if (SetProperty(ref VELVETRAConfigData.Obj.NGPSteeringFFBRegFixModel, value, nameof(NGPSteeringFFBRegFixModel)))
                {
                    RaisePropertyChanged(nameof(NGPSteeringFFBRegFixModelSelected));
                    RaisePropertyChanged(nameof(NGPSteeringFFBRegFixModelUri));
                    VELVETRAConfigData.Obj.ApplyChangesNoPendingChanges();
                }
            }
        }

        /// <summary>
        /// Returns the config object's own collection instance, so items added to or removed from
        /// it there reach the binding without any property change from this class.
        /// </summary>
        public ObservableCollection<string> NGPSteeringFFBRegFixModelList => VELVETRAConfigData.Obj.NGPSteeringFFBRegFixModelList;

        /// <summary>
        /// Both registry commands stay null until Init has run.
        /// </summary>
        public ICommand NGPSteeringFFBRegFixActivateCommand { get; private set; }
        public ICommand NGPSteeringFFBRegFixDeactivateCommand { get; private set; }

        #endregion


        public bool IsLoading 
        {
            get => _isLoading;
            set => SetProperty(ref _isLoading, value, nameof(IsLoading));
        }

        /// <summary>
        /// The body runs only while AlreadyInitialized is false, so calling Init again after a
        /// successful run keeps the existing command instances.
        /// </summary>
        public void Init()
        {
            if(!AlreadyInitialized)
            {
                try
                {
                    ShowControllerSupportListCommand = DelegatedCommand.With((object _) =>
                    {
                        // The argument string is passed to the tool unchanged.
                        RunVELVETRAControllerConfigTool($"-v COMPACT");
                    });

                    ScanControllerListCommand = DelegatedCommand.With((object _) =>
                    {
                        RunVELVETRAControllerConfigTool($"-s");
                    });

                    // The lambda reads NGPSteeringFFBRegFixModel when the command executes, not
                    // when it is created, so it always uses the model selected at that moment.
                    NGPSteeringFFBRegFixActivateCommand = DelegatedCommand.With((object _) =>
                    {
                        RegistryModifier.ActivateSteeringWheelFFBFix(NGPSteeringFFBRegFixModel);
                    });

                    NGPSteeringFFBRegFixDeactivateCommand = DelegatedCommand.With((object _) =>
                    {
                        RegistryModifier.DeactivateSteeringWheelFFBFix(NGPSteeringFFBRegFixModel);
                    });

                    // Set last, so if building a command throws, the flag stays false and the next
                    // Init call starts over.
                    AlreadyInitialized = true;
                }
                catch(Exception e)
                {
                    // Failures are only logged: commands assigned before the exception keep their
                    // values and the rest stay null until a later successful Init.
                    FileTools.DebugOutput("ERROR. ControlsView initialization error.");
                    FileTools.DebugOutput(e.ToString());
                }
            }

        }

    }
}
