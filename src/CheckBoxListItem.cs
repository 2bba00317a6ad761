using System;

namespace AlriRex
{
    public class CheckBoxListItem
    {
        public CheckBoxListItem(string itemText, bool itemChecked) { throw new NotImplementedException(); }
        public string ItemText { get { throw new NotImplementedException(); } }
        public bool ItemChecked { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public static string GetPluginConfigFilePath(string pluginName, string pluginPathWithoutExt, string rbrRootPath) { throw new NotImplementedException(); }
    }
}
