using System;

namespace AlriRex
{
    public class CommandableControlMappingItem : ControlMappingItem
    {
        public CommandableControlMappingItem(string itemID, string label, string keyCodes, int[] defaultKeyCodes, string tooltip)
            : base(itemID, label, keyCodes, defaultKeyCodes, tooltip)
        {
        }

        public bool ControlBindingActivated { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
    }
}
