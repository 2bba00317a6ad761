/*
 * Models one car folder for the skin manager. It derives the skins, textures, carparts and
 * .rsfconfig paths, loads the available skins and grouped part configurations through
 * LocalCarSkinService, and picks the current skin. After each load or save it snapshots the
 * current skin and the selected part configurations, and the ChangedSinceLoad properties compare
 * the live selection with that snapshot. CycleSkin, SaveSelectedSkin and DeleteCurrentSkin change
 * the selection or the files, then refresh the change flag so bound views update.
 */
using AlriRex.Services;
using System;
using System.IO;
using System.Linq;
using System.Collections.ObjectModel;
using AdonisUI.Controls;
using AlriRex.Translations;
using AlriRex.Utils;

namespace AlriRex.WndMain.Models.SkinManager;

public class SkinnableCar : ObservableObject
{
    /// <summary>
    /// The paths are fixed here and loading runs at once, so a new instance already has its skins,
    /// parts and a snapshot.
    /// </summary>
    public SkinnableCar(string carFolderPath)
    {
        CarFolderPath = carFolderPath;
        CarSkinsDirectory = Path.Join(CarFolderPath, "skins");
        CarTexturesDirectory = Path.Join(CarFolderPath, "textures");
        CarPartsDirectory = Path.Join(CarFolderPath, "carparts");
        CarVelvetraConfigurationPath = Path.Join(CarFolderPath, ".rsfconfig");
        LoadSkinsAndParts();
    }
        
    public void LoadSkinsAndParts()
    {
        // A missing skins folder gives an empty list without calling the service.
        AvailableSkins = Path.Exists(CarSkinsDirectory)
            ? new ObservableCollection<CarSkin>(LocalCarSkinService.GetAvailableSkins(CarSkinsDirectory))
            : new ObservableCollection<CarSkin>();

        // A skin counts as default when its folder is named "default" in any letter case. If there
        // is none, one is prepared from the car folder and appended, so the list has at least one
        // entry after this step.
        if (
            AvailableSkins.FirstOrDefault(x => string.Equals(new DirectoryInfo(x.FolderPath).Name, "default", StringComparison.OrdinalIgnoreCase)) ==
            null)
        {
            CarSkin defaultSkin = LocalCarSkinService.PrepareDefaultSkin(CarFolderPath);

            if (AvailableSkins != null)
            {
                AvailableSkins.Add(defaultSkin);
            }
            else
            {
                AvailableSkins = new ObservableCollection<CarSkin>() {defaultSkin};
            }
        }

        AvailableCarPartConfigurationsGrouped = Path.Exists(CarPartsDirectory)
            ? new ObservableCollection<CarPartConfigurationGroup>(
                LocalCarSkinService.GetCarPartConfigurations(CarPartsDirectory))
            : new ObservableCollection<CarPartConfigurationGroup>();

        // The skin the service finds for .rsfconfig is used; if it finds none, the first skin is
        // used.
        if (AvailableSkins.Any())
        {
            CarSkin currentSkin = LocalCarSkinService.ReturnCurrentSkin(AvailableSkins, CarVelvetraConfigurationPath);
            if (currentSkin != null)
            {
                CurrentSkin = currentSkin;
            }
            else
            {
                CurrentSkin = AvailableSkins.FirstOrDefault();
            }

            CurrentSkin = currentSkin ?? AvailableSkins.FirstOrDefault();
        }

        //Read car part configurations from .rsfconfig use that as current.
        if (AvailableCarPartConfigurationsGrouped.Any())
        {
            LocalCarSkinService.SetActivePartConfigurations(CarVelvetraConfigurationPath, AvailableCarPartConfigurationsGrouped);
        }

        // The snapshot is taken last, so freshly loaded selections count as unchanged.
        TempSaveCarState();
    }

    /// <summary>
    /// Records the current skin and the non-null selected part configurations as the baseline for
    /// the change checks, then raises the change notification.
    /// </summary>
    private void TempSaveCarState()
    {
        CarSkinOnLoad = CurrentSkin;
        if (AvailableCarPartConfigurationsGrouped.Any())
        {
            CarPartConfigurationsActiveOnLoad = AvailableCarPartConfigurationsGrouped
                .Select(x => x.CurrentlySelectedCarPartConfiguration).Where(y => y != null).ToArray();
        }
        else
        {
            CarPartConfigurationsActiveOnLoad = Array.Empty<CarPartConfiguration>();
        }

        CheckIfCarStateWasChanged();
    }

    public string CarFolderPath { get; }
    public string CarSkinsDirectory { get; }
    public string CarTexturesDirectory { get; }
    public string CarPartsDirectory { get; }
    public string CarVelvetraConfigurationPath { get; }
        
    private CarSkin CarSkinOnLoad { get; set; }
    private CarPartConfiguration[] CarPartConfigurationsActiveOnLoad { get; set; }

    /// <summary>
    /// True when either the skin or the set of selected part configurations differs from the last
    /// snapshot.
    /// </summary>
    public bool CarStateWasChangedSinceLoad => CarSkinWasChangedSinceLoad || CarPartConfigurationWasChangedSinceLoad;

    /// <summary>
    /// Compares using the != operator. A null snapshot skin always reports no change.
    /// </summary>
    public bool CarSkinWasChangedSinceLoad => CarSkinOnLoad != null && CarSkinOnLoad != CurrentSkin;

    /// <summary>
    /// Both sides are ordered by Name before SequenceEqual, so order across groups does not matter:
    /// a snapshot of [B, A] and a live selection of [A, B] compare equal.
    /// </summary>
    private bool CarPartConfigurationWasChangedSinceLoad => !AvailableCarPartConfigurationsGrouped
                                                                .Select(x => x.CurrentlySelectedCarPartConfiguration)
                                                                .Where(y => y != null)
                                                                .ToArray()
                                                                .OrderBy(x => x.Name).SequenceEqual(CarPartConfigurationsActiveOnLoad.OrderBy(x => x.Name));


    private ObservableCollection<CarSkin> _availableSkins;
    public ObservableCollection<CarSkin> AvailableSkins
    {
        get => _availableSkins;
        set => SetField(ref _availableSkins, value);
    }

    private CarSkin _currentSkin;
    public CarSkin CurrentSkin
    {
        get => _currentSkin;
        set
        {
            // The index, the "n/m" label and delete availability all depend on the current skin,
            // so they are notified as well.
            if (Equals(value, _currentSkin)) return;
            _currentSkin = value;
            OnPropertyChanged();
            OnPropertyChanged(nameof(CurrentSkinIndex));
            OnPropertyChanged(nameof(SkinIndexFormattedString));
            OnPropertyChanged(nameof(IsDeleteSkinCommandEnabled));
        }
    }

    private ObservableCollection<CarPartConfigurationGroup> _availableCarPartConfigurationsGrouped;
    public ObservableCollection<CarPartConfigurationGroup> AvailableCarPartConfigurationsGrouped
    {
        get => _availableCarPartConfigurationsGrouped;
        set
        {
            // AtLeastOneCarPartConfigurationAvailable is derived from this collection, so it is
            // notified along with it.
            if (Equals(value, _availableCarPartConfigurationsGrouped)) return;
            _availableCarPartConfigurationsGrouped = value;
            OnPropertyChanged();
            OnPropertyChanged(nameof(AtLeastOneCarPartConfigurationAvailable));
        }
    }

    public bool AtLeastOneCarPartConfigurationAvailable => AvailableCarPartConfigurationsGrouped.Any();

    /// <summary>
    /// With the third of five skins current, CurrentSkinIndex is 2 and the label reads "3/5". A
    /// skin missing from the list gives -1, shown as "0/5".
    /// </summary>
    public string SkinIndexFormattedString => $"{CurrentSkinIndex + 1}/{AvailableSkins.Count}";
    public int? CurrentSkinIndex => AvailableSkins?.IndexOf(CurrentSkin);

    public bool SkinCycleAvailable => AvailableSkins != null && AvailableSkins.Any();

    /// <summary>
    /// A direction of -1 steps back and 1 steps forward, wrapping at both ends. Other values, or a
    /// list with a single skin, leave the selection as it is, but the change flag is still
    /// refreshed.
    /// </summary>
    public void CycleSkin(int direction)
    {
        if (CurrentSkin == null) return;
        
        int currentIndex = AvailableSkins.IndexOf(CurrentSkin);

        if (AvailableSkins.Count > 1)
        {
            switch (direction)
            {
                //Cycle skins backwards
                case -1:
                    // With 4 skins, index 0 wraps to index 3 (^1), and index 2 moves to 1.
                    if (currentIndex != 0)
                    {
                        CurrentSkin = AvailableSkins[currentIndex - 1];
                    }
                    else
                    {
                        CurrentSkin = AvailableSkins[^1];
                    }

                    break;
                //Cycle skins forwards
                case 1:
                    // With 4 skins, index 3 wraps to 0, and index 1 moves to 2.
                    if (currentIndex >= 0 && currentIndex < AvailableSkins.Count - 1)
                    {
                        CurrentSkin = AvailableSkins[currentIndex + 1];
                    }
                    else if (currentIndex == AvailableSkins.Count - 1)
                    {
                        CurrentSkin = AvailableSkins[0];
                    }

                    break;
            }
        }
            
        CheckIfCarStateWasChanged();
    }

    public void CheckIfCarStateWasChanged()
    {
        OnPropertyChanged(nameof(CarStateWasChangedSinceLoad));
    }

    /// <summary>
    /// Nothing is saved without a current skin. The snapshot is retaken only after a successful
    /// save, so a failed save leaves the state marked as changed; the error is logged and shown to
    /// the user.
    /// </summary>
    public void SaveSelectedSkin()
    {
        if (CurrentSkin == null) return;

        try
        {
            LocalCarSkinService.SaveCarState(CurrentSkin, this);

            TempSaveCarState();
        }
        catch (Exception ex)
        {
            FileTools.DebugOutput($"ERROR: Skin saving failed. {ex.Message}");
            MessageBox.Show(ex.Message, "Skin saving error", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }

    /// <summary>
    /// Deletion is offered only for a skin not named "default", only when more than one skin
    /// exists, and only when the current skin differs from the one active at load or at the last
    /// save.
    /// </summary>
    public bool IsDeleteSkinCommandEnabled => CurrentSkin != null &&
                                              !string.Equals(CurrentSkin.Name, "default",
                                                  StringComparison.OrdinalIgnoreCase) && AvailableSkins.Count > 1 &&
                                              CarSkinWasChangedSinceLoad;

    /// <summary>
    /// After the user confirms, the skin folder is removed recursively, the selection moves back
    /// one skin, and everything is reloaded from disk, which also retakes the snapshot. Cancelling
    /// does nothing. Failures are logged and shown to the user.
    /// </summary>
    public void DeleteCurrentSkin()
    {
        if (CurrentSkin == null) return;

        try
        {
            if (HelperFunctions.ShowCustomConfirmationMessageBox(
                    $"{Lang.T("Delete")}?{Environment.NewLine}{Environment.NewLine}{CurrentSkin.Name}{Environment.NewLine}{CurrentSkin.FolderPath}{Environment.NewLine}{Environment.NewLine}{Lang.T("ActionCannotBeReversed")}",
                    Lang.T("Delete_Confirmation"), Lang.T("Delete"), Lang.T("Cancel")))
            {
                Directory.Delete(CurrentSkin.FolderPath, true);
                CycleSkin(-1);
                LoadSkinsAndParts();
            }
        }
        catch (Exception ex)
        {
            FileTools.DebugOutput($"ERROR: Skin delete failed. {ex.Message}");
            MessageBox.Show(ex.Message, "Skin delete error", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
}
