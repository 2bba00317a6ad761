using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows.Controls;
using AlriRex.Framework;
using AlriRex.Translations;

namespace AlriRex.ViewModels
{
    /// <summary>
    /// Window a view model is made for.
    /// </summary>
    public enum ApplicationWindowType
    {
        MainWindow,
        ControlMappingsWindow
    }

    /// <summary>
    /// View model of the main window (its pages) and of the VR control mappings window (its
    /// mappings).
    /// </summary>
    internal class ApplicationViewModel : ViewModel
    {
        /// <summary>
        /// The pages of the main window, listed by group.
        /// </summary>
        public ObservableCollection<IApplicationContentView> Pages { get; } = new();

        /// <summary>
        /// The Screen & graphics page, whose VR and triples switches the main window also shows.
        /// </summary>
        public ScreenViewModel ScreenPage { get; }

        /// <summary>
        /// The VR control mappings of the control mappings window.
        /// </summary>
        public ObservableCollection<CommandableControlMappingItem> ControlMappings
        {
            get { return VELVETRAConfigData.Obj.RSFVRControlsList; }
        }

        public string AppVersionText
        {
            get { return VELVETRAConfigData.Obj.AppVersionText; }
        }

        private IApplicationContentView _selectedPage;

        /// <summary>
        /// The page shown. A page is initialized the first time it is selected.
        /// </summary>
        public IApplicationContentView SelectedPage
        {
            get { return _selectedPage; }
            set
            {
                if (value != null && value != _selectedPage)
                {
                    value.Init();
                    _selectedPage = value;
                    RaisePropertyChanged(nameof(SelectedPage));
                    VELVETRAConfigData.Obj.OnSelectedPageChanged();
                }
            }
        }

        public ApplicationViewModel(ApplicationWindowType windowType)
        {
            if (windowType == ApplicationWindowType.MainWindow)
            {
                ScreenPage = new ScreenViewModel();
                Pages.Add(ScreenPage);
                Pages.Add(new ControlsViewModel());
                Pages.Add(new CockpitDashboardViewModel());
                Pages.Add(new MiveRelViewModel());
                Pages.Add(new MyPacenotesViewModel());
                Pages.Add(new MyReplaysViewModel());
                Pages.Add(new MyCarsViewModel());
                Pages.Add(new PluginsViewModel());
                Pages.Add(new RaceStatsViewModel());
                SelectedPage = Pages[0];

                // The page names are translated texts: a new language renames them.
                TranslationSource.Instance.PropertyChanged += (sender, e) =>
                {
                    foreach (ViewModel page in Pages)
                    {
                        page.RaisePropertyChanged(nameof(IApplicationContentView.Name));
                    }
                };
            }
        }

        /// <summary>
        /// True when the typed text keeps the text box's text a number.
        /// </summary>
        public static bool IsValidTextInputNumericOnly(string text, string currentText, object sender)
        {
            string newText = currentText ?? "";
            if (sender is TextBox textBox)
            {
                newText = newText.Remove(textBox.SelectionStart, textBox.SelectionLength).Insert(textBox.SelectionStart, text);
            }
            else
            {
                newText += text;
            }
            return newText == "-" || double.TryParse(newText.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out _);
        }
    }
}
