using System;
using System.Linq;
using System.Windows.Input;
using AdonisUI.Controls;
using AlriRex.Behaviors;
using AlriRex.Framework;
using AlriRex.Utils;
using AlriRex.WndMain.Models.SkinManager;

namespace AlriRex.ViewModels
{
    /// <summary>
    /// The skin manager of the My Cars page: the selected car's skins and part configurations.
    /// Browsing skins is no configuration change, so it never sets PendingChanges; Save writes the
    /// choice into the car folder at once.
    /// </summary>
    public class SkinManagerViewModel : ObservableObject
    {
        public SkinManagerViewModel()
        {
            PreviousSkinCommand = DelegatedCommand.With(o => Car?.CycleSkin(-1));
            NextSkinCommand = DelegatedCommand.With(o => Car?.CycleSkin(1));
            PreviousPreviewCommand = DelegatedCommand.With(o => Car?.CurrentSkin?.CyclePreviews(-1));
            NextPreviewCommand = DelegatedCommand.With(o => Car?.CurrentSkin?.CyclePreviews(1));
            SelectCarPartConfigurationCommand = DelegatedCommand.With(o => SelectCarPartConfiguration((CarPartConfiguration)o));
            SaveSkinCommand = DelegatedCommand.With(o => Car?.SaveSelectedSkin());
            DeleteSkinCommand = DelegatedCommand.WithCondition(o =>
            {
                Car.DeleteCurrentSkin();
                MarkActiveCarPartConfigurations();
            }, o => Car != null && Car.IsDeleteSkinCommandEnabled);
            OpenReadmeCommand = DelegatedCommand.With(o =>
            {
                try
                {
                    Car?.CurrentSkin?.OpenReadmeFile();
                }
                catch (InvalidOperationException ex)
                {
                    MessageBox.Show(ex.Message, "Skin readme error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            });
            OpenSkinURLCommand = DelegatedCommand.With(o => HyperlinkExtension.ProcessURIHyperlink(new Uri(Car.CurrentSkin.URLAddress), false));
        }

        private SkinnableCar _car;
        /// <summary>
        /// The selected car, null when it has no folder.
        /// </summary>
        public SkinnableCar Car
        {
            get => _car;
            private set
            {
                if (SetField(ref _car, value))
                {
                    if (_car != null)
                    {
                        // Saving, cycling and reloading change whether the current skin may be deleted.
                        _car.PropertyChanged += (s, e) => DeleteSkinCommand.RaiseCanExecuteChanged();
                    }
                    DeleteSkinCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public ICommand PreviousSkinCommand { get; }
        public ICommand NextSkinCommand { get; }
        public ICommand PreviousPreviewCommand { get; }
        public ICommand NextPreviewCommand { get; }
        public ICommand SelectCarPartConfigurationCommand { get; }
        public ICommand SaveSkinCommand { get; }
        public Command DeleteSkinCommand { get; }
        public ICommand OpenReadmeCommand { get; }
        public ICommand OpenSkinURLCommand { get; }

        /// <summary>
        /// Loads the skins and parts of the car's folder; no car when it has none.
        /// </summary>
        public void ChangeCar(MyCar car)
        {
            Car = Directory.Exists(car.CarFolder) ? new SkinnableCar(car.CarFolder) : null;
            MarkActiveCarPartConfigurations();
        }

        /// <summary>
        /// Reads the car's skins and parts again (after an import), dropping an unsaved choice.
        /// </summary>
        public void RefreshSkinsAndParts()
        {
            Car?.LoadSkinsAndParts();
            MarkActiveCarPartConfigurations();
        }

        private void SelectCarPartConfiguration(CarPartConfiguration carPartConfiguration)
        {
            Car.AvailableCarPartConfigurationsGrouped.First(x => x.CarPartConfigurations.Contains(carPartConfiguration))
                .CurrentlySelectedCarPartConfiguration = carPartConfiguration;
            Car.CheckIfCarStateWasChanged();
        }

        /// <summary>
        /// IsActive shows each group's current configuration in the view; the view keeps it in step
        /// while the user picks.
        /// </summary>
        private void MarkActiveCarPartConfigurations()
        {
            if (Car == null)
                return;

            foreach (CarPartConfigurationGroup group in Car.AvailableCarPartConfigurationsGrouped)
                foreach (CarPartConfiguration carPartConfiguration in group.CarPartConfigurations)
                    carPartConfiguration.IsActive = carPartConfiguration == group.CurrentlySelectedCarPartConfiguration;
        }
    }
}
