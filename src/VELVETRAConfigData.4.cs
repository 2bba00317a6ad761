using SevenZipExtractor;
using System.IO.Compression;
/// <summary>
/// VELVETRA Configurator.exe
/// </summary>
namespace AlriRex
{
    public partial class VELVETRAConfigData
    {
        public void ApplyChangesNoPendingChanges()
        {
            // Each launcher profile has its own settings file under the tornevan Configs folder.
            INIFile configINIFile = new INIFile(RBRRootPath + @"\tornevan\Configs\" + LauncherProfileName + ".ini", INIFile.IniFileType.Ini);

            configINIFile.WriteValueBool("TorneVan", "SteeringFFBRegFix", this.NGPSteeringFFBRegFix, INIFile.BoolValueType.OneZero, true);
            // The "[model]" placeholder is written as an empty value, so a profile never stores
            // the placeholder text as a wheel model.
            configINIFile.WriteValue("TorneVan", "SteeringFFBRegFixModel", this.NGPSteeringFFBRegFixModel == "[model]" ? "" : this.NGPSteeringFFBRegFixModel, true);
        }
    }
}
