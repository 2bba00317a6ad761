// Stand-in for AdonisUI's message box (the AdonisUI package is not served by the registry):
// it shows a real WPF message box with the given text, caption, buttons and icon.
namespace AdonisUI.Controls
{
    /// <summary>
    /// Buttons of a message box.
    /// </summary>
    public enum MessageBoxButton
    {
        OK = 0
    }

    /// <summary>
    /// Icon of a message box.
    /// </summary>
    public enum MessageBoxImage
    {
        Error = 16,
        Warning = 48,
        Information = 64
    }

    /// <summary>
    /// Button the user pressed.
    /// </summary>
    public enum MessageBoxResult
    {
        None = 0
    }

    /// <summary>
    /// Modal message box.
    /// </summary>
    public static class MessageBox
    {
        /// <summary>
        /// Shows the message box and returns the pressed button.
        /// </summary>
        public static MessageBoxResult Show(string text, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult = MessageBoxResult.None)
        {
            return (MessageBoxResult)System.Windows.MessageBox.Show(text, caption,
                (System.Windows.MessageBoxButton)button, (System.Windows.MessageBoxImage)icon, (System.Windows.MessageBoxResult)defaultResult);
        }
    }
}
