/*
 * Code-behind resource dictionary that filters keystrokes typed into numeric text boxes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AlriRex.ViewModels;

namespace AlriRex.Views;

public partial class MyCars : ResourceDictionary
{
    public MyCars()
    {
    }

    private void TextInputNumericOnly(object sender, TextCompositionEventArgs e)
    {
        // Setting Handled discards any text the validator rejects.
        e.Handled = !ApplicationViewModel.IsValidTextInputNumericOnly(e.Text,
            (sender as TextBox).Text, sender);
    }
}
