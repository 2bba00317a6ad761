using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AlriRex.ViewModels;

namespace AlriRex.Views;

public partial class MiveRel : ResourceDictionary
{
    public MiveRel()
    {
    }

    /// <summary>
    /// PasswordBox.Password is not a bindable property, so each change is copied into the view
    /// model by hand.
    /// </summary>
    private void VELVETRAUserPwd_PasswordChanged(object sender, RoutedEventArgs e)
    {
        PasswordBox pwdBox = sender as PasswordBox;
        ((pwdBox).DataContext as MiveRelViewModel).VELVETRAUserPwd = pwdBox.Password;
    }
    /// <summary>
    /// A stored password shows as the placeholder the view model ignores; the box's Tag holds the
    /// bound password.
    /// </summary>
    private void VELVETRAUserPwd_Loaded(object sender, RoutedEventArgs e)
    {
        PasswordBox pwdBox = sender as PasswordBox;
        if (!String.IsNullOrEmpty(pwdBox.Tag as string)) pwdBox.Password = "**********";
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
