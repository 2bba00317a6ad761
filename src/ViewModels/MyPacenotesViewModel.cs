/*
 * Shows per-map MyPacenote settings. The map list, the file list and the on/off switch live on the
 * shared VELVETRAConfigData.Obj, while the chosen map's details are copied into local properties
 * for display. Selecting a map, or running Refresh, reads that map's MyPacenote from
 * PacenoteManager, fills the display fields and rebuilds the file list. Choosing a file or
 * toggling one of the four Differentiate flags writes back through PacenoteManager. Most setters
 * save VELVETRAConfigData.Obj.PendingChanges first and restore it at the end, so these updates
 * leave that flag as it was. Init must run before the commands exist and before the flag getters
 * have an object to read.
 */
using AlriRex.Framework;
using AlriRex.Translations;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Input;

namespace AlriRex.ViewModels
{
    class MyPacenotesViewModel : ViewModel, IApplicationContentView
    {
        // Name and Group are requested by the IApplicationContentView Interface
        public string Name { get { return Lang.T("My_Pacenotes"); } }
        public ApplicationNavigationGroup Group { get { return ApplicationNavigationGroup.Default; } }

        public ObservableCollection<String> NGPMyPacenotesMapList
        {
            // The list is the config object's own collection; this view model only exposes it and
            // never replaces it.
            get { return VELVETRAConfigData.Obj.NGPMyPacenotesMapList; }
        }

        public Boolean NGPMyPacenotes
        {
            get { return VELVETRAConfigData.Obj.NGPMyPacenotes; }
            // SetProperty writes straight into the config field by ref, and PendingChanges is not
            // saved and restored around it as it is in the map, file and flag setters.
            set { SetProperty(ref VELVETRAConfigData.Obj.NGPMyPacenotes, value); }
        }

        public String NGPMyPacenotesPath
        {
            get { return VELVETRAConfigData.Obj.NGPMyPacenotesPath; }
            set { SetProperty(ref VELVETRAConfigData.Obj.NGPMyPacenotesPath, value); }
        }

        public ICommand OpenMyPacenotesFolderCommand
        {
            get;
            private set;
        }
        public ICommand RefreshCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// The selected map's MyPacenote as last read from PacenoteManager; the four Differentiate
        /// properties read and write its fields directly. Init starts it as an empty MyPacenote, so
        /// the getters have an object to read before any map is chosen.
        /// </summary>
        MyPacenote currentStage_myPacenote;
        public Boolean NGPMyPacenotesDifferentiateM
        {
            get { return currentStage_myPacenote.DifferentiateM; }
            set
            {
                // PendingChanges is remembered here and put back after the write-back, so toggling
                // a flag leaves it as it was, whatever SetProperty or PacenoteManager does to it
                // in between. The other three flag setters follow the same pattern.
                bool orgPendingChanges = VELVETRAConfigData.Obj.PendingChanges;
                // Only a real change is written back to PacenoteManager, so assigning the same
                // value writes nothing.
                if (SetProperty(ref currentStage_myPacenote.DifferentiateM, value))
                {
                    // The whole MyPacenote object is passed with the selected map name, so the
                    // other three flags are stored along with the one that changed.
                    PacenoteManager.SetMyPacenoteSettings(NGPMyPacenoteSelectedMap, currentStage_myPacenote);
                }
                VELVETRAConfigData.Obj.PendingChanges = orgPendingChanges;
            }
        }
        public Boolean NGPMyPacenotesDifferentiateN
        {
            get { return currentStage_myPacenote.DifferentiateN; }
            set
            {
                bool orgPendingChanges = VELVETRAConfigData.Obj.PendingChanges;
                if (SetProperty(ref currentStage_myPacenote.DifferentiateN, value))
                {
                    PacenoteManager.SetMyPacenoteSettings(NGPMyPacenoteSelectedMap, currentStage_myPacenote);
                }
                VELVETRAConfigData.Obj.PendingChanges = orgPendingChanges;
            }
        }
        public Boolean NGPMyPacenotesDifferentiateE
        {
            get { return currentStage_myPacenote.DifferentiateE; }
            set
            {
                bool orgPendingChanges = VELVETRAConfigData.Obj.PendingChanges;
                if (SetProperty(ref currentStage_myPacenote.DifferentiateE, value))
                {
                    PacenoteManager.SetMyPacenoteSettings(NGPMyPacenoteSelectedMap, currentStage_myPacenote);
                }
                VELVETRAConfigData.Obj.PendingChanges = orgPendingChanges;
            }
        }
        public Boolean NGPMyPacenotesDifferentiateO
        {
            get { return currentStage_myPacenote.DifferentiateO; }
            set
            {
                bool orgPendingChanges = VELVETRAConfigData.Obj.PendingChanges;
                if (SetProperty(ref currentStage_myPacenote.DifferentiateO, value))
                {
                    PacenoteManager.SetMyPacenoteSettings(NGPMyPacenoteSelectedMap, currentStage_myPacenote);
                }
                VELVETRAConfigData.Obj.PendingChanges = orgPendingChanges;
            }
        }

        private string _NGPMyPacenoteSelectedMap;
        public string NGPMyPacenoteSelectedMap
        {
            get { return _NGPMyPacenoteSelectedMap; }
            set
            {
                bool orgPendingChanges = VELVETRAConfigData.Obj.PendingChanges;
                // Only a different map name triggers the reload; selecting the same name again
                // does nothing beyond restoring PendingChanges.
                if (SetProperty(ref _NGPMyPacenoteSelectedMap, value))
                {
                    UpdateSelectedMapAttributes();
                }

                VELVETRAConfigData.Obj.PendingChanges = orgPendingChanges;
            }
        }

        /// <summary>
        /// Copies the selected map's MyPacenote into the display properties. When
        /// updatePacenotesFileList is true, it also rebuilds the file list and its selection. A
        /// null or empty map name returns at once and leaves every display field and
        /// currentStage_myPacenote unchanged. Refresh and the map setter pass true, and the file
        /// setter passes false.
        /// </summary>
        private void UpdateSelectedMapAttributes(Boolean updatePacenotesFileList = true)
        {
            if (string.IsNullOrEmpty(_NGPMyPacenoteSelectedMap)) return;

            MyPacenote myPacenote_SelectedMap = PacenoteManager.GetMyPacenoteDataForMap(_NGPMyPacenoteSelectedMap);

            NGPMyPacenoteActiveStatus = myPacenote_SelectedMap.ActiveStatus;
            // "default" and "latest" are the two fixed modes, and any other status shows only the
            // file name. For example, status "latest" with file "a.txt" shows "(latest) a.txt".
            if (myPacenote_SelectedMap.ActiveStatus == "default")
            {
                NGPMyPacenoteActivePacenoteFileName = "(default)";
            }
            else if (myPacenote_SelectedMap.ActiveStatus == "latest")
            {
                NGPMyPacenoteActivePacenoteFileName = "(latest) " + myPacenote_SelectedMap.ActivePacenoteFileName;
            }
            else
            {
                NGPMyPacenoteActivePacenoteFileName = myPacenote_SelectedMap.ActivePacenoteFileName;
            }

            // A null MapName stays null through the ?. operator instead of throwing.
            NGPMyPacenoteMapName = myPacenote_SelectedMap.MapName?.ToUpper();
            NGPMyPacenoteMapID = myPacenote_SelectedMap.MapID;
            // DateTime.MinValue stands for no timestamp and gives an empty string. The colons are
            // quoted so they print as ':' whatever the culture's time separator is, and HH gives a
            // 24-hour clock.
            NGPMyPacenoteCreateTimestamp =
                myPacenote_SelectedMap.CreateTimestamp > DateTime.MinValue
                    ? myPacenote_SelectedMap.CreateTimestamp.ToString("yyyy-MM-dd HH':'mm':'ss")
                    : "";
            NGPMyPacenoteConfigPacenote = myPacenote_SelectedMap.ConfigPacenote;
            NGPMyPacenoteConfigRange = myPacenote_SelectedMap.ConfigRange;

            if (updatePacenotesFileList)
            {
                // The two fixed choices always come first and in this order. The file setter
                // relies on their positions 0 and 1 to map them back to "default" and "latest".
                NGPMyPacenotesFileList.Clear();
                NGPMyPacenotesFileList.Add("default pacenotes");
                NGPMyPacenotesFileList.Add("latest MyPacenote");
                if (myPacenote_SelectedMap.PacenoteFileList != null)
                {
                    for (int i = 0; i < myPacenote_SelectedMap.PacenoteFileList.Count; i++)
                    {
                        NGPMyPacenotesFileList.Add(myPacenote_SelectedMap.PacenoteFileList[i]);
                    }
                }

                // Setting the selection goes through its setter, which writes the same status back
                // to PacenoteManager and reloads with false, so the list just built is not cleared
                // again.
                if (myPacenote_SelectedMap.ActiveStatus == "default")
                {
                    NGPMyPacenoteSelectedPacenoteFile = "default pacenotes";
                }
                else if (myPacenote_SelectedMap.ActiveStatus == "latest")
                {
                    NGPMyPacenoteSelectedPacenoteFile = "latest MyPacenote";
                }
                else
                {
                    NGPMyPacenoteSelectedPacenoteFile = myPacenote_SelectedMap.ActivePacenoteFileName;
                }
            }

            // The stage's own object is taken as it was read, so neither stage's flags are changed
            // or saved here; the views only read the four flags again.
            currentStage_myPacenote = myPacenote_SelectedMap;
            RaisePropertyChanged(nameof(NGPMyPacenotesDifferentiateM));
            RaisePropertyChanged(nameof(NGPMyPacenotesDifferentiateN));
            RaisePropertyChanged(nameof(NGPMyPacenotesDifferentiateE));
            RaisePropertyChanged(nameof(NGPMyPacenotesDifferentiateO));
        }

        private string _NGPMyPacenoteMapName;
        public string NGPMyPacenoteMapName
        {
            get { return _NGPMyPacenoteMapName; }
            set { SetProperty(ref _NGPMyPacenoteMapName, value); }
        }

        private int _NGPMyPacenoteMapID;
        public int NGPMyPacenoteMapID
        {
            get { return _NGPMyPacenoteMapID; }
            set { SetProperty(ref _NGPMyPacenoteMapID, value); }
        }

        private string _NGPMyPacenoteCreateTimestamp;
        public string NGPMyPacenoteCreateTimestamp
        {
            get { return _NGPMyPacenoteCreateTimestamp; }
            set { SetProperty(ref _NGPMyPacenoteCreateTimestamp, value); }
        }

        private string _NGPMyPacenoteConfigPacenote;
        public string NGPMyPacenoteConfigPacenote
        {
            get { return _NGPMyPacenoteConfigPacenote; }
            set { SetProperty(ref _NGPMyPacenoteConfigPacenote, value); }
        }

        private string _NGPMyPacenoteConfigRange;
        public string NGPMyPacenoteConfigRange
        {
            get { return _NGPMyPacenoteConfigRange; }
            set { SetProperty(ref _NGPMyPacenoteConfigRange, value); }
        }

        private string _NGPMyPacenoteActiveStatus;
        public string NGPMyPacenoteActiveStatus
        {
            get { return _NGPMyPacenoteActiveStatus; }
            set { SetProperty(ref _NGPMyPacenoteActiveStatus, value); }
        }

        private string _NGPMyPacenoteActivePacenoteFileName;
        public string NGPMyPacenoteActivePacenoteFileName
        {
            get { return _NGPMyPacenoteActivePacenoteFileName; }
            set { SetProperty(ref _NGPMyPacenoteActivePacenoteFileName, value); }
        }

        public ObservableCollection<String> NGPMyPacenotesFileList
        {
            get { return VELVETRAConfigData.Obj.NGPMyPacenotesFileList; }
        }

        private string _NGPMyPacenoteSelectedPacenoteFile;
        public string NGPMyPacenoteSelectedPacenoteFile
        {
            get { return _NGPMyPacenoteSelectedPacenoteFile; }
            set
            {
                bool orgPendingChanges = VELVETRAConfigData.Obj.PendingChanges;
                // The write-back runs only when the selection really changed and is not null or
                // empty, so a cleared selection writes nothing.
                if (SetProperty(ref _NGPMyPacenoteSelectedPacenoteFile, value) && !string.IsNullOrEmpty(value))
                {
                    string pacenoteFileName;
                    // The entry is mapped by position: index 0 sends "default", index 1 sends
                    // "latest", and any other index sends the entry text itself. For example,
                    // picking a third entry "x.txt" sends "x.txt".
                    int selectedIndex = NGPMyPacenotesFileList.IndexOf(_NGPMyPacenoteSelectedPacenoteFile);
                    if (selectedIndex == 0)
                    {
                        pacenoteFileName = "default";
                    }
                    else if (selectedIndex == 1)
                    {
                        pacenoteFileName = "latest";
                    }
                    else
                    {
                        pacenoteFileName = _NGPMyPacenoteSelectedPacenoteFile;
                    }

                    PacenoteManager.SetMyPacenoteSelectedPacenoteFile(NGPMyPacenoteSelectedMap, pacenoteFileName);
                    // Passing false refreshes only the display fields, so the list and the
                    // selection being set here are not rebuilt from inside this setter.
                    UpdateSelectedMapAttributes(false);
                }

                VELVETRAConfigData.Obj.PendingChanges = orgPendingChanges;
            }
        }

        /// <summary>
        /// Rescans the map list first, then reloads the selected map together with its file list,
        /// restoring PendingChanges afterwards as the setters do.
        /// </summary>
        private void Refresh()
        {
            bool orgPendingChanges = VELVETRAConfigData.Obj.PendingChanges;
            PacenoteManager.UpdateMyPacenoteMapList();
            UpdateSelectedMapAttributes();
            VELVETRAConfigData.Obj.PendingChanges = orgPendingChanges;
        }
        private void OpenMyPacenotesFolder()
        {
            // Nothing happens when the configured path is "disabled" in any letter case, "0",
            // empty, or two characters or fewer. The length test also keeps the character checks
            // below within range.
            if (string.Compare(VELVETRAConfigData.Obj.NGPMyPacenotesPath, "disabled", true) != 0 &&
                VELVETRAConfigData.Obj.NGPMyPacenotesPath != "0" &&
                !string.IsNullOrEmpty(VELVETRAConfigData.Obj.NGPMyPacenotesPath) &&
                VELVETRAConfigData.Obj.NGPMyPacenotesPath.Length > 2)
            {
                PacenoteManager.UpdateMyPacenoteMapList();
                string pacenotesPath = VELVETRAConfigData.Obj.NGPMyPacenotesPath;
                // A path whose second character is not ':' and whose first is not '\' is treated
                // as relative to RBRRootPath. For example, Plugins\Notes under root C:\Game
                // becomes C:\Game\Plugins\Notes.
                if (pacenotesPath[1] != ':' && pacenotesPath[0] != '\\')
                {
                    pacenotesPath = VELVETRAConfigData.Obj.RBRRootPath + "\\" + pacenotesPath;
                }

                // When the selected map has its own subfolder, Explorer opens that subfolder
                // instead of the base folder.
                if (!string.IsNullOrEmpty(_NGPMyPacenoteSelectedMap) &&
                    System.IO.Directory.Exists(pacenotesPath + "\\" + _NGPMyPacenoteSelectedMap))
                {
                    pacenotesPath = pacenotesPath + "\\" + _NGPMyPacenoteSelectedMap;
                }

                if (System.IO.Directory.Exists(pacenotesPath))
                {
                    System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo();

                    startInfo.FileName = "explorer.exe";
                    // The quotes keep a path that contains spaces as a single argument.
                    startInfo.Arguments = "\"" + pacenotesPath + "\"";

                    System.Diagnostics.Process.Start(startInfo);
                }
                else
                {
                    // A missing folder is reported with the translated path-not-found message,
                    // showing the exact path that was tried.
                    System.Windows.MessageBox.Show(
                        string.Format(Lang.T("ErrorMsg_PathNotFound"), pacenotesPath),
                        "GalveVia_Launcher - MyPacenotes", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                }
            }
        }

        private bool _isLoading;
        public bool IsLoading
        {
            get { return _isLoading; }
            set { SetProperty(ref _isLoading, value); }
        }

        /// <summary>
        /// Runs once: it creates the empty stage object and both commands, then sets
        /// AlreadyInitialized. Because the flag is set last, an exception is only logged and leaves
        /// it false, so a later call tries again.
        /// </summary>
        public void Init()
        {
            if (!AlreadyInitialized)
            {
                try
                {
                    currentStage_myPacenote = new MyPacenote();
                    OpenMyPacenotesFolderCommand = DelegatedCommand.With(_ => OpenMyPacenotesFolder());
                    RefreshCommand = DelegatedCommand.With(_ => Refresh());

                    AlreadyInitialized = true;
                }
                catch (Exception exc)
                {
                    FileTools.DebugOutput("ERROR. MyPacenotesView initialization error.");
                    FileTools.DebugOutput(exc.ToString());
                }
            }
        }
    }
}
