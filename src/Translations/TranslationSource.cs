using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace AlriRex.Translations
{
    /// <summary>
    /// The translated texts for the views: bind to its indexer with the text's key. Setting
    /// CurrentCulture reloads every translation file for that language and refreshes every binding.
    /// </summary>
    public class TranslationSource : INotifyPropertyChanged
    {
        public static TranslationSource Instance { get; } = new TranslationSource();

        private CultureInfo currentCulture = new CultureInfo("en");
        private List<ResourceManagerEx> resourceManagers;

        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// One resource manager per compiled Lang.* resource file of the program.
        /// </summary>
        internal List<ResourceManagerEx> ResourceManagers
        {
            get
            {
                if (resourceManagers == null)
                {
                    Assembly assembly = typeof(TranslationSource).Assembly;
                    resourceManagers = assembly.GetManifestResourceNames()
                        .Where(name => name.Contains(".Lang.") && name.EndsWith(".resources"))
                        .Select(name => new ResourceManagerEx(name[..^".resources".Length], assembly, currentCulture))
                        .ToList();
                }
                return resourceManagers;
            }
        }

        /// <summary>
        /// The text of the key in the current language.
        /// </summary>
        public string this[string key]
        {
            get { return Lang.T(key); }
        }

        public CultureInfo CurrentCulture
        {
            get { return currentCulture; }
            set
            {
                currentCulture = value;
                foreach (ResourceManagerEx resourceManager in ResourceManagers)
                {
                    resourceManager.RefreshResource(value);
                }
                // An empty name tells every binding of this source to read again.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
            }
        }
    }
}
