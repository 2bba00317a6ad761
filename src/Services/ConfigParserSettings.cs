using System;
using IniParser.Model.Configuration;

namespace AlriRex.Services
{
    public static class ConfigParserSettings
    {
        public static IniParserConfiguration SkinManagerDefaultConfigParserSettings { get { throw new NotImplementedException(); } }
    }
}
