// Stand-in for AdonisUI's AdonisWindow (the AdonisUI package is not served by the registry):
// a plain WPF window, which is all the program uses of it.
using System.Windows;

namespace AdonisUI.Controls
{
    /// <summary>
    /// Window base class of the program's windows.
    /// </summary>
    public class AdonisWindow : Window
    {
    }
}
