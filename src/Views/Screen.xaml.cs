using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using AlriRex.Behaviors;
using AlriRex.ViewModels;

namespace AlriRex.Views;

public partial class Screen : ResourceDictionary
{
    public Screen()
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
    /// Opens the link of the page (the foveated rendering info, the VR plugin's settings file).
    /// </summary>
    private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
    {
        HyperlinkExtension.ProcessURIHyperlink(e.Uri, false);
        e.Handled = true;
    }
}
