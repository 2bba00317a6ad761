using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AlriRex.ViewModels;

namespace AlriRex.Views;

public partial class MyReplays : ResourceDictionary
{
    public MyReplays()
    {
    }

    /// <summary>
    /// Hands the list's selected replays to SelectedReplaysCommand (bound to the list's Tag), which
    /// enables Play and Delete from them.
    /// </summary>
    private void Replays_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        ListBox listBox = sender as ListBox;
        (listBox.Tag as ICommand).Execute(listBox.SelectedItems);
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
