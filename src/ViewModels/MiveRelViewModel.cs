/*
 * Exposes the settings held in the shared VELVETRAConfigData.Obj to a settings view. Most
 * properties pass straight through: each setter calls SetProperty on the config field and raises a
 * change notification under the view-model property's name. A few setters do more. Picking a
 * language switches TranslationSource's Instance.CurrentCulture, falling back to English. Picking
 * a co-driver archive rebuilds the option list from that archive and selects its first entry. The
 * rally-radio edit property can append a new entry to its list. The collections returned are the
 * config's own ObservableCollection objects, so the view edits them in place.
 */
using System;
using System.Globalization;
using System.Collections.ObjectModel;

using AlriRex.Framework;
using static AlriRex.Translations.TranslationSource;

namespace AlriRex.ViewModels
{
    /// <summary>
    /// Settings page view model; every property reads and writes straight through to the shared
    /// VELVETRAConfigData.Obj, so changes here affect that object immediately.
    /// </summary>
    class MiveRelViewModel : ViewModel, IApplicationContentView
    {

        /// <summary>
        /// The only state kept in the view model itself; every other value lives on the shared
        /// config object.
        /// </summary>
        bool _isLoading;

        /// <summary>
        /// A fixed identifier that does not depend on the config.
        /// </summary>
        public string Name { get { return "MiveRel"; } }
        public ApplicationNavigationGroup Group { get { return ApplicationNavigationGroup.Default; } }
        public bool IsLoading { get { return _isLoading; } set { SetProperty(ref _isLoading, value, "IsLoading"); } }

        /// <summary>
        /// Returns the config's collection object itself rather than a copy, so items the view adds
        /// or removes change the shared list.
        /// </summary>
        public ObservableCollection<string> TorneVanLangList { get { return VELVETRAConfigData.Obj.TorneVanLangList; } }
        public string TorneVanLang
        {
            get { return VELVETRAConfigData.Obj.TorneVanLang; }
            set
            {
                // Culture switching runs only when SetProperty reports a change, so choosing the
                // already-selected entry does nothing.
                if (SetProperty(ref VELVETRAConfigData.Obj.TorneVanLang, value, "TorneVanLang"))
                {
                    try
                    {
                        // The culture name is taken from between the "(" and ")" tags of the
                        // selection, the same form as "English (en)" in the fallback message. If
                        // the helper or the CultureInfo constructor throws, the catch below takes
                        // over.
                        CultureInfo myCultureInfo = new CultureInfo(HelperFunctions.SubstringBetweenTags(value, "(", ")"));
                        Instance.CurrentCulture = myCultureInfo;
                    }
                    catch
                    {
                        FileTools.DebugOutput("WARNING. Invalid language selection " + value + ". Using the default language English (en)");
                        Instance.CurrentCulture = new CultureInfo("en");
                        // The stored selection is reset to the first list entry, which assumes
                        // TorneVanLangList is non-empty and that its first entry names the English
                        // fallback set just above.
                        SetProperty(ref VELVETRAConfigData.Obj.TorneVanLang, VELVETRAConfigData.Obj.TorneVanLangList[0], "TorneVanLang");
                    }
                }
            }
        }

        /// <summary>
        /// Returns WPF Visibility names as strings for binding. An install type other than VELVETRA
        /// or RBRTM leaves both this and the next property "Collapsed".
        /// </summary>
        public string IsVELVETRAInstallType { get { return VELVETRAConfigData.Obj.InstallType == VELVETRAConfigData.RBRInstallType.VELVETRA ? "Visible" : "Collapsed"; } }
        public string IsRBRTMInstallType { get { return VELVETRAConfigData.Obj.InstallType == VELVETRAConfigData.RBRInstallType.RBRTM ? "Visible" : "Collapsed"; } }

        public string VELVETRAUserName { get { return VELVETRAConfigData.Obj.VELVETRAUserName; } set { SetProperty(ref VELVETRAConfigData.Obj.VELVETRAUserName, value, "VELVETRAUserName"); } }
        public string VELVETRAUserPwd
        {
            get { return VELVETRAConfigData.Obj.VELVETRAUserPwd; }
            set
            {
                // A value of exactly ten asterisks is ignored and the stored value stays
                // unchanged. Any other value, including an empty string, is stored.
                if (value != "**********") SetProperty(ref VELVETRAConfigData.Obj.VELVETRAUserPwd, value, "VELVETRAUserPwd");
            }
        }
        public bool VELVETRAWebAutologon { get { return VELVETRAConfigData.Obj.VELVETRAWebAutologon; } set { SetProperty(ref VELVETRAConfigData.Obj.VELVETRAWebAutologon, value, "VELVETRAWebAutologon"); } }

        public bool VELVETRADefaultMenu { get { return VELVETRAConfigData.Obj.VELVETRADefaultMenu; } set { SetProperty(ref VELVETRAConfigData.Obj.VELVETRADefaultMenu, value, "VELVETRADefaultMenu"); } }
        public bool VELVETRARallySchoolMenuReplacement { get { return VELVETRAConfigData.Obj.VELVETRARallySchoolMenuReplacement; } set { SetProperty(ref VELVETRAConfigData.Obj.VELVETRARallySchoolMenuReplacement, value, "VELVETRARallySchoolMenuReplacement"); } }

        public bool RBRTransparentMenuBackground { get { return VELVETRAConfigData.Obj.RBRTransparentMenuBackground; } set { SetProperty(ref VELVETRAConfigData.Obj.RBRTransparentMenuBackground, value, "RBRTransparentMenuBackground"); } }
        public bool NGPKeepRBRAliveInBackground { get { return VELVETRAConfigData.Obj.NGPKeepRBRAliveInBackground; } set { SetProperty(ref VELVETRAConfigData.Obj.NGPKeepRBRAliveInBackground, value, "NGPKeepRBRAliveInBackground"); } }
        /// <summary>
        /// The property name differs from the config field MinimizeOnRBRBootup, and the
        /// notification uses the view-model name.
        /// </summary>
        public bool VELVETRAMinimizeOnRBRBootup { get { return VELVETRAConfigData.Obj.MinimizeOnRBRBootup; } set { SetProperty(ref VELVETRAConfigData.Obj.MinimizeOnRBRBootup, value, "VELVETRAMinimizeOnRBRBootup"); } }
        public bool VELVETRAGasketFix { get { return VELVETRAConfigData.Obj.VELVETRAGasketFix; } set { SetProperty(ref VELVETRAConfigData.Obj.VELVETRAGasketFix, value, "VELVETRAGasketFix"); } }
        public bool NGPOverrideReplayTimeResultMessage { get { return VELVETRAConfigData.Obj.NGPOverrideReplayTimeResultMessage; } set { SetProperty(ref VELVETRAConfigData.Obj.NGPOverrideReplayTimeResultMessage, value, "NGPOverrideReplayTimeResultMessage"); } }
        /// <summary>
        /// Stored as given, with no range check on the number of seconds.
        /// </summary>
        public int NGPOverrideReplayTimeResultMessageSecs { get { return VELVETRAConfigData.Obj.NGPOverrideReplayTimeResultMessageSecs; } set { SetProperty(ref VELVETRAConfigData.Obj.NGPOverrideReplayTimeResultMessageSecs, value, "NGPOverrideReplayTimeResultMessageSecs"); } }

        public bool RBRAudioFMOD { get { return VELVETRAConfigData.Obj.RBRAudioFMOD; } set { SetProperty(ref VELVETRAConfigData.Obj.RBRAudioFMOD, value, "RBRAudioFMOD"); } }
        /// <summary>
        /// The volume is stored without clamping, so any int the view supplies reaches the config.
        /// </summary>
        public int RBRAudioFMODVolume { get { return VELVETRAConfigData.Obj.RBRAudioFMODVolume; } set { SetProperty(ref VELVETRAConfigData.Obj.RBRAudioFMODVolume, value, "RBRAudioFMODVolume"); } }

        public bool RBROverrideRaceName { get { return VELVETRAConfigData.Obj.RBROverrideRaceName; } set { SetProperty(ref VELVETRAConfigData.Obj.RBROverrideRaceName, value, "RBROverrideRaceName"); } }
        public string RBRRaceName { get { return VELVETRAConfigData.Obj.RBRRaceName; } set { SetProperty(ref VELVETRAConfigData.Obj.RBRRaceName, value, "RBRRaceName"); } }

        /// <summary>
        /// Backed by the config's NGPCarMenuRallyRadioList, the same collection that
        /// NGPRallyRadioEditedItem appends to.
        /// </summary>
        public ObservableCollection<string> NGPRallyRadioList { get { return VELVETRAConfigData.Obj.NGPCarMenuRallyRadioList; } }

        public ObservableCollection<string> RBRCoDriverArchiveFileList { get { return VELVETRAConfigData.Obj.RBRCoDriverArchiveFileList; } }
        public string RBRCoDriverArchiveFile
        {
            get { return VELVETRAConfigData.Obj.RBRCoDriverArchiveFile; }
            set
            {
                if (SetProperty(ref VELVETRAConfigData.Obj.RBRCoDriverArchiveFile, value, "RBRCoDriverArchiveFile"))
                {
                    // The option list is cleared before it is refilled, so options from the
                    // previously selected archive never remain.
                    RBRCoDriverOptionList.Clear();
                    // The archive path is built from the root path plus the selected name, so
                    // choosing "X" reads CoDriverMod-X.zip under velvetra_installer_files.
                    FileTools.GetArchiveFileContent(VELVETRAConfigData.Obj.RBRRootPath + @"\velvetra_installer_files\CoDriverMod-" + value + ".zip", RBRCoDriverOptionList, true, 1, 2);
                    // If the archive yields no entries, the option is set to an empty string
                    // rather than left on a stale value.
                    RBRCoDriverOption = RBRCoDriverOptionList.Count > 0 ? RBRCoDriverOptionList[0] : "";
                }
            }
        }
        public ObservableCollection<string> RBRCoDriverOptionList { get { return VELVETRAConfigData.Obj.RBRCoDriverOptionList; } }
        public string RBRCoDriverOption
        {
            get { return VELVETRAConfigData.Obj.RBRCoDriverOption; }
            set { SetProperty(ref VELVETRAConfigData.Obj.RBRCoDriverOption, value, "RBRCoDriverOption"); }
        }

        /// <summary>
        /// The index is passed through with no check against the length of the rally-radio list.
        /// </summary>
        public int NGPRallyRadioAPIIdx { get { return VELVETRAConfigData.Obj.NGPCarMenuRallyRadioAPIIdx; } set { SetProperty(ref VELVETRAConfigData.Obj.NGPCarMenuRallyRadioAPIIdx, value, "NGPRallyRadioAPIIdx"); } }
        public string NGPRallyRadio { get { return VELVETRAConfigData.Obj.NGPCarMenuRallyRadio; } set { SetProperty(ref VELVETRAConfigData.Obj.NGPCarMenuRallyRadio, value, "NGPRallyRadio"); } }

        public string NGPRallyRadioEditedItem
        {
            // Reads and writes go through NGPRallyRadio, so both raise notifications under the
            // name "NGPRallyRadio".
            get { return NGPRallyRadio; }
            set
            {
                // An edit is accepted only while no radio is selected. For example, with
                // NGPRallyRadio null, typing "X" appends "X" to the list if it is absent and
                // selects it. Later edits then return here without doing anything, because the
                // selection is no longer null.
                if (NGPRallyRadio != null) return;
                if (!String.IsNullOrEmpty(value))
                {
                    // The IndexOf check keeps the list free of duplicates when the typed text
                    // already matches an entry.
                    if (VELVETRAConfigData.Obj.NGPCarMenuRallyRadioList.IndexOf(value) < 0)
                    {
                        VELVETRAConfigData.Obj.NGPCarMenuRallyRadioList.Add(value);
                    }
                    NGPRallyRadio = value;
                }
            }
        }

        public bool NGPHidePressESCForAssistanceMessage { get { return VELVETRAConfigData.Obj.NGPHidePressESCForAssistanceMessage; } set { SetProperty(ref VELVETRAConfigData.Obj.NGPHidePressESCForAssistanceMessage, value, "NGPHidePressESCForAssistanceMessage"); } }
        public bool NGPHideWrongWayMessage { get { return VELVETRAConfigData.Obj.NGPHideWrongWayMessage; } set { SetProperty(ref VELVETRAConfigData.Obj.NGPHideWrongWayMessage, value, "NGPHideWrongWayMessage"); } }

        /// <summary>
        /// The index is stored as given, with no check against a list of clock types.
        /// </summary>
        public int VELVETRAStartClockTypeIdx { get { return VELVETRAConfigData.Obj.VELVETRAStartClockTypeIdx; } set { SetProperty(ref VELVETRAConfigData.Obj.VELVETRAStartClockTypeIdx, value, "VELVETRAStartClockTypeIdx"); } }


        /// <summary>
        /// Guarded by the AlreadyInitialized flag, so only the first call does anything. That call
        /// only sets the flag, and the catch would log any exception through FileTools.DebugOutput.
        /// </summary>
        public void Init()
        {
            if (!AlreadyInitialized)
            {
                try
                {
                    AlreadyInitialized = true;
                }
                catch (Exception exc)
                {
                    FileTools.DebugOutput("ERROR. MiveRelView initialization error.");
                    FileTools.DebugOutput(exc.ToString());
                }
            }
        }

    }
}
