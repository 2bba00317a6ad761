/*
 * Finds car skins and car-part configurations on disk, restores the last saved selection, and
 * writes a chosen skin back into the car folder. ParseSkinFolder turns a folder into a CarSkin by
 * gathering preview images, metadata, the readme and the .ini files under a settings subfolder.
 * GetAvailableSkins keeps only skins whose textures folder holds files. Part folders are parsed
 * and grouped by Name into CarPartConfigurationGroup objects. SaveCarState writes in a fixed
 * order: textures and skin .ini values, then the selected part files, then a new configuration
 * file holding the skin name, skin folder and each selected part state, which ReturnCurrentSkin
 * and SetActivePartConfigurations read back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IniParser.Model;
using AlriRex.Utils;
using AlriRex.WndMain.Models.SkinManager;

namespace AlriRex.Services
{
    /// <summary>
    /// Holds no state: each method creates its own ConfigParserService and works only on the paths
    /// and objects passed to it.
    /// </summary>
    public static class LocalCarSkinService
    {
        /// <summary>   Returns all valid skins found in subfolders of the given directory. </summary>
        /// <param name="skinsDirectory">   Directory containing skins.
        /// </param>
        /// <returns>   An IEnumerable&lt;CarSkin&gt; </returns>
        public static IEnumerable<CarSkin> GetAvailableSkins(string skinsDirectory)
        {
            // A missing directory gives an empty sequence instead of letting GetDirectories throw.
            if (!Directory.Exists(skinsDirectory))
            {
                return Enumerable.Empty<CarSkin>();
            }

            List<string> possibleSkinsFoldersPaths = Directory.GetDirectories(skinsDirectory).ToList();
            // ParseSkinFolder returns null for a folder that is gone by the time it is read, so
            // nulls are filtered out before ValidateSkin can dereference them.
            IEnumerable<CarSkin?> parsedSkins = possibleSkinsFoldersPaths.Select(ParseSkinFolder);
            // ToList forces every folder to be parsed before any validation starts.
            IEnumerable<CarSkin> validatedSkins = parsedSkins.Where(parsedSkin => parsedSkin != null)
                                                             .ToList()
                                                             .Where(ValidateSkin);

            // Copying into a new List runs the validation directory checks once, here, instead of
            // again on each enumeration by the caller.
            return new List<CarSkin>(validatedSkins);
        }

        /// <summary>   Returns the current skin. </summary>
        /// <param name="skinsCollection">          The skinsCollection to act on.
        /// </param>
        /// <param name="velvetraConfigPath">            Path to velvetraConfig.
        /// </param>
        /// <returns>   The current skin as A CarSkin. </returns>
        public static CarSkin? ReturnCurrentSkin(IEnumerable<CarSkin> skinsCollection, string velvetraConfigPath)
        {
            // With no usable configuration file there is no current skin, and null is returned
            // instead of an exception.
            if (string.IsNullOrEmpty(velvetraConfigPath) || !File.Exists(velvetraConfigPath))
            {
                return null;
            }

            ConfigParserService service = new(ConfigParserSettings.SkinManagerDefaultConfigParserSettings);

            IniData velvetraConfigFileData = service.ReadFile(velvetraConfigPath);
            // Reads the key that HandleSavedSkinMetadata writes under the skin section; it is
            // matched against CarSkin.Name, which may come from metadata, and not against the
            // folder name.
            string? currentSkinName = velvetraConfigFileData["skin"]["name"];

            if (currentSkinName == null || string.IsNullOrEmpty(currentSkinName)) return null;

            // The comparison is exact and case-sensitive, so a stored "Blue" does not match a skin
            // named "blue". When several skins share a name, the first in collection order wins,
            // and no match gives null.
            return skinsCollection.FirstOrDefault(x => x.Name == currentSkinName);
        }

        /// <summary>   Sets the active part configurations. </summary>
        public static void SetActivePartConfigurations(string velvetraConfigPath, IEnumerable<CarPartConfigurationGroup> availableCarPartConfigurationsGroups)
        {
            if (string.IsNullOrEmpty(velvetraConfigPath) || !File.Exists(velvetraConfigPath))
            {
                return;
            }

            ConfigParserService service = new(ConfigParserSettings.SkinManagerDefaultConfigParserSettings);

            IniData velvetraConfigFileData = service.ReadFile(velvetraConfigPath);

            if (velvetraConfigFileData == null)
            {
                return;
            }

            // Each key in the carparts section is compared with a group's ConfigurationName, and
            // its value with a configuration's State, mirroring how HandleSavedSkinMetadata stores
            // them.
            KeyDataCollection savedCarpartsConfigurations = velvetraConfigFileData["carparts"];

            if (savedCarpartsConfigurations == null)
            {
                return;
            }

            foreach (KeyData partConfig in savedCarpartsConfigurations)
            {
                // A saved part with no matching group is skipped, and every other group keeps
                // whatever selection it already had.
                CarPartConfigurationGroup? carPartConfigurationGroup =
                    availableCarPartConfigurationsGroups.FirstOrDefault(x => x.ConfigurationName == partConfig.KeyName);

                if (carPartConfigurationGroup == null)
                {
                    continue;
                }

                // Example: the line spoiler=high selects the spoiler group's configuration whose
                // State is "high". An unknown state such as "mid" leaves the group unchanged.
                CarPartConfiguration? carPartConfiguration =
                    carPartConfigurationGroup.CarPartConfigurations.FirstOrDefault(
                        x => x.State == partConfig.Value);

                if (carPartConfiguration == null)
                {
                    continue;
                }

                // Mutates the caller's group objects in place; nothing is returned.
                carPartConfigurationGroup.CurrentlySelectedCarPartConfiguration = carPartConfiguration;
            }
        }

        /// <summary>   Validates the skin.
        ///             Returns true if: textures folder exists and there is at least 1 texture file in the folder.
        /// </summary>
        /// <param name="skin"> The skin to act on.
        /// </param>
        /// <returns>   True if it succeeds, false if it fails. </returns>
        public static bool ValidateSkin(CarSkin skin)
        {
            string skinTexturesPath = skin.SkinTexturePath;

            // A skin is valid only when its textures path exists and has at least one file
            // directly inside it. Files in nested subfolders do not count.
            if (!Directory.Exists(skinTexturesPath))
            {
                return false;
            }

            if (!Directory.EnumerateFiles(skinTexturesPath).Any())
            {
                return false;
            }

            return true;
        }

        private static void SaveTextureChanges(string sourceSkinTexturesPath, string destinationSkinTexturesPath)
        {
            // Overwrites the car's textures folder with the skin's textures. The two flags are
            // passed straight to DirectoriesUtils; PrepareDefaultSkin passes false for the second
            // one where this passes true.
            DirectoriesUtils.CopyFilesFromFolderWithOverwrite(sourceSkinTexturesPath, destinationSkinTexturesPath, false, true);
        }

        /// <summary>   Parse skin folder and returns it as CarSkin. </summary>
        /// <param name="folderPath">    Skin folder path.
        /// </param>
        /// <returns>   CarSKin if parsing can pass, null otherwise. </returns>
        public static CarSkin? ParseSkinFolder(string folderPath)
        {
            // Returns null only for a missing folder. Any other existing folder produces a skin,
            // even an empty one, and ValidateSkin decides later.
            if (!Directory.Exists(folderPath))
            {
                return null;
            }

            DirectoryInfo skinFolder = new(folderPath);
            string folderName = skinFolder.Name;
            // Only top-level files are listed, and the same list serves both the metadata lookup
            // and the readme lookup.
            List<string> filesInDirectory = Directory.EnumerateFiles(folderPath).ToList();

            //  Reading avilable preview list
            List<string> availablePreviewList = GetSkinPreviews(folderPath);

            //  Reading Skin's metadata
            string? metadataFilePath = GetSkinMetadataFilePath(filesInDirectory);

            //  Reading Skin's readme
            string? readmeFilePath = GetReadmeFilePath(filesInDirectory);

            //  Getting all *.ini file configurations
            List<(string FileName, SectionDataCollection IniContent)> availableConfigurations =
                GetConfigurations(folderPath);

            // The readme path goes to the constructor and also to ReadmeFilePath, where an empty
            // string is normalised to null.
            CarSkin skin = new(folderPath, null, null, null, null, null, null, readmeFilePath)
                           {
                               AvailablePreviewList = availablePreviewList,
                               ReadmeFilePath = string.IsNullOrEmpty(readmeFilePath) ? null : readmeFilePath,
                               FileConfigurations = availableConfigurations
                           };

            //  If we have metadata from skin file then reading it to construct CarSkin class
            if (metadataFilePath != null)
            {
                // Each key missing from the velvetra_info section falls back on its own: the
                // folder name for Name, "Unknown" for Author, and empty text for Description and
                // URL.
                ConfigParserService service = new(ConfigParserSettings.SkinManagerDefaultConfigParserSettings);
                IniData metadataFileData = service.ReadFile(metadataFilePath);

                skin.Name = metadataFileData["velvetra_info"]["name"] ?? folderName;
                skin.Author = metadataFileData["velvetra_info"]["author"] ?? "Unknown";
                skin.Description = metadataFileData["velvetra_info"]["description"] ?? string.Empty;
                skin.URLAddress = metadataFileData["velvetra_info"]["url"] ?? string.Empty;
            }

            //  If we did not parse metadata data then we fill in the blanks
            else
            {
                // Without a metadata file the folder name becomes the display name, which is the
                // value ReturnCurrentSkin later compares with.
                skin.Name = folderName;
                skin.Author = "Unknown";
                skin.Description = string.Empty;
            }

            return skin;
        }

        private static List<(string FileName, SectionDataCollection IniContent)> GetConfigurations
            (string folderPath)
        {
            // Returns an empty list when there is no settings subfolder, so callers never receive
            // null.
            List<(string FileName, SectionDataCollection IniContent)> availableConfigurations =
                new List<(string FileName, SectionDataCollection IniContent)>();

            string settingsPath = Path.Join(folderPath, "settings");
            
            if (Path.Exists(settingsPath))
            {
                // Only files directly inside settings whose names end in .ini, in any case, are
                // read. For example, skins/blue/settings/car.ini becomes ("car.ini", its
                // sections).
                IEnumerable<string> filesInSkinConfigurationsFolder = Directory.EnumerateFiles(settingsPath);

                IEnumerable<string> configurationFilesPaths =
                    filesInSkinConfigurationsFolder.Where(
                        x => x.EndsWith(".ini", StringComparison.OrdinalIgnoreCase));

                foreach (string configurationFilePath in configurationFilesPaths)
                {
                    ConfigParserService service = new(ConfigParserSettings.SkinManagerDefaultConfigParserSettings);
                    IniData? fileIniContent = service.ReadFile(configurationFilePath);

                    // Files that parse to null, have null sections or have no sections at all are
                    // left out, so every kept entry has at least one section.
                    if (fileIniContent == null)
                    {
                        continue;
                    }

                    if (fileIniContent.Sections == null)
                    {
                        continue;
                    }

                    SectionDataCollection configurationSettings = fileIniContent.Sections;

                    if (!configurationSettings.Any())
                    {
                        continue;
                    }

                    // Only the bare file name is stored, because SaveNewSkin joins it onto the car
                    // folder to find the file it updates.
                    string fileName = Path.GetFileName(configurationFilePath);

                    availableConfigurations.Add((fileName, configurationSettings));
                }
            }

            return availableConfigurations;
        }

        private static List<string> GetSkinPreviews(string mainFolderPath)
        {
            // Previews are added in a fixed order: first the images in the skin folder, then every
            // image in the preview subfolder, then the external DDS texture name, if there is one.
            List<string> availablePreviewList = new List<string>();

            IEnumerable<string> mainFolderFilesInfo = Directory.EnumerateFiles(mainFolderPath);
            // An image in the skin folder is kept only when its path contains the lowercase text
            // "preview"; this check is case-sensitive.
            IEnumerable<string> filesDirectlyInSkinFolder =
                GetImageFilesOnly(mainFolderFilesInfo).Where(x => x.Contains("preview"));
            availablePreviewList.AddRange(filesDirectlyInSkinFolder);

            string previewFolderPath = Path.Join(mainFolderPath, "preview");

            //  available previews from subdir "preview"
            if (Directory.Exists(previewFolderPath))
            {
                IEnumerable<string> previewFolderFilesInfo = Directory.EnumerateFiles(previewFolderPath);
                IEnumerable<string> filesInPreviewFolder = GetImageFilesOnly(previewFolderFilesInfo);
                availablePreviewList.AddRange(filesInPreviewFolder);
            }

            // The textures folder path is passed to PhysicsNGAttributes, and a null or empty
            // result adds nothing to the list.
            string? externalDDsTexturePath =
                PhysicsNGAttributes.ReadCarTextureExternalDDSFilename(Path.Join(mainFolderPath, "textures"));

            if (!string.IsNullOrEmpty(externalDDsTexturePath))
                availablePreviewList.Add(externalDDsTexturePath);

            return availablePreviewList;
        }

        private static string? GetSkinMetadataFilePath(IEnumerable<string> filesInDirectory)
        {
            // Matches by suffix, so a name such as car_metadata.ini qualifies as well. The first
            // match in enumeration order is used.
            return filesInDirectory.FirstOrDefault(x => x.EndsWith("metadata.ini", StringComparison.OrdinalIgnoreCase));
        }

        private static string? GetReadmeFilePath(List<string> filesInDirectory)
        {
            // Same suffix rule as the metadata lookup; the first file ending in readme.txt, in any
            // case, is used.
            return filesInDirectory.FirstOrDefault(x => x.EndsWith("readme.txt", StringComparison.OrdinalIgnoreCase));
        }

        private static IEnumerable<string> GetImageFilesOnly(IEnumerable<string> possibleFiles)
        {
            // Only .jpg and .png count as images, compared without regard to case.
            return possibleFiles.Where(x => x.EndsWith(".jpg", StringComparison.OrdinalIgnoreCase)
                                            || x.EndsWith(".png", StringComparison.OrdinalIgnoreCase));
        }

        public static IEnumerable<CarPartConfigurationGroup> GetCarPartConfigurations(
            string carPartConfigurationsFoldersPath)
        {
            // A missing folder yields an empty sequence rather than an exception.
            if (!Directory.Exists(carPartConfigurationsFoldersPath))
            {
                return Enumerable.Empty<CarPartConfigurationGroup>();
            }

            string[] possibleConfigurationFoldersPaths = Directory.GetDirectories(carPartConfigurationsFoldersPath);
            List<CarPartConfiguration> configurationFoldersParsed = new List<CarPartConfiguration>();

            // Each subfolder gives at most one configuration. Folders that fail to parse are
            // skipped without an error.
            foreach (string possibleConfigurationFolderPath in possibleConfigurationFoldersPaths)
            {
                CarPartConfiguration? parsedConfigurationFolder =
                    ParseCarPartConfigurationFolder(possibleConfigurationFolderPath);

                if (parsedConfigurationFolder == null)
                {
                    continue;
                }

                configurationFoldersParsed.Add(parsedConfigurationFolder);
            }

            // Grouping by Name puts all states of one part in a single group. Example: folders
            // spoiler_low and spoiler_high give one group keyed "spoiler" with two configurations.
            // Groups appear in the order their first member was found.
            return new List<CarPartConfigurationGroup>(
                configurationFoldersParsed.GroupBy(x => x.Name).Select(
                    x => new CarPartConfigurationGroup(x.Key, x.ToArray())));
        }

        private static CarPartConfiguration? ParseCarPartConfigurationFolder(string carPartConfigurationFolderPath)
        {
            if (!Path.Exists(carPartConfigurationFolderPath))
            {
                return null;
            }

            // FileConfigurations starts as an empty list so the loop at the end can add to it
            // directly.
            CarPartConfiguration carPartConfiguration = new CarPartConfiguration()
                                                        {
                                                            FileConfigurations =
                                                                new List<(string FileName, IniData File)>()
                                                        };
            List<string> folderContents = Directory.GetFiles(carPartConfigurationFolderPath).ToList();

            // The first .jpg or .png in GetFiles order becomes the preview. With no image,
            // PreviewFilePath is left untouched.
            string? previewFilePath = GetImageFilesOnly(folderContents).FirstOrDefault();

            if (!string.IsNullOrEmpty(previewFilePath))
            {
                carPartConfiguration.PreviewFilePath = previewFilePath;
            }

            string? metadataFilePath =
                folderContents.FirstOrDefault(x => x.EndsWith("metadata.ini", StringComparison.OrdinalIgnoreCase));

            // With metadata, Name and State come only from velvetra_info and may be null if those
            // keys are absent. The folder name is then not consulted.
            if (metadataFilePath != null)
            {
                ConfigParserService service = new(ConfigParserSettings.SkinManagerDefaultConfigParserSettings);
                IniData metadataIniData = service.ReadFile(metadataFilePath);
                carPartConfiguration.Name = metadataIniData["velvetra_info"]["name"];
                carPartConfiguration.State = metadataIniData["velvetra_info"]["state"];
            }
            else
            {
                // Without metadata, the folder name must split on "_" into exactly two parts.
                // "spoiler_high" gives Name "spoiler" and State "high", while "rear_spoiler_high"
                // has three parts and the folder is rejected.
                string[] folderName = new DirectoryInfo(carPartConfigurationFolderPath).Name.Split("_");

                if (folderName.Length != 2)
                {
                    return null;
                }

                carPartConfiguration.Name = folderName[0];
                carPartConfiguration.State = folderName[1];
            }

            // The remaining .ini files are read in full and stored with their file names for
            // SavePartConfigurations to merge later. Any path containing "metadata" or "personal",
            // in any case, is excluded.
            IEnumerable<string> configurationFilesPaths =
                folderContents.Where(
                    x => x.EndsWith(".ini", StringComparison.OrdinalIgnoreCase)
                         && !x.Contains("metadata", StringComparison.OrdinalIgnoreCase)
                         && !x.Contains("personal", StringComparison.OrdinalIgnoreCase));

            //  reading all settings from configuration files
            foreach (string configurationFilePath in configurationFilesPaths)
            {
                string fileName = Path.GetFileName(configurationFilePath);

                ConfigParserService service = new(ConfigParserSettings.SkinManagerDefaultConfigParserSettings);
                IniData metadataIniData = service.ReadFile(configurationFilePath);

                carPartConfiguration.FileConfigurations.Add((fileName, metadataIniData));
            }

            return carPartConfiguration;
        }

        /// <summary>   Prepare default skin for a specified car. </summary>
        ///
        /// <param name="carFolderPath">        Full path to car folder.
        /// </param>
        ///
        /// <returns>   A CarSkin. </returns>
        public static CarSkin PrepareDefaultSkin(string carFolderPath)
        {
            //  first we prepare skin directory
            string skinsPath = Path.Join(carFolderPath, "skins");
            // CreateDirectory does nothing when a folder already exists, so repeated calls reuse
            // skins/default and overwrite its contents.
            Directory.CreateDirectory(skinsPath);

            string skinTargetPath = Path.Join(skinsPath, "default");
            Directory.CreateDirectory(skinTargetPath);

            string skinTextureTargetPath = Path.Join(skinTargetPath, "textures");
            Directory.CreateDirectory(skinTextureTargetPath);

            // The car's own textures are copied into the default skin so that selecting it later
            // restores them.
            string texturesPath = Path.Join(carFolderPath, "textures");

            //  copy car textures to skin textures folders
            DirectoriesUtils.CopyFilesFromFolderWithOverwrite(texturesPath, skinTextureTargetPath, false, false);

            //  then we copy all configurations *.ini to default skinned settings subfolder
            //  first we parse directory files
            IEnumerable<string> configurationFilesPaths =
                Directory.EnumerateFiles(carFolderPath).Where(
                    x => x.EndsWith(".ini", StringComparison.OrdinalIgnoreCase)
                         && !x.Contains("personal", StringComparison.OrdinalIgnoreCase));

            // Car-level .ini files, except any whose path contains "personal", are copied into
            // settings, the subfolder GetConfigurations reads. This lets the default skin restore
            // them.
            string skinConfigPath = Path.Join(skinTargetPath, "settings");
            Directory.CreateDirectory(skinConfigPath);

            DirectoriesUtils.CopyFilesWithOverwrite(configurationFilesPaths.ToArray(), skinConfigPath);

            //  if "readme" not setup then we can copy files from folder
            //  (we do not bother about others *.txt files and do not copy them to some specific place)
            FileTools.CopyFiles(carFolderPath, skinTargetPath, "*.txt", "", "");
            // The new folder is parsed with the same rules as any other skin. Since the
            // CreateDirectory calls guarantee the folder exists, ParseSkinFolder does not return
            // null here.
            return ParseSkinFolder(skinTargetPath);
        }

        public static void SaveCarState(CarSkin newSkin, SkinnableCar skinnableCar)
        {
            // Order matters: skin textures and .ini values are written first, and then the
            // selected part files are merged over the car's .ini files. Where both set the same
            // key, the part value is written last. The configuration record is written at the very
            // end.
            SaveNewSkin(newSkin, skinnableCar);
            SavePartConfigurations(skinnableCar);

            HandleSavedSkinMetadata(newSkin, skinnableCar);
        }

        /// <summary>   Saves a new skin. </summary>

        public static void SaveNewSkin(CarSkin newSkin, SkinnableCar skinnableCar)
        {
            //  handling textures files separately
            SaveTextureChanges(newSkin.SkinTexturePath, skinnableCar.CarTexturesDirectory);

            //  we can safely skip this step if skin do not provide any configurations
            //  means:  FileConfigurations = NULL or Count() == 0
            if (newSkin.FileConfigurations == null || !newSkin.FileConfigurations.Any())
            {
                return;
            }

            // Skin .ini entries only update files that already exist in the car folder; a skin
            // cannot add new files there.
            foreach ((string FileName, SectionDataCollection Content) fileConfiguration in newSkin.FileConfigurations)
            {
                string configFilePathInCarFolder = Path.Join(skinnableCar.CarFolderPath, fileConfiguration.FileName);

                if (!File.Exists(configFilePathInCarFolder))
                {
                    continue;
                }

                ConfigParserService service = new(ConfigParserSettings.SkinManagerDefaultConfigParserSettings);
                IniData fileIniContent = service.ReadFile(configFilePathInCarFolder);

                // Only sections already present in the car's file are considered. Within them, a
                // key is overwritten only when it exists and its value differs.
                IEnumerable<string> existingSectionsNames = fileIniContent.Sections.Select(x => x.SectionName);

                foreach (SectionData sectionData in fileConfiguration.Content.Where(x => existingSectionsNames.Contains(x.SectionName)))
                {
                    foreach (KeyData key in sectionData.Keys)
                    {
                        // Example: the skin has [Engine] Power=300 and the car file has Power=250,
                        // so 300 is written. A skin key Boost that the car file lacks reads as
                        // null and is skipped.
                        string? keyValue = fileIniContent[sectionData.SectionName][key.KeyName];

                        if (keyValue != null && keyValue != key.Value)
                        {
                            fileIniContent[sectionData.SectionName][key.KeyName] = key.Value;
                        }
                    }
                }

                // The file is written back even when no value changed.
                service.WriteFile(fileIniContent, configFilePathInCarFolder);
            }
        }

        private static void HandleSavedSkinMetadata(CarSkin newSkin, SkinnableCar skinnableCar)
        {
            DirectoryInfo texturesDirectoryInfo = new(skinnableCar.CarTexturesDirectory);

            // Any file ending in ".rsfconfig" in the textures folder is deleted before the new
            // choice is recorded.
            IEnumerable<FileInfo> possibleMetadataFiles = texturesDirectoryInfo.EnumerateFiles("*.rsfconfig");

            // Materialising the enumeration before deleting means no file is deleted while the
            // directory listing is still being enumerated.
            FileInfo[] metadataArray = possibleMetadataFiles as FileInfo[] ?? possibleMetadataFiles.ToArray();

            if (metadataArray.Any())
            {
                foreach (FileInfo fileInfo in metadataArray)
                {
                    fileInfo.Delete();
                }
            }

            string velvetraConfigFilePath = skinnableCar.CarVelvetraConfigurationPath;
            // Built from a new IniData rather than from the existing file. It holds only the skin
            // name, the skin folder name and one carparts key per selected part.
            IniData iniData = new IniData();
            iniData["skin"]["name"] = newSkin.Name;
            // Stores only the last folder segment; for example, …/skins/blue becomes "blue".
            iniData["skin"]["folder"] = Path.GetFileName(newSkin.FolderPath);

            foreach (CarPartConfigurationGroup carPartConfigurationGroup in skinnableCar.AvailableCarPartConfigurationsGrouped.Where(x => x.CurrentlySelectedCarPartConfiguration != null))
            {
                // The key is the selected configuration's Name and the value its State. These are
                // the pairs SetActivePartConfigurations matches when reading the file back.
                iniData["carparts"][carPartConfigurationGroup.CurrentlySelectedCarPartConfiguration.Name] = carPartConfigurationGroup.CurrentlySelectedCarPartConfiguration.State;
            }

            ConfigParserService service = new(ConfigParserSettings.SkinManagerDefaultConfigParserSettings);
            service.WriteFile(iniData, velvetraConfigFilePath);
        }

        public static void SavePartConfigurations(SkinnableCar skinnableCar)
        {
            // Groups with no selection are skipped, so their parts keep whatever the car's files
            // already contain.
            foreach (CarPartConfigurationGroup carPartConfigurationGroup in skinnableCar.AvailableCarPartConfigurationsGrouped.Where(x => x.CurrentlySelectedCarPartConfiguration != null))
            {
                foreach ((string FileName, IniData File) carPartConfigurationFileConfiguration in carPartConfigurationGroup
                             .CurrentlySelectedCarPartConfiguration.FileConfigurations)
                {
                    string filePath = Path.Join(skinnableCar.CarFolderPath, carPartConfigurationFileConfiguration.FileName);

                    // A part file with no counterpart in the car folder is skipped, so parts only
                    // change existing files.
                    if (!File.Exists(Path.Join(skinnableCar.CarFolderPath, carPartConfigurationFileConfiguration.FileName)))
                        continue;

                    ConfigParserService service = new(ConfigParserSettings.SkinManagerDefaultConfigParserSettings);
                    IniData currentConfigurationFile = service.ReadFile(filePath);
                    // The stored part data is merged into the file just read, and the result is
                    // written to the same path.
                    currentConfigurationFile.Merge(carPartConfigurationFileConfiguration.File);
                    service.WriteFile(currentConfigurationFile, filePath);
                }
            }
        }
    }
}
