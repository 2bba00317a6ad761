using IniParser.Model.Configuration;

namespace AlriRex.Services
{
    public static class ConfigParserSettings
    {
        /// <summary>
        /// Settings for the car, skin and part INI files, read the way the game reads them through
        /// the Windows profile API: names are case-insensitive, a repeated key keeps its first value,
        /// a repeated section adds to the first one, and keys are written as "key=value". Broken
        /// lines still fail the parse (ConfigParserService.OnTheFlyINIFixes relies on that). A new
        /// object on every read, so no parser shares its settings.
        /// </summary>
        public static IniParserConfiguration SkinManagerDefaultConfigParserSettings => new IniParserConfiguration
        {
            CaseInsensitive = true,
            AllowDuplicateKeys = true,
            OverrideDuplicateKeys = false,
            AllowDuplicateSections = true,
            AssigmentSpacer = ""
        };
    }
}
