/*
 * Lists replay files in VisibleReplays, filtered by HideRetiredRaces and FilterKeyword, and acts
 * on the rows held in SelectedReplays. Init builds every command and does the first load. The two
 * filter setters reload through RefreshCommand, so they need Init to have run first. A view passes
 * its selection through SelectedReplaysCommand, which also re-checks whether Play and Delete may
 * run. Playing either hands the replay to a running game through RBRIntegrator or starts the game
 * executable with replay arguments.
 */
using AdonisUI.Controls;
using AlriRex.Framework;
using AlriRex.Translations;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AlriRex.ViewModels
{
    class MyReplaysViewModel : ViewModel, IApplicationContentView
    {
        /// <summary>
        /// These values are passed unchanged to RBRIntegrator's SendRBRCommand and WaitRBRMode.
        /// </summary>
        private const int RaceManagerWindow = 14593793;
        private const int JumpModeCommand = 2;
        private const int LaunchReplayCommand = 1;
        private const int GeneralMenusMode = 3;

        // Name and Group are requested by the IApplicationContentView Interface
        public String Name { get { return Lang.T("My_Replays"); } }
        public ApplicationNavigationGroup Group { get { return ApplicationNavigationGroup.Default; } }

        private bool _isLoading;
        public bool IsLoading
        {
            get { return _isLoading; }
            set { SetProperty(ref _isLoading, value); }
        }

        public MyReplaysViewModel()
        {
            VisibleReplays = new ObservableCollection<Replay>();
            SelectedReplays = new ObservableCollection<Replay>();
        }
        public ObservableCollection<Replay> VisibleReplays { get; private set; }
        public ObservableCollection<Replay> SelectedReplays { get; private set; }

        public Command PlayCommand { get; private set; }
        public Command DeleteCommand { get; private set; }
        public ICommand RefreshCommand { get; private set; }
        public ICommand OpenReplaysFolderCommand { get; private set; }
        public Command SelectedReplaysCommand { get; private set; }
        public ICommand FilterKeywordEnterKeyCommand { get; private set; }

        private bool _HideRetiredRaces;

        public bool HideRetiredRaces
        {
            get { return _HideRetiredRaces; }
            set
            {
                // Only a changed value reloads the list, and RefreshCommand stays null until Init
                // has run.
                if (value != _HideRetiredRaces)
                {
                    _HideRetiredRaces = value;
                    RefreshCommand.Execute(null);
                }
            }
        }

        private string _FilterKeyword;

        public string FilterKeyword
        {
            get { return _FilterKeyword; }
            set
            {
                if (value != _FilterKeyword)
                {
                    _FilterKeyword = value;
                    RefreshCommand.Execute(null);
                }
            }
        }

        public void Init()
        {
            if (!AlreadyInitialized)
            {
                try
                {
                    // Play needs exactly one selected replay and Delete needs at least one. Both
                    // are re-checked whenever the selection command or a deletion calls
                    // RaiseCanExecuteChanged.
                    PlayCommand = DelegatedCommand.WithCondition(_ => RunReplay(),
                    _ => SelectedReplays.Count == 1);

                    DeleteCommand = DelegatedCommand.WithCondition(_ => DeleteReplay(),
                    _ => SelectedReplays.Count > 0);

                    RefreshCommand = DelegatedCommand.With(_ => LoadReplays());

                    OpenReplaysFolderCommand = DelegatedCommand.With(_ => OpenReplaysFolder());

                    // The parameter is expected to be an IList of Replay items, such as a list
                    // control's selected items. Its items are copied, so later changes to that
                    // source do not alter SelectedReplays.
                    SelectedReplaysCommand = DelegatedCommand.With(list =>
                    {
                        SelectedReplays.Clear();
                        (list as IList).Cast<Replay>().ToList().ForEach(r => SelectedReplays.Add(r));
                        PlayCommand.RaiseCanExecuteChanged();
                        DeleteCommand.RaiseCanExecuteChanged();
                    });

                    // Anything other than a TextBox is ignored. The text goes through
                    // FilterKeyword, so an unchanged keyword causes no reload.
                    FilterKeywordEnterKeyCommand = DelegatedCommand.With(obj =>
                    {
                        var tb = obj as System.Windows.Controls.TextBox;
                        if (tb != null)
                            FilterKeyword = tb.Text;
                    });


                    // The backing fields are set directly so that no reload runs before the
                    // explicit one below.
                    _HideRetiredRaces = false;
                    _FilterKeyword = string.Empty;


                    // Dispatcher.Invoke fills the bound collection on the UI thread whichever
                    // thread calls Init; called from the UI thread, it runs at once.
                    System.Windows.Application.Current.Dispatcher.Invoke(() => LoadReplays());


                    AlreadyInitialized = true;
                }
                catch (Exception exc)
                {
                    FileTools.DebugOutput("ERROR. MyReplaysView initialization error.");
                    FileTools.DebugOutput(exc.ToString());
                }
            }
        }

        /// <summary>
        /// Replaces the whole list with the result of Replays.Load for the current filter values.
        /// </summary>
        private void LoadReplays()
        {
            VisibleReplays.Clear();
            Replays.Load(HideRetiredRaces, FilterKeyword).ToList().ForEach(r => VisibleReplays.Add(r));
        }

        private void RunReplay()
        {
            // Does nothing if the selected file no longer exists. Only the file name, without its
            // folder, is handed to the game.
            if (!File.Exists(SelectedReplays.First().Filename))
                return;

            string filename = Path.GetFileName(SelectedReplays.First().Filename);

            RBRIntegrator rbrIntegrator = new RBRIntegrator();
            // When RelinkRBR returns true, JumpModeCommand with "main" is sent on the UI thread,
            // then WaitRBRMode is given GeneralMenusMode and 30. The replay is launched only if
            // that wait returns true; otherwise the game is started as a new process.
            if (rbrIntegrator.RelinkRBR())
            {
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    rbrIntegrator.SendRBRCommand(RaceManagerWindow, JumpModeCommand, "main", false, true);
                });

                if (rbrIntegrator.WaitRBRMode(GeneralMenusMode, 30))
                {
                    rbrIntegrator.SendRBRCommand(RaceManagerWindow, LaunchReplayCommand, filename, false, true);
                }
            }
            else
            {
                ProcessStartInfo PSI = new ProcessStartInfo();
                PSI.CreateNoWindow = false;
                PSI.UseShellExecute = false;
                PSI.FileName = "\"" + VELVETRAConfigData.Obj.RBRRootPath + "\\richardburnsrally_sse.exe" + "\"";
                PSI.WindowStyle = ProcessWindowStyle.Maximized;
                // For a file "stage.rpl" this gives the arguments -autologon replay
                // -autologonparam1 "stage.rpl".
                PSI.Arguments = "-autologon" + " replay" + " -autologonparam1 \"" + filename + "\"";

                // set working directory to specified RBR installation folder (The location of the RBR exacutable)
                PSI.WorkingDirectory = VELVETRAConfigData.Obj.RBRRootPath;
                // The launcher's priority is raised while the game starts, then set back to
                // BelowNormal. A start error is shown, and the using block only releases the
                // process handle.
                Process.GetCurrentProcess().PriorityClass = ProcessPriorityClass.Normal;
                try
                {
                    using (Process PRC = Process.Start(PSI))
                    {
                    }
                }
                catch (Exception ex)
                {
                    AdonisUI.Controls.MessageBox.Show(ex.Message + Environment.NewLine + PSI.FileName,
                        "GalveVia_Launcher - " + Lang.T("My_Replays"),
                        AdonisUI.Controls.MessageBoxButton.OK, AdonisUI.Controls.MessageBoxImage.Error, AdonisUI.Controls.MessageBoxResult.None);
                }
                Process.GetCurrentProcess().PriorityClass = ProcessPriorityClass.BelowNormal;

            }
        }

        private void DeleteReplay()
        {
            // Only the first selected file is checked for existence before the confirmation is
            // shown.
            if (!File.Exists(SelectedReplays.First().Filename))
                return;

            string msg;
            // A single replay is named by its Description, while several are reported by count
            // through the translated format.
            if (SelectedReplays.Count() == 1)
                msg = Lang.T("Delete") + "?" + Environment.NewLine + SelectedReplays.First().Description;
            else
                msg = string.Format(Lang.T("MyReplays.Delete_MultipleFiles"), SelectedReplays.Count());

            if (HelperFunctions.ShowCustomConfirmationMessageBox(msg, Lang.T("Delete_Confirmation"), Lang.T("Delete"), Lang.T("Cancel"), false))
            {
                // The loop runs over a copy, so SelectedReplays may change while replays are
                // removed from disk and from VisibleReplays.
                SelectedReplays.ToList().ForEach((Replay replay) =>
                {
                    replay.DeleteFromDisk();
                    VisibleReplays.Remove(replay);
                    PlayCommand.RaiseCanExecuteChanged();
                    DeleteCommand.RaiseCanExecuteChanged();
                });
            }
        }

        private void OpenReplaysFolder()
        {
            string replaysFolder = VELVETRAConfigData.Obj.RBRRootPath + "\\Replays";
            if (Directory.Exists(replaysFolder))
            {
                ProcessStartInfo startInfo = new ProcessStartInfo();

                startInfo.FileName = "explorer.exe";
                // If a selected file exists, Explorer opens its folder with that file highlighted
                // via /select; otherwise it opens the Replays folder itself.
                if (SelectedReplays.Count > 0 && File.Exists(SelectedReplays.First().Filename))
                    startInfo.Arguments = "/select,\"" + SelectedReplays.First().Filename + "\"";
                else
                    startInfo.Arguments = "\"" + replaysFolder + "\"";
                Process.Start(startInfo);
            }
            else
            {
                AdonisUI.Controls.MessageBox.Show(string.Format(Lang.T("ErrorMsg_PathNotFound"), replaysFolder),
                    "GalveVia_Launcher - " + Lang.T("My_Replays"),
                    AdonisUI.Controls.MessageBoxButton.OK, AdonisUI.Controls.MessageBoxImage.Warning, AdonisUI.Controls.MessageBoxResult.None);
            }
        }
    }
}
