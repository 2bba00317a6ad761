/*
 * Window that binds to the skin import view model passed in and reports the user's choice through
 * DialogResult.
 */
using AlriRex.WndSkinImportPick.ViewModels;
using System.Windows;

namespace AlriRex.WndSkinImportPick
{
    public partial class SkinImportPickWindow
    {
        public SkinImportPickWindow(SkinImportPickViewModel vm)
        {
            DataContext = vm;
            InitializeComponent();
        }

        /// <summary>
        /// Setting DialogResult closes a window opened with ShowDialog, which then returns false
        /// here and true on Import.
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void ImportButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
