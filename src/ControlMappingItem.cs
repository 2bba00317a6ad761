using System;
using System.ComponentModel;
using System.Linq;

namespace AlriRex
{
    // ==================================================================================
    public class ControlMappingItem : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private readonly int[] _BackupKeyCodes;     // Helper array to restore key codes
        public string ItemID { get; }               // ID of the mapping item
        public string Label { get; }                // Label for display purpose
        private readonly int[] _DefaultKeyCodes;    // Default key codes
        private readonly int[] _KeyCodes;           // Actual key codes
        private string _BindLabel;                  // Binding text of a non-key binding (starting with '<')
        private bool _Overriden;                    // True if different to default
        public string ToolTip { get; }              // The tooltip for this binding

        // ------------------------------------------------------------------------------
        public int AddKeyCode(int keyCode)
        {
            // Fills the first free slot, or else overwrites slot 1, so a third call replaces the
            // second key. Returns the number of keys now bound (1 or 2). Any non-key binding label
            // is dropped so the keys show.
            int res;
            if (_KeyCodes[0] == 0)
            {
                _KeyCodes[0] = keyCode;
                res = 1;
            }
            else
            {
                _KeyCodes[1] = keyCode;
                res = 2;
            }
            _BindLabel = string.Empty;
            OnPropertyChanged(nameof(BindLabel));
            return res;
        }

        // ------------------------------------------------------------------------------
        public void BackupKeyCodes()
        {
            // Snapshot of the key codes that RestoreKeyCodes puts back for undo. A non-key binding
            // label is not part of the snapshot.
            Array.Copy(_KeyCodes, _BackupKeyCodes, 2);  // There are 2 key codes
        }

        // ------------------------------------------------------------------------------
        public void RestoreKeyCodes()
        {
            // The label is cleared because only key codes were backed up, so the restored keys are
            // what get displayed.
            _BindLabel = string.Empty;
            Array.Copy(_BackupKeyCodes, _KeyCodes, 2);  // There are 2 key codes
            OnPropertyChanged(nameof(BindLabel));
            Overriden = !IsDefault();
        }

        // ------------------------------------------------------------------------------
        public bool IsDefault()
        {
            return _KeyCodes.SequenceEqual(_DefaultKeyCodes);
        }

        // ------------------------------------------------------------------------------
        public string KeyCodesAsString
        {
            get
            {
                // Hex form that the BindLabel setter parses back, e.g. codes {0x11, 0x41} give
                // "11+41" and {0x41, 0} gives "41".
                return _KeyCodes[0].ToString("X") + (_KeyCodes[1] != 0 ? "+" + _KeyCodes[1].ToString("X") : "");
            }
        }

        // ------------------------------------------------------------------------------
        public string BindLabel
        {
            get
            {
                if (!string.IsNullOrEmpty(_BindLabel))
                    return _BindLabel;      // It is a non-key binding

                string bindLabel = string.Empty;
                // Build the regular label
                if (_KeyCodes[0] != 0)
                    bindLabel = HelperFunctions.VirtualKeyCodeToKeyName(_KeyCodes[0]);
                if (_KeyCodes[1] != 0)
                    bindLabel += "+" + HelperFunctions.VirtualKeyCodeToKeyName(_KeyCodes[1]);

                return bindLabel;
            }
            set
            {
                // Empty or null input, all-zero codes and unparsable text all fall back to the
                // default key codes, and empty input also drops an axis binding's label.
                bool defSetKeyCodes = true;
                // To keep the id of the GamePad/Joystock|Wheel axis, without any reference to the device
                if (!string.IsNullOrEmpty(value))
                {
                    // A value starting with '<' is an axis binding, kept verbatim. Its key codes
                    // are zeroed, so it counts as overridden unless the defaults are also zero.
                    if (value[0] == '<')
                    {
                        _BindLabel = value;
                        for (int i = 0; i < _KeyCodes.Length; i++)
                            _KeyCodes[i] = 0;
                        defSetKeyCodes = false;
                    }
                    else
                    {
                        _BindLabel = string.Empty;
                        try
                        {
                            string[] keyTexts = value.Split('+');
                            if (keyTexts.Length >= 1)
                            {
                                // Parsed as hex, matching KeyCodesAsString. A parse failure ends
                                // in the catch and restores the defaults.
                                _KeyCodes[0] = int.Parse(keyTexts[0], System.Globalization.NumberStyles.HexNumber);
                                defSetKeyCodes = _KeyCodes[0] == 0;
                            }
                            if (keyTexts.Length >= 2)
                            {
                                _KeyCodes[1] = int.Parse(keyTexts[1], System.Globalization.NumberStyles.HexNumber);
                                defSetKeyCodes = defSetKeyCodes && _KeyCodes[1] == 0;
                            }
                            else
                                _KeyCodes[1] = 0;
                        }
                        catch
                        {
                            defSetKeyCodes = true;
                        }
                    }
                }
                else
                    _BindLabel = string.Empty;
                // When no key code is provided, we will use the default ones
                if (defSetKeyCodes)
                    Array.Copy(_DefaultKeyCodes, _KeyCodes, 2); // There are 2 key codes

                // Recomputed after every assignment, so Overriden always reflects the current
                // codes against the defaults.
                Overriden = !IsDefault();
                OnPropertyChanged(nameof(BindLabel));
            }
        }

        // ------------------------------------------------------------------------------
        public bool Overriden
        {
            get
            {
                return _Overriden;
            }
            set
            {
                // Setting true is accepted only when the codes really differ from the defaults.
                // Setting false resets the binding to the defaults.
                if (value)
                    value = !IsDefault();   // Override means this value IS the difference to the default ones
                if (_Overriden != value)
                {
                    // Stored before the reset below, so the nested Overriden assignment made by
                    // the BindLabel setter sees no change and does not recurse.
                    _Overriden = value;
                    OnPropertyChanged(nameof(Overriden));
                    if (!value)
                        BindLabel = "";     // Reset to default
                }
            }
        }

        // ------------------------------------------------------------------------------
        public ControlMappingItem(string itemID, string label, string keyCodes, int[] defaultKeyCodes, string tooltip)
        {
            _Overriden = false;
            ItemID = itemID;
            Label = label;
            ToolTip = tooltip;
            _BindLabel = string.Empty;

            _DefaultKeyCodes = new int[2];
            _KeyCodes = new int[2];
            _BackupKeyCodes = new int[2];

            // Only the first two defaults are used. A shorter array leaves the remaining slot at
            // 0.
            Array.Copy(defaultKeyCodes, _DefaultKeyCodes, Math.Min(defaultKeyCodes.Length, 2));    // There are 2 key codes
            // Runs through the setter, so empty or invalid keyCodes yield the defaults and
            // Overriden starts out correct. The arrays must be allocated before this.
            BindLabel = keyCodes;
        }

        // ------------------------------------------------------------------------------
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
