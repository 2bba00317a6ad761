using System;
using System.Windows.Input;
using AlriRex.Framework;

namespace AlriRex
{
    /// <summary>
    /// A VR control mapping row of ControlMappingsWindow: the mapping plus the command that
    /// captures new keys for it.
    /// </summary>
    public class CommandableControlMappingItem : ControlMappingItem
    {
        private bool _ControlBindingActivated;

        public CommandableControlMappingItem(string itemID, string label, string keyCodes, int[] defaultKeyCodes, string tooltip)
            : base(itemID, label, keyCodes, defaultKeyCodes, tooltip)
        {
            StartControlBindingCommand = DelegatedCommand.With((object _) =>
            {
                // A capture still running for another row is ended first, so the worker restores
                // and releases that row instead of this one.
                ControlMappingsWindow.StopControlBindingWorkerThread();
                BackupKeyCodes();
                ControlMappingsWindow.ControlBindingLatestItem = this;
                ControlBindingActivated = true;
                ControlMappingsWindow.StartControlBindingWorkerThread();
            });
        }

        /// <summary>
        /// Starts capturing the keys of this mapping. The worker of ControlMappingsWindow binds
        /// what is pressed, or restores the old keys when nothing is, and then clears
        /// ControlBindingActivated.
        /// </summary>
        public ICommand StartControlBindingCommand { get; }

        /// <summary>
        /// True while the keys of this mapping are being captured.
        /// </summary>
        public bool ControlBindingActivated
        {
            get
            {
                return _ControlBindingActivated;
            }
            set
            {
                if (_ControlBindingActivated != value)
                {
                    _ControlBindingActivated = value;
                    OnPropertyChanged(nameof(ControlBindingActivated));
                }
            }
        }
    }
}
