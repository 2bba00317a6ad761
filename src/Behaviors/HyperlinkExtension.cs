using System;
using System.Diagnostics;
using AdonisUI.Controls;

namespace AlriRex.Behaviors
{
    public static class HyperlinkExtension
    {
        /// <summary>
        /// Opens a link's target. "notepad:///&lt;path&gt;" opens the path in Notepad; any other
        /// target (a file path or file: URI, http, https) is opened with the program the shell
        /// associates with it. With waitForExit the call returns only when the opened program
        /// ends (the caller may then delete the file); when the shell hands the target to a
        /// program that is already running there is nothing to wait for. A target that cannot be
        /// opened is reported to the user; an empty link does nothing.
        /// </summary>
        public static void ProcessURIHyperlink(Uri uri, bool waitForExit)
        {
            if (uri == null || string.IsNullOrEmpty(uri.OriginalString))
            {
                return;
            }

            ProcessStartInfo startInfo = new ProcessStartInfo { UseShellExecute = true };
            if (uri.IsAbsoluteUri && uri.Scheme == "notepad")
            {
                // "notepad:///C:\Games\RBR\file.reg" gives "C:\Games\RBR\file.reg". The original
                // text is used, because the URI parser does not know the scheme's paths.
                startInfo.FileName = "notepad.exe";
                startInfo.Arguments = "\"" + uri.OriginalString.Substring(uri.Scheme.Length + 1).TrimStart('/') + "\"";
            }
            else if (uri.IsAbsoluteUri && uri.IsFile)
            {
                startInfo.FileName = uri.LocalPath;
            }
            else
            {
                startInfo.FileName = uri.IsAbsoluteUri ? uri.AbsoluteUri : uri.OriginalString;
            }

            try
            {
                using (Process process = Process.Start(startInfo))
                {
                    if (waitForExit && process != null)
                    {
                        process.WaitForExit();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + Environment.NewLine + uri.OriginalString, "Error - Open link", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
