/*
 * Shows a modal window of welcome tips read from text files under the game root path. Before the
 * XAML is loaded, the constructor picks a docs folder for the current language and refills the
 * shared tips list on the config object with one item per .txt file. Lookup falls back from the
 * full language code to the two-letter code and then to the base Welcome folder. Any exception
 * during the scan is swallowed, so the window still opens, possibly with an empty or partly filled
 * list.
 */
using AdonisUI.Controls;
using AlriRex.Behaviors;
using AlriRex.Translations;
using AlriRex.ViewModels;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace AlriRex
{
    public partial class WelcomeTipsWindow : AdonisWindow
    {
        public WelcomeTipsWindow()
        {
            DataContext = new WelcomeTipsViewModel();

            /* Build File list of elements */
            try
            {
                // Each candidate path is the root path plus a fixed backslash-separated folder
                // chain and the language code, ending in a trailing backslash.
                var lang_code = Lang.GetLangISOCode(VELVETRAConfigData.Obj.TorneVanLang);
                var search_path = VELVETRAConfigData.Obj.RBRRootPath + "\\tornevan\\docs\\Welcome\\" + lang_code + "\\";
                if (!System.IO.Directory.Exists(search_path))
                {
                    /** Fallback to iso2 code. */
                    var lang_iso_code = Lang.GetLangISO2Code(VELVETRAConfigData.Obj.TorneVanLang);
                    search_path = VELVETRAConfigData.Obj.RBRRootPath + "\\tornevan\\docs\\Welcome\\" + lang_iso_code + "\\";
                    if (!System.IO.Directory.Exists(search_path))
                    {
                        /** Fallback to english. */
                        search_path = VELVETRAConfigData.Obj.RBRRootPath + "\\tornevan\\docs\\Welcome\\";
                    }
                }

                /* Erase all previous */
                VELVETRAConfigData.Obj.WelcomeTipsList.Clear();

                // Checked again because even the base fallback folder may be missing; in that case
                // the list stays empty after the Clear above.
                if (System.IO.Directory.Exists(search_path))
                {
                    /* Search for files to put in list and sort. */
                    foreach (string filePath in System.IO.Directory.GetFiles(search_path, "*.txt").OrderBy(f => f))
                    {
                        // OrderBy on the full paths sorts by file name, since all files share one
                        // folder, using the default string comparison.
                        VELVETRAConfigData.Obj.WelcomeTipsList.Add(new WelcomeTipsItem(filePath));
                    }
                }
            }
            catch (Exception)
            {

            }


            InitializeComponent();
        }

        /// <summary>
        /// The call inside resolves to the parameterless Window.Close overload, not to this
        /// handler, so there is no recursion.
        /// </summary>
        private void Close(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Opens a tip's "more info" link. A relative link is taken from the tornevan folder
        /// under the game root path, as the tips' images are.
        /// </summary>
        private void MoreInfo_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            Uri uri = e.Uri.IsAbsoluteUri ? e.Uri : new Uri(VELVETRAConfigData.Obj.RBRRootPath + "\\tornevan\\" + e.Uri.OriginalString);
            HyperlinkExtension.ProcessURIHyperlink(uri, false);
            // Marking the event handled stops the default navigation after the link has been
            // opened.
            e.Handled = true;
        }

        public static void ShowWelcomeTips()
        {
            // No dialog is shown at all while the root path is null or empty.
            if (!string.IsNullOrEmpty(VELVETRAConfigData.Obj.RBRRootPath))
            {
                // ShowDialog blocks the caller until the window is closed; the owner ties the
                // dialog to the main window.
                var wndWelcomeTips = new WelcomeTipsWindow { Owner = Application.Current.MainWindow };
                wndWelcomeTips.ShowDialog();
            }
        }
    }



}
