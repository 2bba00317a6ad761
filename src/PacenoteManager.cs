using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;

namespace AlriRex
{
    /// <summary>
    /// The pacenote data of one stage folder under the MyPacenotes folder. A new object stands for
    /// an unknown stage: no files, the default pacenotes and every Differentiate flag off.
    /// </summary>
    public class MyPacenote
    {
        /// <summary>
        /// Separate pacenotes per stage condition: morning, noon, evening and overcast. Fields,
        /// because the view model passes them by ref to SetProperty.
        /// </summary>
        public bool DifferentiateM, DifferentiateN, DifferentiateE, DifferentiateO;

        /// <summary>
        /// "default", "latest" or the name of the chosen pacenote file.
        /// </summary>
        public string ActiveStatus { get; set; } = "default";

        /// <summary>
        /// The pacenote file in use: the chosen file, the newest file for "latest", "" for "default".
        /// </summary>
        public string ActivePacenoteFileName { get; set; } = "";
        public string MapName { get; set; } = "";
        public int MapID { get; set; }
        public DateTime CreateTimestamp { get; set; } = DateTime.MinValue;
        public string ConfigPacenote { get; set; } = "";
        public string ConfigRange { get; set; } = "";

        /// <summary>
        /// The pacenote file names of the stage folder, newest first.
        /// </summary>
        public List<string> PacenoteFileList { get; set; } = new List<string>();
    }

    /// <summary>
    /// Reads and writes the MyPacenotes folder: one subfolder per stage, holding the stage's
    /// pacenote files (*.ini) and its settings file MyPacenoteSettings.ini ([Settings] section).
    /// The settings file is read and written with updatePropertyList/addToPropertyList false, so
    /// it stays out of the launcher profile.
    /// </summary>
    internal static class PacenoteManager
    {
        private const string SettingsFileName = "MyPacenoteSettings.ini";
        private const string SettingsSection = "Settings";

        /// <summary>
        /// The MyPacenotes folder from NGPMyPacenotesPath, relative to the game folder unless it
        /// has a drive or a leading backslash. "" while the feature's path is off ("disabled",
        /// "0", empty or too short), as OpenMyPacenotesFolder reads it.
        /// </summary>
        private static string GetMyPacenotesFolder()
        {
            string pacenotesPath = VELVETRAConfigData.Obj.NGPMyPacenotesPath;
            if (string.IsNullOrEmpty(pacenotesPath) || pacenotesPath.Length <= 2 || pacenotesPath == "0" ||
                string.Compare(pacenotesPath, "disabled", true) == 0)
            {
                return "";
            }

            if (pacenotesPath[1] != ':' && pacenotesPath[0] != '\\')
            {
                pacenotesPath = VELVETRAConfigData.Obj.RBRRootPath + "\\" + pacenotesPath;
            }
            return pacenotesPath;
        }

        /// <summary>
        /// The stage folder of the map, or "" when there is no MyPacenotes folder or no map.
        /// </summary>
        private static string GetMapFolder(string map)
        {
            string pacenotesPath = GetMyPacenotesFolder();
            if (string.IsNullOrEmpty(pacenotesPath) || string.IsNullOrEmpty(map))
            {
                return "";
            }
            return pacenotesPath + "\\" + map;
        }

        /// <summary>
        /// The stage's settings file, or null when the stage has no folder.
        /// </summary>
        private static INIFile GetSettingsFile(string map)
        {
            string mapFolder = GetMapFolder(map);
            if (string.IsNullOrEmpty(mapFolder) || !Directory.Exists(mapFolder))
            {
                return null;
            }
            return new INIFile(mapFolder + "\\" + SettingsFileName, INIFile.IniFileType.Ini);
        }

        /// <summary>
        /// Makes NGPMyPacenotesMapList hold the stage folders of the MyPacenotes folder in name
        /// order. Names still there stay in the list, so a selected stage stays selected.
        /// </summary>
        public static void UpdateMyPacenoteMapList()
        {
            if (VELVETRAConfigData.Obj.NGPMyPacenotesMapList == null)
            {
                VELVETRAConfigData.Obj.NGPMyPacenotesMapList = new ObservableCollection<string>();
            }

            List<string> maps = new List<string>();
            string pacenotesPath = GetMyPacenotesFolder();
            if (!string.IsNullOrEmpty(pacenotesPath) && Directory.Exists(pacenotesPath))
            {
                maps = Directory.GetDirectories(pacenotesPath).Select(folder => Path.GetFileName(folder)).ToList();
                maps.Sort(StringComparer.OrdinalIgnoreCase);
            }

            ObservableCollection<string> mapList = VELVETRAConfigData.Obj.NGPMyPacenotesMapList;
            for (int i = mapList.Count - 1; i >= 0; i--)
            {
                if (!maps.Contains(mapList[i]))
                {
                    mapList.RemoveAt(i);
                }
            }
            // Each missing name goes in at its index; when the list was in name order, nothing
            // is left after the last name.
            for (int i = 0; i < maps.Count; i++)
            {
                if (i >= mapList.Count || mapList[i] != maps[i])
                {
                    mapList.Insert(i, maps[i]);
                }
            }
            while (mapList.Count > maps.Count)
            {
                mapList.RemoveAt(mapList.Count - 1);
            }
        }

        /// <summary>
        /// Reads the stage folder: its pacenote files and its settings. An unknown stage gives an
        /// empty MyPacenote.
        /// </summary>
        public static MyPacenote GetMyPacenoteDataForMap(string map)
        {
            MyPacenote myPacenote = new MyPacenote();
            INIFile settings = GetSettingsFile(map);
            if (settings == null)
            {
                return myPacenote;
            }

            List<FileInfo> pacenoteFiles = new DirectoryInfo(GetMapFolder(map)).GetFiles("*.ini")
                .Where(file => string.Compare(file.Name, SettingsFileName, true) != 0)
                .OrderByDescending(file => file.LastWriteTime)
                .ToList();
            myPacenote.PacenoteFileList = pacenoteFiles.Select(file => file.Name).ToList();

            myPacenote.ActiveStatus = settings.ReadValue(SettingsSection, "ActiveStatus", "default", false);
            if (myPacenote.ActiveStatus == "latest")
            {
                myPacenote.ActivePacenoteFileName = pacenoteFiles.Count > 0 ? pacenoteFiles[0].Name : "";
            }
            else if (myPacenote.ActiveStatus != "default")
            {
                myPacenote.ActivePacenoteFileName = myPacenote.ActiveStatus;
            }

            myPacenote.DifferentiateM = settings.ReadValueBool(SettingsSection, "DifferentiateM", false, false);
            myPacenote.DifferentiateN = settings.ReadValueBool(SettingsSection, "DifferentiateN", false, false);
            myPacenote.DifferentiateE = settings.ReadValueBool(SettingsSection, "DifferentiateE", false, false);
            myPacenote.DifferentiateO = settings.ReadValueBool(SettingsSection, "DifferentiateO", false, false);

            myPacenote.MapID = settings.ReadValueInt(SettingsSection, "MapID", 0, false);
            myPacenote.MapName = settings.ReadValue(SettingsSection, "MapName", "", false);
            if (DateTime.TryParse(settings.ReadValue(SettingsSection, "CreateTimestamp", "", false),
                    CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime createTimestamp))
            {
                myPacenote.CreateTimestamp = createTimestamp;
            }
            myPacenote.ConfigPacenote = settings.ReadValue(SettingsSection, "ConfigPacenote", "", false);
            myPacenote.ConfigRange = settings.ReadValue(SettingsSection, "ConfigRange", "", false);

            return myPacenote;
        }

        /// <summary>
        /// Writes the four Differentiate flags of the stage (1/0).
        /// </summary>
        public static void SetMyPacenoteSettings(string map, MyPacenote p)
        {
            INIFile settings = GetSettingsFile(map);
            if (settings == null)
            {
                return;
            }

            settings.WriteValueBool(SettingsSection, "DifferentiateM", p.DifferentiateM, INIFile.BoolValueType.OneZero, false);
            settings.WriteValueBool(SettingsSection, "DifferentiateN", p.DifferentiateN, INIFile.BoolValueType.OneZero, false);
            settings.WriteValueBool(SettingsSection, "DifferentiateE", p.DifferentiateE, INIFile.BoolValueType.OneZero, false);
            settings.WriteValueBool(SettingsSection, "DifferentiateO", p.DifferentiateO, INIFile.BoolValueType.OneZero, false);
        }

        /// <summary>
        /// Writes the stage's pacenote choice: "default", "latest" or a file name.
        /// </summary>
        public static void SetMyPacenoteSelectedPacenoteFile(string map, string pacenoteFileName)
        {
            GetSettingsFile(map)?.WriteValue(SettingsSection, "ActiveStatus", pacenoteFileName, false);
        }
    }
}
