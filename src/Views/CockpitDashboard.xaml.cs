using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AlriRex.ViewModels;

namespace AlriRex.Views;

public partial class CockpitDashboard : ResourceDictionary
{
    public CockpitDashboard()
    {
    }

    /// <summary>
    /// Setting Handled rejects the typed text, so only input the shared numeric check accepts
    /// reaches the box.
    /// </summary>
    private void TextInputNumericOnly(object sender, TextCompositionEventArgs e)
    {
        e.Handled = !ApplicationViewModel.IsValidTextInputNumericOnly(e.Text,
            (sender as TextBox).Text, sender);
    }
}
