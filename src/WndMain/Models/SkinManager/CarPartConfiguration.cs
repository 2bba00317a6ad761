/*
 * Holds one car part configuration: its name, a state string, the INI data of each file it
 * touches, and whether it is active.
 */
using IniParser;
using System.Collections.Generic;

namespace AlriRex.WndMain.Models.SkinManager
{
    public class CarPartConfiguration
    {
        public string Name { get; set; }
        public string State { get; set; }
        public List<(string FileName, IniParser.Model.IniData FileConfiguration)> FileConfigurations { get; set; }
        public string PreviewFilePath { get; set; }
        public System.Windows.Media.Imaging.BitmapImage PreviewBitmapImage
        {
            // Each read loads the image again from the path through the helper; nothing is cached.
            get => HelperFunctions.GetImageFileAsBitmap(PreviewFilePath);
        }

        public bool IsActive{ get; set; }
    }
}
