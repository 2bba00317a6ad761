/*
 * Code-behind for the main window. It loads all configuration before building the view model and
 * UI, and restores and saves the window geometry in the tornevan default.ini. Button clicks go to
 * the shared configuration object and the helper functions. Geometry is read with
 * addToPropertyList false and written with updatePropertyList false, so it never enters the
 * configuration property list. The process runs at below-normal priority except while it starts
 * the game.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

namespace AlriRex
{
    /// <summary>
    /// Main window.
    /// </summary>
    public partial class MainWindow
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public MainWindow()
        {
            // Lower the process priority
            Process.GetCurrentProcess().PriorityClass = ProcessPriorityClass.BelowNormal;

            // Configuration is read before the view model and InitializeComponent, so both start
            // from the loaded values.
            VELVETRAConfigData.Obj.ReadAllConfigurations();
            DataContext = new ViewModels.ApplicationViewModel(ViewModels.ApplicationWindowType.MainWindow);

            InitializeComponent();

            // Size/location
            try
            {
                AlriRex.INIFile ini = new(VELVETRAConfigData.Obj.RBRRootPath + "\\tornevan\\Configs\\default.ini");
                // Stored as AppMaximized 1/0, AppLocation as Left Top and AppSize as Width Height,
                // space separated, e.g. 100 80 and 850 728.
                bool appMaximized = ini.ReadValueBool("TorneVan", "AppMaximized", false, false);
                if (appMaximized)
                {
                    WindowState = WindowState.Maximized;
                }
                else
                {
                    string appLocation = ini.ReadValue("TorneVan", "AppLocation", "", false);
                    string appSize = ini.ReadValue("TorneVan", "AppSize", "", false);
                    // Both entries must be present; otherwise the position and size stay as
                    // InitializeComponent set them.
                    if (!string.IsNullOrEmpty(appLocation) && !string.IsNullOrEmpty(appSize))
                    {
                        Left = double.Parse(appLocation.Split(" ")[0]);
                        Top = double.Parse(appLocation.Split(" ")[1]);
                        Width = double.Parse(appSize.Split(" ")[0]);
                        Height = double.Parse(appSize.Split(" ")[1]);
                        // A saved corner that lies on no current monitor moves to 50,50 and keeps
                        // the saved size.
                        if (!HelperFunctions.IsPointWithinMonitors(System.Convert.ToInt32(Left), System.Convert.ToInt32(Top)))
                        {
                            Left = 50;
                            Top = 50;
                        }
                    }
                }
            }
            catch
            {
                // Any failure, such as a missing second number or text that double.Parse rejects,
                // resets the window to 50,50 and 850 by 728.
                Left = 50;
                Top = 50;
                Width = 1240 - 390;
                Height = 820 - 92;
            }

            // No user changes
            VELVETRAConfigData.Obj.PendingChanges = false;
        }

        /// <summary>
        /// Welcome tips.
        /// </summary>
        private void WindowContentRendered(object sender, EventArgs e)
        {
            if (!VELVETRAConfigData.Obj.HideWelcomeTips)
            {
                WelcomeTipsWindow.ShowWelcomeTips();
            }
        }

        /// <summary>
        /// Save window size and location.
        /// </summary>
        private void WindowClosing(object sender, EventArgs e)
        {
            try
            {
                // Failures are swallowed so closing is never blocked.
                AlriRex.INIFile ini = new(VELVETRAConfigData.Obj.RBRRootPath + "\\tornevan\\Configs\\default.ini");
                ini.WriteValueBool("TorneVan", "AppMaximized", WindowState == WindowState.Maximized, AlriRex.INIFile.BoolValueType.OneZero, false);
                // Location and size are saved only in the normal state, so closing while maximized
                // or minimized keeps the last normal geometry for the next start.
                if (WindowState == WindowState.Normal)
                {
                    ini.WriteValue("TorneVan", "AppLocation", System.Convert.ToInt32(Left).ToString() + " " + System.Convert.ToInt32(Top).ToString(), false);
                    ini.WriteValue("TorneVan", "AppSize", System.Convert.ToInt32(Width).ToString() + " " + System.Convert.ToInt32(Height).ToString(), false);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Click: Apply changes.
        /// </summary>
        private void ApplyChanges(object sender, RoutedEventArgs e)
        {
            VELVETRAConfigData.Obj.ApplyChanges();
        }

        /// <summary>
        /// Click: Create backups.
        /// </summary>
        private void BackupFiles(object sender, RoutedEventArgs e)
        {
            HelperFunctions.BackupFiles();
        }

        /// <summary>
        /// Click: Launch RBR.
        /// </summary>
        private void LaunchRBR(object sender, RoutedEventArgs e)
        {
            // There is nothing to launch without a game folder.
            if (string.IsNullOrEmpty(VELVETRAConfigData.Obj.RBRRootPath))
            {
                return;
            }

            ProcessStartInfo startInfo = new()
            {
                CreateNoWindow = false,
                FileName = "\"" + VELVETRAConfigData.Obj.RBRRootPath + "\\richardburnsrally_sse.exe\"",
                WindowStyle = ProcessWindowStyle.Maximized,
                Arguments = "",
                WorkingDirectory = VELVETRAConfigData.Obj.RBRRootPath,
                UseShellExecute = false
            };
            // Raised to normal first because a child started from a below-normal process inherits
            // that priority class; it is lowered again afterwards.
            Process.GetCurrentProcess().PriorityClass = ProcessPriorityClass.Normal;

            try
            {
                // The Process object is disposed at once without waiting, so the game runs on its
                // own; a start error is shown in a message box.
                using (Process? _ = System.Diagnostics.Process.Start(startInfo))
                {
                    // Empty
                }
            }
            catch (Exception ex)
            {
                AdonisUI.Controls.MessageBox.Show(ex.Message, "Error - Launch RBR", AdonisUI.Controls.MessageBoxButton.OK, AdonisUI.Controls.MessageBoxImage.Error);
            }

            Process.GetCurrentProcess().PriorityClass = ProcessPriorityClass.BelowNormal;
        }
    }
}
