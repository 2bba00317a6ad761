/*
 * Code-behind for a user control whose constructor only loads its XAML-defined layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace AlriRex.WndMain.Views.MyCarsSubviews
{
    public partial class SkinManager : UserControl
    {
        public SkinManager()
        {
            InitializeComponent();
        }
    }
}
