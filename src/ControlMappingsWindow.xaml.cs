/*
 * Runs a settings window for control mappings and captures up to two held keys for a binding on a
 * background worker. A caller sets ControlBindingLatestItem and its ControlBindingActivated flag,
 * then starts the worker. The worker polls keyboard state, writes a hex label back to that item,
 * and finally clears the flag. Only one worker exists; starting it first waits for any run in
 * progress to end. OK applies the edited mappings and Cancel re-reads the stored ones, and both
 * then close the window.
 */
using AdonisUI.Controls;
using AlriRex.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;

namespace AlriRex
{
    public partial class ControlMappingsWindow : AdonisWindow
    {
        /// <summary>
        /// Item being bound, shared between the UI thread and the worker; the worker reads it on
        /// every pass and writes its BindLabel and ControlBindingActivated.
        /// </summary>
        internal static CommandableControlMappingItem? ControlBindingLatestItem = null;
        /// <summary>
        /// Single shared worker, created on first start and reused afterwards.
        /// </summary>
        internal static BackgroundWorker? ControlBindingWorkerThread = null;

        [DllImport("User32.dll")]
        static extern Int16 GetAsyncKeyState(int vKey);

        public ControlMappingsWindow()
        {
            // Clears any item left from an earlier window before the view model is built.
            ControlBindingLatestItem = null;
            DataContext = new ApplicationViewModel(ApplicationWindowType.ControlMappingsWindow);
            InitializeComponent();
        }

        /*
         * Starts the worker thread
         */
        internal static void StartControlBindingWorkerThread()
        {
            // Waits for a running pass to finish, because RunWorkerAsync throws on a worker that
            // is still busy.
            StopControlBindingWorkerThread();
            if (ControlBindingWorkerThread == null)
            {
                ControlBindingWorkerThread = new BackgroundWorker();
                ControlBindingWorkerThread.WorkerSupportsCancellation = true;
                // The handler is attached only when the worker is created, so reuse does not add
                // it twice.
                ControlBindingWorkerThread.DoWork += new DoWorkEventHandler(ControlBindingDoWorkHandler);
            }
            ControlBindingWorkerThread.RunWorkerAsync();
        }

        /*
         * Stops the worker thread
         */
        internal static void StopControlBindingWorkerThread()
        {
            if (ControlBindingWorkerThread != null)
            {
                ControlBindingWorkerThread.CancelAsync();
                while (ControlBindingWorkerThread.IsBusy)
                {
                    // Keeps the dispatcher processing messages while this call blocks and polls
                    // every 100 ms.
                    App.DoEvents();
                    Thread.Sleep(100);
                }
            }
        }

        /*
         * The background worker thread processes the key presses of the binding
         */
        private static void ControlBindingDoWorkHandler(object? Sender, DoWorkEventArgs e)
        {
            // Captured virtual-key codes in the order they were first seen, with at most two.
            List<int> KeyCodes = new List<int>();
            string? s = null;
            bool Loop = true;
            bool Changed;
            Stopwatch SW = new Stopwatch();
            SW.Start();

            while (Loop)
            {
                try
                {
                    // Ends on cancellation, on app shutdown, or after 10 s with no new key, since
                    // the stopwatch restarts on each new key.
                    if (ControlBindingWorkerThread!.CancellationPending
                        || SW.ElapsedMilliseconds > 10000 /* 10s */
                        || VELVETRAConfigData.Obj!.IsAppClosing)
                    {
                        e.Cancel = true;
                        break;
                    }

                    if (ControlBindingLatestItem != null && ControlBindingLatestItem.ControlBindingActivated)
                    {
                        Thread.Sleep(100);
                        Changed = false;

                        // Scans every virtual-key code, skipping Shift, Ctrl and Alt so that they
                        // are never captured.
                        for (int i = 0; i <= 255; i++)
                        {
                            /*
                            16 = Shift key
                            17 = Ctrl key
                            18 = Alt key
                            */

                            if ((i > 18) || (i < 16))
                            {
                                // The high bit of GetAsyncKeyState means the key is down right
                                // now.
                                if ((GetAsyncKeyState(i) & 0x8000) != 0)
                                {
                                    if (KeyCodes.IndexOf(i) < 0)
                                    {
                                        KeyCodes.Add(i);
                                        Changed = true;
                                        SW.Restart();
                                        // A second key ends capture after this pass.
                                        if (KeyCodes.Count >= 2)
                                        {
                                            Loop = false;
                                        }
                                    }
                                    continue;
                                }
                            }

                            // Reached for keys that are not down, so releasing any captured key
                            // ends capture.
                            if (KeyCodes.IndexOf(i) >= 0)
                            {
                                Loop = false;
                                break;
                            }
                        }

                        if (Changed)
                        {
                            s = "";
                            foreach (int code in KeyCodes)
                            {
                                // Joins the codes in hex, for example keys 65 and 13 give "41+D".
                                s += (s.Length > 0 ? "+" : "") + code.ToString("X");
                            }
                            ControlBindingLatestItem.BindLabel = s;
                        }
                    }
                }
                catch
                {
                    // Any exception ends capture as cancelled.
                    e.Cancel = true;
                    break;
                }
            }

            // With nothing captured, the item gets its previous codes back.
            if (KeyCodes.Count <= 0)
            {
                ControlBindingLatestItem!.RestoreKeyCodes();
            }

            if (ControlBindingLatestItem != null)
            {
                ControlBindingLatestItem.ControlBindingActivated = false;
            }
        }

        private void OK(object sender, System.Windows.RoutedEventArgs e)
        {
            VELVETRAConfigData.Obj!.ApplyControlMappings();
            Close();
        }

        private void Cancel(object sender, System.Windows.RoutedEventArgs e)
        {
            VELVETRAConfigData.Obj!.ReadControlMappings();
            Close();
        }
    }
}
