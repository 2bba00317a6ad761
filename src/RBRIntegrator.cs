using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace AlriRex
{
    /// <summary>
    /// The launcher's link to the running game (richardburnsrally_sse). The game-side plugin that
    /// answers is not part of this program, so this class defines the protocol it expects:
    /// - a command is a WM_COPYDATA message to the game's main window, with dwData = the command
    ///   number and the payload = the target window id (4-byte little-endian int) followed by the
    ///   text parameter in UTF-8 and a terminating zero byte;
    /// - the current mode is asked with the registered window message "AlriRex.RBRMode" (wParam and
    ///   lParam 0), which the game answers with its mode number as the message result.
    /// </summary>
    internal class RBRIntegrator
    {
        private const int WM_COPYDATA = 0x004A;
        private const int SMTO_ABORTIFHUNG = 0x0002;
        private const int SW_RESTORE = 9;

        [StructLayout(LayoutKind.Sequential)]
        private struct COPYDATASTRUCT
        {
            public IntPtr dwData;
            public int cbData;
            public IntPtr lpData;
        }

        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, ref COPYDATASTRUCT lParam);
        [DllImport("user32.dll")]
        private static extern IntPtr SendMessageTimeout(IntPtr hWnd, int msg, IntPtr wParam, ref COPYDATASTRUCT lParam, int flags, int timeoutMSecs, out IntPtr result);
        [DllImport("user32.dll")]
        private static extern IntPtr SendMessageTimeout(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam, int flags, int timeoutMSecs, out IntPtr result);
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern int RegisterWindowMessage(string name);
        [DllImport("user32.dll")]
        private static extern bool IsIconic(IntPtr hWnd);
        [DllImport("user32.dll")]
        private static extern bool ShowWindow(IntPtr hWnd, int cmdShow);
        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// The game's main window found by the last RelinkRBR.
        /// </summary>
        private IntPtr rbrWindow = IntPtr.Zero;

        /// <summary>
        /// Finds the running game process and its main window; false when the game does not run
        /// or has no main window yet.
        /// </summary>
        public bool RelinkRBR()
        {
            rbrWindow = IntPtr.Zero;
            foreach (Process process in Process.GetProcessesByName("richardburnsrally_sse"))
            {
                using (process)
                {
                    if (rbrWindow == IntPtr.Zero) rbrWindow = process.MainWindowHandle;
                }
            }
            return rbrWindow != IntPtr.Zero;
        }

        /// <summary>
        /// Delivers the command and its text parameter for the given window id to the game.
        /// With noWait (the file watch's dashboard reload) the message is given up after one
        /// second, so a busy or hung game never holds the caller; WM_COPYDATA cannot be posted,
        /// since its data must stay valid while the game reads it. Otherwise the call returns when
        /// the game has handled the command.
        /// bringToFront (replay playback) restores and activates the game's window first.
        /// </summary>
        public void SendRBRCommand(int window, int command, string param, bool noWait, bool bringToFront = false)
        {
            if (bringToFront)
            {
                if (IsIconic(rbrWindow)) ShowWindow(rbrWindow, SW_RESTORE);
                SetForegroundWindow(rbrWindow);
            }

            byte[] text = Encoding.UTF8.GetBytes(param + "\0");
            byte[] payload = new byte[4 + text.Length];
            BitConverter.GetBytes(window).CopyTo(payload, 0);
            text.CopyTo(payload, 4);

            GCHandle pinned = GCHandle.Alloc(payload, GCHandleType.Pinned);
            try
            {
                COPYDATASTRUCT data = new COPYDATASTRUCT { dwData = (IntPtr)command, cbData = payload.Length, lpData = pinned.AddrOfPinnedObject() };
                if (noWait)
                    SendMessageTimeout(rbrWindow, WM_COPYDATA, IntPtr.Zero, ref data, SMTO_ABORTIFHUNG, 1000, out _);
                else
                    SendMessage(rbrWindow, WM_COPYDATA, IntPtr.Zero, ref data);
            }
            finally
            {
                pinned.Free();
            }
        }

        /// <summary>
        /// Asks the game for its mode every quarter second until it equals mode (true) or timeout
        /// seconds have passed (false).
        /// </summary>
        public bool WaitRBRMode(int mode, int timeout)
        {
            int modeMessage = RegisterWindowMessage("AlriRex.RBRMode");
            DateTime endTime = DateTime.Now.AddSeconds(timeout);
            while (true)
            {
                if (SendMessageTimeout(rbrWindow, modeMessage, IntPtr.Zero, IntPtr.Zero, SMTO_ABORTIFHUNG, 1000, out IntPtr result) != IntPtr.Zero && result.ToInt64() == mode)
                {
                    return true;
                }
                if (DateTime.Now >= endTime)
                {
                    return false;
                }
                Thread.Sleep(250);
            }
        }
    }
}
