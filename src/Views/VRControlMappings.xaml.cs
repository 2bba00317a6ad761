/*
 * Code-behind for a resource dictionary with no handlers.
 */
using System.Windows;
using System.Windows.Controls;
using AlriRex.ViewModels;

namespace AlriRex.Views;

public partial class VRControlMappings : ResourceDictionary
{
    public VRControlMappings()
    {
    }
}
