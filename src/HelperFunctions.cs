using System;
using System.Diagnostics;
using System.IO.Compression;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using AdonisUI.Controls;
using AlriRex.Translations;
using Microsoft.Win32;
using MessageBox = AdonisUI.Controls.MessageBox;
using MessageBoxButton = AdonisUI.Controls.MessageBoxButton;
using MessageBoxImage = AdonisUI.Controls.MessageBoxImage;

namespace AlriRex
{
    internal static class HelperFunctions
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct POINT
        {
            public int X;
            public int Y;
        }

        private const uint MONITOR_DEFAULTTONULL = 0;
        private const uint MAPVK_VK_TO_VSC_EX = 4;

        [DllImport("user32.dll")]
        private static extern IntPtr MonitorFromPoint(POINT pt, uint dwFlags);

        [DllImport("user32.dll")]
        private static extern uint MapVirtualKey(uint uCode, uint uMapType);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern int GetKeyNameText(int lParam, StringBuilder lpString, int cchSize);

        /// <summary>
        /// The settings files of the game and its plugins that ApplyChanges writes, relative to
        /// the game folder. The launcher's profiles (tornevan\Configs\*.ini) and the generated
        /// misc\digidash*.ini files are added to the backup as well.
        /// </summary>
        private static readonly string[] BackupSettingsFileNames =
        {
            "MiveRel.ini",
            "RichardBurnsRally.ini",
            "Input.ini",
            "RBRvr.cfg",
            "dxvk.conf",
            "dgVoodoo.conf",
            "Misc\\Colors.ini",
            "Misc\\LM_Driver.ini",
            "AudioFMOD\\AudioFMOD.ini",
            "Plugins\\NGPCarMenu.ini",
            "Plugins\\openrbrvr.toml",
            "Plugins\\openrbrtriples.toml",
            "Plugins\\GaugerPlugin.cfg",
            "Plugins\\GaugerPlugin_replay.cfg",
            "Plugins\\NGP\\Telemetry.ini",
            "Plugins\\Pacenote\\PaceNote.ini",
            "Plugins\\Pacenote\\WindowPositions.ini",
            "Plugins\\Pacenote\\DashPositions.ini",
            "Plugins\\RBRHUD\\CarDamageHUD.ini",
            "Plugins\\RBRHUD\\DamagedPartTableHUD.ini",
            "Plugins\\RBRHUD\\Gauges.ini",
            "Plugins\\RBRHUD\\tireHUD.ini",
        };

        /// <summary>
        /// True when the point (in screen coordinates) lies on a connected monitor.
        /// </summary>
        public static bool IsPointWithinMonitors(int x, int y)
        {
            return MonitorFromPoint(new POINT { X = x, Y = y }, MONITOR_DEFAULTTONULL) != IntPtr.Zero;
        }

        /// <summary>
        /// Zips the settings files that ApplyChanges writes, with their paths under the game
        /// folder, into one time-stamped file tornevan\Backups\Backup_yyyyMMdd_HHmmss.zip and tells
        /// the user where it is. Files that do not exist are left out.
        /// </summary>
        public static void BackupFiles()
        {
            string rootPath = VELVETRAConfigData.Obj.RBRRootPath;
            if (string.IsNullOrEmpty(rootPath))
            {
                return;
            }

            string backupFolder = rootPath + "\\tornevan\\Backups";
            string zipFileName = backupFolder + "\\Backup_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".zip";

            List<string> fileNames = new List<string>(BackupSettingsFileNames);
            if (Directory.Exists(rootPath + "\\tornevan\\Configs"))
            {
                fileNames.AddRange(Directory.GetFiles(rootPath + "\\tornevan\\Configs", "*.ini").Select(f => "tornevan\\Configs\\" + Path.GetFileName(f)));
            }
            if (Directory.Exists(rootPath + "\\Misc"))
            {
                fileNames.AddRange(Directory.GetFiles(rootPath + "\\Misc", "digidash*.ini").Select(f => "Misc\\" + Path.GetFileName(f)));
            }

            try
            {
                Directory.CreateDirectory(backupFolder);
                using (ZipArchive zipArchive = ZipFile.Open(zipFileName, ZipArchiveMode.Create))
                {
                    foreach (string fileName in fileNames)
                    {
                        if (File.Exists(rootPath + "\\" + fileName))
                        {
                            zipArchive.CreateEntryFromFile(rootPath + "\\" + fileName, fileName.Replace('\\', '/'));
                        }
                    }
                }

                MessageBox.Show(string.Format(Lang.T("Shell.BackupFiles_Done"), zipFileName), Lang.T("Backup_files"), MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format(Lang.T("Shell.BackupFiles_Failed"), zipFileName) + Environment.NewLine + ex.Message, Lang.T("Backup_files"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// The name of a Windows virtual-key code as the keyboard layout names it, e.g. 0x41 gives
        /// "A" and 0x11 "Ctrl". A code without a key name (such as a mouse button) gives its hex
        /// form, e.g. "0x01".
        /// </summary>
        public static string VirtualKeyCodeToKeyName(int keyCode)
        {
            // The extended scan code (0xE0 or 0xE1 in the high byte) sets the extended-key bit, so
            // e.g. the arrow keys are not named as the number pad's keys.
            uint scanCode = MapVirtualKey((uint)keyCode, MAPVK_VK_TO_VSC_EX);
            int lParam = (int)((scanCode & 0xFF) << 16);
            if ((scanCode & 0xFF00) == 0xE000 || (scanCode & 0xFF00) == 0xE100)
            {
                lParam |= 1 << 24;
            }

            StringBuilder keyName = new StringBuilder(64);
            if (scanCode != 0 && GetKeyNameText(lParam, keyName, keyName.Capacity) > 0)
            {
                return keyName.ToString();
            }

            return "0x" + keyCode.ToString("X2");
        }

        /// <summary>
        /// Loads an image file fully into memory, so the file is not kept locked. Returns null when
        /// the path is empty, the file is missing or it cannot be decoded. A non-empty toolTip is
        /// carried on the image as its ToolTipService.ToolTip attached property, so a view shows
        /// it with ToolTip="{Binding Image.(ToolTipService.ToolTip)}" next to Source="{Binding
        /// Image}".
        /// </summary>
        public static BitmapImage GetImageFileAsBitmap(string path, string toolTip = null)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return null;
            }

            try
            {
                BitmapImage bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                // A file changed on disk is read again instead of coming from WPF's image cache.
                bitmap.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                bitmap.UriSource = new Uri(path, UriKind.Absolute);
                bitmap.EndInit();
                if (!string.IsNullOrEmpty(toolTip))
                {
                    ToolTipService.SetToolTip(bitmap, toolTip);
                }
                bitmap.Freeze();
                return bitmap;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Reads a registry value as text, from HKEY_LOCAL_MACHINE, then HKEY_CURRENT_USER, in the
        /// default registry view; every caller passes hive "ALL". An empty value name reads the
        /// key's default value. Returns the first non-empty value found, or "".
        /// </summary>
        public static string GetRegistryKeyValue(string keyPath, string valueName, string hive)
        {
            foreach (RegistryKey baseKey in new[] { Registry.LocalMachine, Registry.CurrentUser })
            {
                try
                {
                    using (RegistryKey key = baseKey.OpenSubKey(keyPath))
                    {
                        string value = key?.GetValue(valueName ?? "")?.ToString();
                        if (!string.IsNullOrEmpty(value))
                        {
                            return value;
                        }
                    }
                }
                catch
                {
                    // No access to this key: look in the next place.
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// The text between the first startTag and the next endTag after it, e.g. "Deutsch
        /// (de-DE)" with "(" and ")" gives "de-DE". Returns "" when either tag is missing.
        /// </summary>
        public static string SubstringBetweenTags(string text, string startTag, string endTag)
        {
            if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(startTag) || string.IsNullOrEmpty(endTag))
            {
                return string.Empty;
            }

            int startPos = text.IndexOf(startTag, StringComparison.Ordinal);
            if (startPos < 0)
            {
                return string.Empty;
            }
            startPos += startTag.Length;

            int endPos = text.IndexOf(endTag, startPos, StringComparison.Ordinal);
            if (endPos < 0)
            {
                return string.Empty;
            }

            return text.Substring(startPos, endPos - startPos);
        }

        /// <summary>
        /// Compares two four-part versions part by part: 1 when version 1 is newer, 0 when both
        /// are equal, -1 when version 1 is older.
        /// </summary>
        public static int IsVersion1NewerThanVersion2(int maj1, int min1, int bld1, int prv1, int maj2, int min2, int bld2, int prv2)
        {
            int[] version1 = { maj1, min1, bld1, prv1 };
            int[] version2 = { maj2, min2, bld2, prv2 };
            for (int i = 0; i < version1.Length; i++)
            {
                if (version1[i] != version2[i])
                {
                    return version1[i] > version2[i] ? 1 : -1;
                }
            }
            return 0;
        }

        /// <summary>
        /// Modal confirmation with two buttons labelled okText and cancelText. Returns true when
        /// the first button is pressed; the second button, Esc and closing the window give false.
        /// requiresElevation puts the Windows shield on the first button: the action it confirms
        /// leads to a Windows (UAC) confirmation prompt, as the registry fix does.
        /// </summary>
        public static bool ShowCustomConfirmationMessageBox(string text, string caption, string okText, string cancelText, bool requiresElevation = false)
        {
            AdonisWindow window = new AdonisWindow
            {
                Title = caption,
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                MaxWidth = 640,
                WindowStartupLocation = WindowStartupLocation.CenterScreen
            };
            if (Application.Current?.MainWindow != null && Application.Current.MainWindow.IsVisible)
            {
                window.Owner = Application.Current.MainWindow;
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }

            StackPanel okContent = new StackPanel { Orientation = Orientation.Horizontal };
            if (requiresElevation)
            {
                okContent.Children.Add(new Image
                {
                    Source = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(System.Drawing.SystemIcons.Shield.Handle, Int32Rect.Empty, BitmapSizeOptions.FromWidthAndHeight(16, 16)),
                    Width = 16,
                    Height = 16,
                    Margin = new Thickness(0, 0, 6, 0)
                });
            }
            okContent.Children.Add(new TextBlock { Text = okText });

            Button okButton = new Button { Content = okContent, IsDefault = true, MinWidth = 90, Margin = new Thickness(0, 0, 8, 0), Padding = new Thickness(8, 2, 8, 2) };
            okButton.Click += (sender, e) => window.DialogResult = true;
            Button cancelButton = new Button { Content = cancelText, IsCancel = true, MinWidth = 90, Padding = new Thickness(8, 2, 8, 2) };

            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(okButton);
            buttons.Children.Add(cancelButton);

            StackPanel content = new StackPanel { Margin = new Thickness(16) };
            content.Children.Add(new TextBlock { Text = text, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 16) });
            content.Children.Add(buttons);
            window.Content = content;

            return window.ShowDialog() == true;
        }

        /// <summary>
        /// The value with the encloser before and after it, e.g. ("off", "'") gives "'off'".
        /// </summary>
        public static string EncloseValueWith(string value, string encloser)
        {
            return encloser + value + encloser;
        }

        /// <summary>
        /// The runtime name openRBRVR reads from its toml "runtime" key for a VR plugin type:
        /// C_VRPLUGIN_TYPE_OPENRBRVR_OPENXR (2) gives "openxr", the SteamVR types (1, and the
        /// SteamVR-only 0) give "steamvr".
        /// </summary>
        public static string OpenRBRVR_IDToRuntimeStr(int vrPluginType)
        {
            return vrPluginType == VELVETRAConfigData.C_VRPLUGIN_TYPE_OPENRBRVR_OPENXR ? "openxr" : "steamvr";
        }

        /// <summary>
        /// True when a process of that name (without ".exe") is running.
        /// </summary>
        public static bool IsProcessRunning(string processName)
        {
            Process[] processes = Process.GetProcessesByName(processName);
            foreach (Process process in processes)
            {
                process.Dispose();
            }
            return processes.Length > 0;
        }
    }
}
