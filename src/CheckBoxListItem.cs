using AlriRex.Utils;

namespace AlriRex
{
    /// <summary>
    /// One plugin of the Plugins page: its name and whether it is enabled. ApplyChanges renames
    /// Plugins\&lt;ItemText&gt;.dll to .dll.disabled and back by ItemChecked.
    /// </summary>
    public class CheckBoxListItem : ObservableObject
    {
        private readonly string itemText;
        private bool itemChecked;

        /// <summary>
        /// Sets the state without marking pending changes, as when the list is read at start.
        /// </summary>
        public CheckBoxListItem(string itemText, bool itemChecked)
        {
            this.itemText = itemText;
            this.itemChecked = itemChecked;
        }

        /// <summary>
        /// The plugin's name: its file name without ".dll".
        /// </summary>
        public string ItemText
        {
            get { return itemText; }
        }

        /// <summary>
        /// The text shown: the description of a known plugin, the name otherwise.
        /// </summary>
        public string DisplayText
        {
            get
            {
                string displayText;
                return VELVETRAConfigData.Obj.PluginsDisplayText.TryGetValue(itemText, out displayText) ? displayText : itemText;
            }
        }

        /// <summary>
        /// Whether the plugin is enabled. A change marks pending changes.
        /// </summary>
        public bool ItemChecked
        {
            get { return itemChecked; }
            set
            {
                if (SetField(ref itemChecked, value))
                {
                    VELVETRAConfigData.Obj.PendingChanges = true;
                }
            }
        }

        /// <summary>
        /// The VR plugin's settings file when it exists: RBRvr.cfg under the game folder for
        /// "RBRvrConfig", &lt;pluginPathWithoutExt&gt;.toml for "openRBRVR"; "" for other plugins or
        /// a missing file. pluginPathWithoutExt is Plugins\&lt;pluginName&gt; under the game folder.
        /// </summary>
        public static string GetPluginConfigFilePath(string pluginName, string pluginPathWithoutExt, string rbrRootPath)
        {
            string configFilePath;
            switch ((pluginName ?? "").ToLowerInvariant())
            {
                case "rbrvrconfig":
                    configFilePath = rbrRootPath + "\\RBRvr.cfg";
                    break;
                case "openrbrvr":
                    configFilePath = pluginPathWithoutExt + ".toml";
                    break;
                default:
                    return "";
            }

            return File.Exists(configFilePath) ? configFilePath : "";
        }
    }
}
