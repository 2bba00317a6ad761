using System.Collections.ObjectModel;
using AlriRex.Framework;

namespace AlriRex.ViewModels
{
    /// <summary>
    /// View model of the welcome tips window: the tips and the "do not show again" choice.
    /// </summary>
    internal class WelcomeTipsViewModel : ViewModel
    {
        /// <summary>
        /// The tips that WelcomeTipsWindow reads from the language's tips folder.
        /// </summary>
        public ObservableCollection<WelcomeTipsItem> WelcomeTipsList
        {
            get { return VELVETRAConfigData.Obj.WelcomeTipsList; }
        }

        /// <summary>
        /// "Do not show again": saved at once as [TorneVan] HideWelcomeTips in
        /// tornevan\Configs\default.ini, where the settings are read at start. It is not a
        /// pending change, so it bypasses SetProperty. The property list entry is updated too, so
        /// a later Apply that writes the profile keeps the new value.
        /// </summary>
        public bool HideWelcomeTips
        {
            get { return VELVETRAConfigData.Obj.HideWelcomeTips; }
            set
            {
                if (VELVETRAConfigData.Obj.HideWelcomeTips != value)
                {
                    VELVETRAConfigData.Obj.HideWelcomeTips = value;
                    INIFile defaultIniFile = new INIFile(VELVETRAConfigData.Obj.RBRRootPath + "\\tornevan\\Configs\\default.ini");
                    defaultIniFile.WriteValueBool("TorneVan", "HideWelcomeTips", value, INIFile.BoolValueType.TrueFalse);
                    RaisePropertyChanged(nameof(HideWelcomeTips));
                }
            }
        }
    }
}
