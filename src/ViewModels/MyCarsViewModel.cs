/*
 * Drives the per-car settings page: a selected car name is turned into a MyCar object taken from
 * VELVETRAConfigData.Obj, and the page's properties read and write that object's fields. Setting
 * NGPMyCarsSelectedCar loads the car, hands it to the SkinManagerViewModel and re-raises every
 * public property, so all car-dependent values and preview images refresh together. Most setters
 * write a MyCar field by ref, pass the whole object to UpdateMyCarSetting, then put the config's
 * PendingChanges flag back to its value from before the edit. Init must run first, because it
 * creates the commands, the SkinManagerViewModel and an empty MyCar that the getters read before
 * any car is chosen.
 */
using AdonisUI.Controls;
using AlriRex.Framework;
using AlriRex.Services;
using AlriRex.Translations;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace AlriRex.ViewModels
{
    internal class MyCarsViewModel : ViewModel, IApplicationContentView
    {
        public string Name => Lang.T("My_Cars");
        
        public ApplicationNavigationGroup Group => ApplicationNavigationGroup.Advanced;

        #region car setings data parent commands

        /// <summary>
        /// Returns the config object's own collection, so the list shown is whatever
        /// VELVETRAConfigData.Obj currently holds.
        /// </summary>
        public ObservableCollection<string> NGPMyCarsList => VELVETRAConfigData.Obj.NGPMyCarsList;

        public Command OpenCarFolderCommand { get; private set; }
        public ICommand OpenCarTextureFolderCommand { get; private set; }
        public Command DeleteCommand { get; private set; }
        public Command RefreshCarListCommand { get; private set; }
        public Command ImportSkinsCommand { get; private set; }

        #endregion

        #region car setings data child properties & related commands

        /// <summary>
        /// The car currently shown. Every per-car getter and setter dereferences it; Init sets it
        /// to an empty MyCar and UpdateSelectedCarAttributes replaces it on each new selection.
        /// </summary>
        private MyCar _myCarSelectedSettings = null;

		private string _NGPMyCarsSelectedCar;
        public string NGPMyCarsSelectedCar
        {
            get => _NGPMyCarsSelectedCar;
            set
            {
                // The flag is captured before and written back after, so choosing a car, with all
                // the notifications and updates it triggers, leaves PendingChanges exactly as it
                // was. The per-car setters below repeat this pattern.
                bool resetPendingChangesAfterSet = VELVETRAConfigData.Obj.PendingChanges;
                if (SetProperty(ref _NGPMyCarsSelectedCar, value, nameof(NGPMyCarsSelectedCar)))
                {
                    UpdateSelectedCarAttributes(value);
                    // OpenCarFolderCommand and DeleteCommand are enabled only for a non-empty
                    // selection, so their CanExecute must be re-queried whenever the selection
                    // changes.
                    DeleteCommand.RaiseCanExecuteChanged();
                    OpenCarFolderCommand.RaiseCanExecuteChanged();
                }

                VELVETRAConfigData.Obj.PendingChanges = resetPendingChangesAfterSet;
            }
        }

        public string NGPMyCarID
        {
            get
            {
                try
                {
                    // Strips the "car" marker: "car42" splits into "" and "42", giving "42". An ID
                    // without "car" yields a single piece, so [1] throws and the catch returns "".
                    // The catch also covers a null _myCarSelectedSettings.
                    return string.IsNullOrEmpty(_myCarSelectedSettings.ID)
                        ? ""
                        : _myCarSelectedSettings.ID.Split("car")[1];
                }
                catch
                {
                    return "";
                }
            }
            set
            {
                bool resetPendingChangesAfterSet = VELVETRAConfigData.Obj.PendingChanges;
                // Stores the value as given and does not call UpdateMyCarSetting, so only the
                // in-memory MyCar changes; the same holds for NGPMyCarName below.
                SetProperty(ref _myCarSelectedSettings.ID, value, nameof(NGPMyCarID));
                VELVETRAConfigData.Obj.PendingChanges = resetPendingChangesAfterSet;
            }
        }

        public string NGPMyCarName
        {
            get => _myCarSelectedSettings.Name;
            set
            {
                bool resetPendingChangesAfterSet = VELVETRAConfigData.Obj.PendingChanges;
                SetProperty(ref _myCarSelectedSettings.Name, value, nameof(NGPMyCarName));
                VELVETRAConfigData.Obj.PendingChanges = resetPendingChangesAfterSet;
            }
        }

        public bool RBRHUDEnabled
        {
            get => _myCarSelectedSettings.RBRHUDEnabled;
            set
            {
                bool resetPendingChangesAfterSet = VELVETRAConfigData.Obj.PendingChanges;
                // Only a real change is pushed back, and UpdateMyCarSetting receives the whole
                // MyCar object rather than the single field that changed.
                if (SetProperty(ref _myCarSelectedSettings.RBRHUDEnabled, value, nameof(RBRHUDEnabled)))
                    VELVETRAConfigData.Obj.UpdateMyCarSetting(_myCarSelectedSettings);

                VELVETRAConfigData.Obj.PendingChanges = resetPendingChangesAfterSet;
            }
        }

        public bool NGPMyCarOverrideFMOD
        {
            get => _myCarSelectedSettings.FMODAudioOverride;
            set
            {
                bool resetPendingChangesAfterSet = VELVETRAConfigData.Obj.PendingChanges;
                if(SetProperty(ref _myCarSelectedSettings.FMODAudioOverride, value, nameof(NGPMyCarOverrideFMOD)))
                {
                    // Turning the override on seeds the car's volume from the global
                    // RBRAudioFMODVolume; turning it off clears it to null. Both writes go through
                    // the NGPMyCarFMODVolume setter, and that setter is where UpdateMyCarSetting
                    // is called.
                    if (value)
                        NGPMyCarFMODVolume = VELVETRAConfigData.Obj.RBRAudioFMODVolume;
                    else
					    NGPMyCarFMODVolume = null;
				}

                

				VELVETRAConfigData.Obj.PendingChanges = resetPendingChangesAfterSet;
			}
        }
        /// <summary>
        /// Nullable: null stands for no per-car volume, which is what switching the override off
        /// stores.
        /// </summary>
        public int? NGPMyCarFMODVolume
        {
            get => _myCarSelectedSettings.FMODAudioVolume;
            set
            {
                bool resetPendingChangesAfterSet = VELVETRAConfigData.Obj.PendingChanges;
                if (SetProperty(ref _myCarSelectedSettings.FMODAudioVolume, value, nameof(NGPMyCarFMODVolume)))
                    VELVETRAConfigData.Obj.UpdateMyCarSetting(_myCarSelectedSettings);

				VELVETRAConfigData.Obj.PendingChanges = resetPendingChangesAfterSet;
			}
        }

        public bool NGPMyCarOverrideDigidashPos2D
        {
            get => _myCarSelectedSettings.DigidashPos2DOverride;
            set
            {
                bool resetPendingChangesAfterSet = VELVETRAConfigData.Obj.PendingChanges;
                if (SetProperty(ref _myCarSelectedSettings.DigidashPos2DOverride, value, nameof(NGPMyCarOverrideDigidashPos2D)))
                    VELVETRAConfigData.Obj.UpdateMyCarSetting(_myCarSelectedSettings);

				VELVETRAConfigData.Obj.PendingChanges = resetPendingChangesAfterSet;
			}
        }

        public bool NGPMyCarOverrideDigidashPosVR
        {
            get => _myCarSelectedSettings.DigidashPosVROverride;
            set
            {
                bool resetPendingChangesAfterSet = VELVETRAConfigData.Obj.PendingChanges;
                if (SetProperty(ref _myCarSelectedSettings.DigidashPosVROverride, value, nameof(NGPMyCarOverrideDigidashPosVR)))
                    VELVETRAConfigData.Obj.UpdateMyCarSetting(_myCarSelectedSettings);

				VELVETRAConfigData.Obj.PendingChanges = resetPendingChangesAfterSet;
			}
        }

        public bool NGPMyCarMirroredSteeringWheel
        {
            get => _myCarSelectedSettings.MirroredSteeringWheel;
            set
            {
                bool resetPendingChangesAfterSet = VELVETRAConfigData.Obj.PendingChanges;
                if (SetProperty(ref _myCarSelectedSettings.MirroredSteeringWheel, value, nameof(NGPMyCarMirroredSteeringWheel)))
                    VELVETRAConfigData.Obj.UpdateMyCarSetting(_myCarSelectedSettings);

				VELVETRAConfigData.Obj.PendingChanges = resetPendingChangesAfterSet;
			}
        }

        /// <summary>
        /// The per-surface FFB sensitivities are strings on MyCar, unlike the int sensitivities on
        /// the Controls page.
        /// </summary>
        public string NGPMyCarFFBSensitivityGravel
        {
            get => _myCarSelectedSettings.FFBSensitivityGravel;
            set
            {
                bool resetPendingChangesAfterSet = VELVETRAConfigData.Obj.PendingChanges;
                if (SetProperty(ref _myCarSelectedSettings.FFBSensitivityGravel, value, nameof(NGPMyCarFFBSensitivityGravel)))
                    VELVETRAConfigData.Obj.UpdateMyCarSetting(_myCarSelectedSettings);

				VELVETRAConfigData.Obj.PendingChanges = resetPendingChangesAfterSet;
			}
        }
        public string NGPMyCarFFBSensitivityTarmac
        {
            get => _myCarSelectedSettings.FFBSensitivityTarmac;
            set
            {
                bool resetPendingChangesAfterSet = VELVETRAConfigData.Obj.PendingChanges;
                if (SetProperty(ref _myCarSelectedSettings.FFBSensitivityTarmac, value, nameof(NGPMyCarFFBSensitivityTarmac)))
                    VELVETRAConfigData.Obj.UpdateMyCarSetting(_myCarSelectedSettings);

				VELVETRAConfigData.Obj.PendingChanges = resetPendingChangesAfterSet;
			}
        }
        public string NGPMyCarFFBSensitivitySnow
        {
            get => _myCarSelectedSettings.FFBSensitivitySnow;
            set
            {
                bool resetPendingChangesAfterSet = VELVETRAConfigData.Obj.PendingChanges;
                if (SetProperty(ref _myCarSelectedSettings.FFBSensitivitySnow, value, nameof(NGPMyCarFFBSensitivitySnow)))
                    VELVETRAConfigData.Obj.UpdateMyCarSetting(_myCarSelectedSettings);

				VELVETRAConfigData.Obj.PendingChanges = resetPendingChangesAfterSet;
			}
        }

        public string RBRMyCarSteeringRotation
        {
            get => _myCarSelectedSettings.SteeringRotation;
            set
            {
                bool resetPendingChangesAfterSet = VELVETRAConfigData.Obj.PendingChanges;
                if (SetProperty(ref _myCarSelectedSettings.SteeringRotation, value, nameof(RBRMyCarSteeringRotation)))
                {
                    VELVETRAConfigData.Obj.UpdateMyCarSetting(_myCarSelectedSettings);
                    // RBRMyCarSteeringRotationDefaultOnBlank is computed from SteeringRotation, so
                    // it must be re-raised here after a change.
                    RaisePropertyChanged(nameof(RBRMyCarSteeringRotationDefaultOnBlank));
                }

				VELVETRAConfigData.Obj.PendingChanges = resetPendingChangesAfterSet;
			}
        }

        public int RBRMyCarPhysicsNGSteeringRotation => _myCarSelectedSettings.NGPSteeringRotation;

        /// <summary>
        /// Falls back to the car's NGPSteeringRotation only when the global
        /// NGPAdjustSteeringRotation is on and this car has no value of its own: a blank entry with
        /// NGPSteeringRotation 540 shows "540". With the adjustment off, or with a stored value
        /// such as "900", the stored string is returned unchanged.
        /// </summary>
        public string RBRMyCarSteeringRotationDefaultOnBlank => (
            VELVETRAConfigData.Obj.NGPAdjustSteeringRotation && string.IsNullOrEmpty(_myCarSelectedSettings.SteeringRotation)
            ? _myCarSelectedSettings.NGPSteeringRotation.ToString()
            : _myCarSelectedSettings.SteeringRotation
		);
        #endregion

        #region SkinManagerViewModel

        private SkinManagerViewModel _skinManagerViewModel;
        public SkinManagerViewModel SkinManagerViewModel
        {
            get => _skinManagerViewModel;
            set
            {
                // Compares references, so a change is raised only when a different instance is
                // assigned; Init assigns it once.
                if (value != _skinManagerViewModel)
                {
                    _skinManagerViewModel = value;
                    RaisePropertyChanged(nameof(SkinManagerViewModel));
                }
            }
        }
        #endregion

		#region car image poreview properties & related commands
        /// <summary>
        /// Field initializer, evaluated once when the view model is constructed, so it keeps the
        /// RBRRootPath value from that moment.
        /// </summary>
        private readonly string _carImagePreviewPath = Path.Join(VELVETRAConfigData.Obj.RBRRootPath, "rsfdata", "images", "car_images");

        public BitmapImage RBRMyCarPreviewImage
        {
            // The file name comes from the stripped ID: ID "car42" loads car_images\42.png. With
            // no usable ID the getter returns null without touching the disk.
            get => string.IsNullOrEmpty(NGPMyCarID)
                ? null
                : HelperFunctions.GetImageFileAsBitmap(Path.Join(_carImagePreviewPath, string.Format("{0}.png", NGPMyCarID)));
        }

        public BitmapImage RBRMyCarExternalImage
        {
            // Returns null unless there is an ID and the external texture file named on the car
            // exists; the existence check runs on every read.
            get => string.IsNullOrEmpty(NGPMyCarID) || 
                string.IsNullOrEmpty(_myCarSelectedSettings.TextureExternalDDSFilename) ||
                !File.Exists(_myCarSelectedSettings.TextureExternalDDSFilename)
                ? null
                : HelperFunctions.GetImageFileAsBitmap(_myCarSelectedSettings.TextureExternalDDSFilename);
        }
        #endregion

        /// <summary>
        /// Order matters: the new MyCar is loaded and given to the skin manager first, so the
        /// notifications raised afterwards make bindings read the new car. SkinManagerViewModel
        /// must already exist, which Init ensures.
        /// </summary>
        private void UpdateSelectedCarAttributes(string carName)
        {
            bool resetPendingChangesAfterSet = VELVETRAConfigData.Obj.PendingChanges;

            _myCarSelectedSettings = VELVETRAConfigData.Obj.GetMyCarDataFor(carName);
            SkinManagerViewModel.ChangeCar(_myCarSelectedSettings);
            
            // Reflection raises a change for every public property, so car-dependent properties
            // refresh without being listed by name. IsLoading is the one exclusion.
            var props = GetType().GetProperties();
            foreach (var p in props)
                if(p.Name != nameof(IsLoading))
                    RaisePropertyChanged(p.Name);

            VELVETRAConfigData.Obj.PendingChanges = resetPendingChangesAfterSet;
		}

        /// <summary>
        /// Opens Explorer on the parent of CarTextureFolder: Path.GetDirectoryName of
        /// "X:\Cars\c1\textures" is "X:\Cars\c1". The path is wrapped in quotes so that spaces keep
        /// it one argument.
        /// </summary>
        private void OpenCarFolder()
        {
            // A null CarTextureFolder gives null here, which falls through to the warning branch.
            string carPath = Path.GetDirectoryName(_myCarSelectedSettings.CarTextureFolder);

            if (!string.IsNullOrEmpty(carPath) && Directory.Exists(carPath))
            {
                ProcessStartInfo source = new ProcessStartInfo()
                {
                    FileName = "explorer.exe",
                    Arguments = $"\"{carPath}\""
                };

                Process.Start(source);
            }
            else
            {
                MessageBox.Show($"Warning. Car path does not exist. {carPath}",
                                "GalveVia_Launcher - My Cars",
                                AdonisUI.Controls.MessageBoxButton.OK,
                                AdonisUI.Controls.MessageBoxImage.Warning);
            }
        }

        private void OpenCarTextureFolder()
        {
            // Same flow as OpenCarFolder, but opens the folder that contains the external DDS
            // texture file.
            string carPath = Path.GetDirectoryName(_myCarSelectedSettings.TextureExternalDDSFilename);

            if (!string.IsNullOrEmpty(carPath) && Directory.Exists(carPath))
            {
                ProcessStartInfo source = new ProcessStartInfo()
                {
                    FileName = "explorer.exe",
                    Arguments = $"\"{carPath}\""
                };

                Process.Start(source);
            }
            else
            {
                MessageBox.Show($"Warning. Texture path does not exist. {carPath}",
                                "GalveVia_Launcher - My Cars",
                                AdonisUI.Controls.MessageBoxButton.OK,
                                AdonisUI.Controls.MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Shared refresh step used by RefreshCarListCommand, Init and deletion.
        /// </summary>
        private void UpdateMyCarsList()
        {
            VELVETRAConfigData.Obj.UpdateMyCarsList();
        }

        private void DeleteSelectedCarConfig()
        {
            // Proceeds only on confirmation; the message embeds the car's Name through
            // string.Format, and the stored settings are removed by that same name.
            if (HelperFunctions.ShowCustomConfirmationMessageBox(string.Format(Lang.T("MyCars.Delete_Custom_CarSettings_Confirmation"), _myCarSelectedSettings.Name),
                                     Lang.T("Delete_Confirmation"), Lang.T("Delete"), Lang.T("Cancel")))
            {
                VELVETRAConfigData.Obj.DeleteMyCarDataFor(_myCarSelectedSettings.Name);
                // Clearing the selection goes through the property setter, so the page reloads its
                // values and the folder and delete commands are disabled before the list is
                // rebuilt.
                NGPMyCarsSelectedCar = null;
                UpdateMyCarsList();
            }
        }

        /// <summary>
        /// Backing field for IsLoading, the one property UpdateSelectedCarAttributes does not
        /// re-raise.
        /// </summary>
        bool _isLoading = false;
        public bool IsLoading 
        {
            get => _isLoading;
            set => SetProperty(ref _isLoading, value, nameof(IsLoading));
        }

        /// <summary>
        /// The body runs only while AlreadyInitialized is false; a successful run is never
        /// repeated.
        /// </summary>
        public void Init()
        {
            if(!AlreadyInitialized)
            {
                try
                {
                    #region command init

                    OpenCarTextureFolderCommand = DelegatedCommand.With(o => OpenCarTextureFolder());
                    RefreshCarListCommand = DelegatedCommand.With(o => UpdateMyCarsList());
                    // Both commands are enabled only while a car is selected; the
                    // NGPMyCarsSelectedCar setter raises their CanExecuteChanged.
                    OpenCarFolderCommand = DelegatedCommand.WithCondition(o => OpenCarFolder(), (o) => !string.IsNullOrEmpty(NGPMyCarsSelectedCar));
                    DeleteCommand = DelegatedCommand.WithCondition(o => DeleteSelectedCarConfig(), (o) => !string.IsNullOrEmpty(NGPMyCarsSelectedCar));

                    ImportSkinsCommand = DelegatedCommand.With(o =>
                    {
                        var result = CarSkinImporterService.ImportSkins();

                        // ImportSkins returns a nullable count: null shows nothing, a positive
                        // number is reported and refreshes the skin manager, and 0 or less shows
                        // the failure message.
                        if (result != null)
                        {
                            if (result > 0)
                            {
                                MessageBox.Show($"{Lang.T("MyCars.SkinManager_ImportSuccessMessage")} {result}.",
                                    Lang.T("MyCars.SkinManager_ImportSuccessTitle"),
                                    AdonisUI.Controls.MessageBoxButton.OK,
                                    AdonisUI.Controls.MessageBoxImage.Information);
                                // The null-conditional skips the refresh if the skin manager has
                                // not been created.
                                SkinManagerViewModel?.RefreshSkinsAndParts();
                            }
                            else
                            {
                                MessageBox.Show($"{Lang.T("MyCars.SkinManager_ImportFailMessage")}",
                                    Lang.T("MyCars.SkinManager_ImportFailTitle"),
                                    AdonisUI.Controls.MessageBoxButton.OK,
                                    AdonisUI.Controls.MessageBoxImage.Information);
                            }
                        }
                    });

                    #endregion

                    // Created after the commands but before any car is selected, because
                    // UpdateSelectedCarAttributes calls ChangeCar on it.
                    SkinManagerViewModel = new SkinManagerViewModel();

                    // An empty MyCar lets the per-car getters bind and return defaults before a
                    // car is chosen.
                    _myCarSelectedSettings = new MyCar();

                    UpdateMyCarsList();



					// Set last, so an exception leaves it false and a later Init retries from the
					// start, recreating any commands already built.
					AlreadyInitialized = true;
                }
                catch(Exception e)
                {
                    FileTools.DebugOutput("ERROR. MyCarsView initialization error.");
                    FileTools.DebugOutput(e.ToString());
                }
            }

        }
    }
}
