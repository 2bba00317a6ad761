using System.Globalization;

namespace AlriRex.Translations
{
    /// <summary>
    /// Translated texts for the code, and the language codes of the language list entries.
    /// </summary>
    public static class Lang
    {
        /// <summary>
        /// The text of the key in the current language; the English text when the language has
        /// none, and the key itself when no text exists at all.
        /// </summary>
        public static string T(string key)
        {
            foreach (ResourceManagerEx resourceManager in TranslationSource.Instance.ResourceManagers)
            {
                string? text = resourceManager.GetString(key, TranslationSource.Instance.CurrentCulture);
                if (text != null)
                {
                    return text;
                }
            }
            return key;
        }

        /// <summary>
        /// The language code of a language list entry: "Deutsch (de-DE)" gives "de-DE".
        /// </summary>
        public static string GetLangISOCode(string lang)
        {
            return HelperFunctions.SubstringBetweenTags(lang ?? "", "(", ")");
        }

        /// <summary>
        /// The two-letter language code of a language list entry: "Deutsch (de-DE)" gives "de".
        /// </summary>
        public static string GetLangISO2Code(string lang)
        {
            return GetLangISOCode(lang).Split('-')[0];
        }

        /// <summary>
        /// Reloads the translation files and applies the language given as "(code)".
        /// </summary>
        public static void SetLangLocale(string lang)
        {
            TranslationSource.Instance.CurrentCulture = new CultureInfo(GetLangISOCode(lang));
        }
    }
}
