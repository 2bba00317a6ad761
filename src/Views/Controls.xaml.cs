using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using AlriRex.Behaviors;
using AlriRex.ViewModels;

namespace AlriRex.Views;

public partial class Controls : ResourceDictionary
{
    public Controls()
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

    /// <summary>
    /// Opens the link's target (a .reg or readme file, or notepad:///path) through the shared
    /// link handling instead of the browser.
    /// </summary>
    private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
    {
        HyperlinkExtension.ProcessURIHyperlink(e.Uri, false);
        e.Handled = true;
    }
}
