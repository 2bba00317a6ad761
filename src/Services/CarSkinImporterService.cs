/*
 * Lets the user pick one or more skin archives and extracts each into its own random temp folder.
 * It then finds or builds a <car>\skins layout inside each one, offers the found skins in a pick
 * window, and copies the ticked ones into the Cars folder under the configured root path.
 * ImportSkins drives the flow: ProcessZipArchive returns each archive's candidate skins plus its
 * temp folder, and PickSkinsThenImport shows the window and copies. The finally block deletes the
 * temp folders whether the import succeeds, is cancelled or throws. Archives without a skins
 * folder go through the conversion methods, which identify the car by matching a DDS texture file
 * name against each installed car's textures folder.
 */
using System.Diagnostics;
using AdonisUI.Controls;
using AlriRex.Utils;
using AlriRex.WndMain.Models.SkinManager;
using AlriRex.WndSkinImportPick;
using AlriRex.WndSkinImportPick.ViewModels;

namespace AlriRex.Services
{
    /// <summary>
    /// Holds no state of its own; the methods read the shared configuration object for the root
    /// path.
    /// </summary>
    public static class CarSkinImporterService
    {
        #region Public Methods

        /// <summary>
        /// Returns null when the file dialog or the pick window is cancelled, 0 on failure or an
        /// empty pick, and otherwise the number of skins copied. Example: confirming with 3 skins
        /// ticked gives 3, and confirming with none ticked gives -1, reported as 0. Cancelling the
        /// pick window gives 0, which skips the inner return so the method ends with null.
        /// </summary>
        public static int? ImportSkins()
        {
            var openFileDlg = new Microsoft.Win32.OpenFileDialog();

            // Set filter for file extension and default file extension
            openFileDlg.Filter = "Archives|*.zip;*.7z;*.7zip;*.rar|" +
                                 "ZIP|*.zip|" +
                                 "7ZIP|*.7z;*.7zip|" +
                                 "RAR|*.rar";
            // Several archives can be chosen; their skins are merged into one pick list.
            openFileDlg.Multiselect = true;

            // Display OpenFileDialog
            bool? result = openFileDlg.ShowDialog();

            // Process the selected archives
            if (result == true)
            {
                // Declared outside the try so the finally block can see it; if the scan throws
                // before it is assigned, it stays null and nothing is deleted.
                IEnumerable<string>? tempFoldersList = null;

                try
                {
                    // ToList extracts every archive exactly once, here, so the skins and the temp
                    // paths below come from the same extraction instead of re-running
                    // ProcessZipArchive on each enumeration.
                    List<(IEnumerable<SelectableCarSkin>, string)> importFileSkins =
                    openFileDlg.FileNames.Select(ProcessZipArchive).ToList();
                    IEnumerable<SelectableCarSkin> processedCarSkins = importFileSkins.SelectMany(x => x.Item1);
                    // An entry is null for an archive that was missing or failed to extract;
                    // Directory.Exists returns false for null, so the cleanup loop skips it.
                    tempFoldersList = importFileSkins.Select(x => x.Item2);

                    // Each skin's FolderPath points inside a temp folder, so copying has to finish
                    // before the finally block deletes those folders.
                    int filesProcessed = PickSkinsThenImport(processedCarSkins);
                    if (filesProcessed != 0)
                    {
                        // PickSkinsThenImport returns -1 when the pick window was confirmed with
                        // no skin ticked; that is reported as 0 rather than as a cancelled dialog
                        // (null).
                        return filesProcessed == -1 ? 0 : filesProcessed;
                    }
                }
                catch (Exception e)
                {
                    FileTools.DebugOutput("ERROR: Skin import failed. " + e.Message);
                    // Returning 0 rather than null keeps a failure apart from a cancel for the
                    // caller.
                    return 0;
                }
                finally
                {
                    // Runs on every exit from the try, including both returns, so extracted files
                    // never outlive the import call.
                    if (tempFoldersList != null)
                        foreach (string tempFolder in tempFoldersList)
                            if (Directory.Exists(tempFolder))
                            {
                                Directory.Delete(tempFolder, true);
                            }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the candidate skins and the temp folder the caller must delete. The path is null
        /// when the file is missing or extraction fails, because then there is nothing to clean up.
        /// </summary>
        public static (IEnumerable<SelectableCarSkin>, string) ProcessZipArchive(string zipFilePath)
        {
            if (!Path.Exists(zipFilePath))
            {
                return (Enumerable.Empty<SelectableCarSkin>(), (string)null);
            }

            FileTools.DebugOutput("Scanning skin archive file " + zipFilePath);
            // GetRandomFileName gives each archive its own folder, so several archives extracted
            // in one import do not mix their files.
            string tempPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            try
            {
                if (!FileTools.ExtractArchive(zipFilePath, tempPath, true, string.Empty))
                {
                    MessageBox.Show("Error. Failed to extract skin archive " + zipFilePath, "Skin saving error",
                        MessageBoxButton.OK, MessageBoxImage.Error);
                    return (Enumerable.Empty<SelectableCarSkin>(), (string)null);
                }

                // Matches on a trailing \skins, ignoring case, so x\Skins matches but x\myskins
                // does not; skins folders at any depth are collected.
                IEnumerable<string> skinFolder = Directory.GetDirectories(tempPath, "*", SearchOption.AllDirectories).Where(x =>
                    x.EndsWith("\\skins", StringComparison.OrdinalIgnoreCase) && string.Compare(x, tempPath, true) != 0);
                // No skins folder means the archive holds loose skin files. These are converted
                // into <car>\skins\<name> folders under tempPath\skins and then scanned again,
                // with the archive's file name (without extension) as the starting skin name.
                if (!skinFolder.Any())
                {
                    string conversionOutputPath = tempPath + "\\" + "skins";
                    SkinFolderConversion_CustomSubFolder(Path.GetFileNameWithoutExtension(zipFilePath),
                        string.Empty, tempPath, string.Empty, conversionOutputPath);
                    if (Directory.Exists(conversionOutputPath))
                    {
                        // This scan finds each <car>\skins folder the conversion created.
                        // conversionOutputPath is itself named skins but is excluded by the second
                        // test, so tempPath is never taken as a car folder.
                        skinFolder = Directory.GetDirectories(conversionOutputPath, "*", SearchOption.AllDirectories).Where(x =>
                            x.EndsWith("\\skins", StringComparison.OrdinalIgnoreCase) && string.Compare(x, conversionOutputPath, true) != 0);
                    }
                }

                IEnumerable<SelectableCarSkin> processedCarSkins = ProcessSkinsFrom_VELVETRAZip(skinFolder, tempPath);
                return (processedCarSkins, tempPath);
            }
            catch (Exception e)
            {
                // The error is shown to the user and this archive contributes no skins; the caller
                // still gets the temp path for cleanup.
                MessageBox.Show(e.Message, "Skin saving error",
                      MessageBoxButton.OK, MessageBoxImage.Error);
            }

            // The archive was extracted, so the caller still gets the temp folder to delete.
            return (Enumerable.Empty<SelectableCarSkin>(), tempPath);
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Each folder is expected at &lt;car&gt;\skins; its parent name picks the game car folder
        /// the skins go into. A skins folder at the archive root (tempPath) names no car, so the
        /// first skin's textures pick it. Only folders that pass validation are offered.
        /// </summary>
        private static IEnumerable<SelectableCarSkin> ProcessSkinsFrom_VELVETRAZip(IEnumerable<string> skinFolders, string tempPath)
        {
            VELVETRAConfigData configObj = VELVETRAConfigData.Obj;
            var processedSkinList = new List<SelectableCarSkin>();
            foreach (string skinFolder in skinFolders)
            {
                var dirInfo = new DirectoryInfo(skinFolder);
                // The parent folder name becomes the car folder, e.g. tempPath\somecar\skins gives
                // somecar.
                string carFolder = dirInfo.Parent.Name;

                // Each subfolder of the skins folder is one skin; only those ValidateSkin accepts
                // after parsing are kept.
                var skins = dirInfo.GetDirectories().Select(x => LocalCarSkinService.ParseSkinFolder(x.FullName))
                    .Where(x => LocalCarSkinService.ValidateSkin(x));

                if (skins.Any() && string.Compare(dirInfo.Parent.FullName, tempPath, true) == 0)
                {
                    carFolder = skins.First().CarFolderName;
                }

                // A folder with no valid skin, or no car name found, adds nothing to the list.
                if (skins.Any() && !string.IsNullOrEmpty(carFolder))
                {
                    // CreateDirectory also returns an existing folder, so this builds or reuses
                    // Cars\<car>\skins under the root path before any skin is picked.
                    string finalDestinationFolder = Directory.CreateDirectory(
                        Path.Join(Path.Join(configObj.RBRRootPath, "Cars", carFolder),
                        "skins")).FullName;

                    foreach (CarSkin skin in skins)
                    {
                        var skinDir = new DirectoryInfo(skin.FolderPath);
                        // The destination keeps the skin's own folder name, so an installed skin
                        // with the same name is overwritten when it is copied.
                        string destination = Path.Combine(finalDestinationFolder, skinDir.Name);
                        processedSkinList.Add(new SelectableCarSkin(skin, destination, true));
                    }
                }
            }
            return processedSkinList;
        }

        /// <summary>
        /// Shows the pick window and copies the ticked skins, overwriting existing files. Returns
        /// the number copied, -1 when confirmed with no skin ticked, 0 when cancelled.
        /// </summary>
        private static int PickSkinsThenImport(IEnumerable<SelectableCarSkin> tempSkinList)
        {
            // The window changes IsSelected on the view model's CarSkins, and those flags are read
            // after it closes.
            var SkinPickViewModel = new SkinImportPickViewModel(tempSkinList);
            var wnd = new SkinImportPickWindow(SkinPickViewModel);
            bool? result = wnd.ShowDialog();

            if (result == true)
            {
                // Continue with selected skins
                if (!SkinPickViewModel.CarSkins.Any(x => x.IsSelected))
                {
                    return -1;
                }
                IEnumerable<SelectableCarSkin> SelectedCarSkins = SkinPickViewModel.CarSkins.Where(x => x.IsSelected);
                foreach (SelectableCarSkin skin in SelectedCarSkins)
                {
                    // The destination folder is created first so the copy has a target even for a
                    // new skin.
                    Directory.CreateDirectory(skin.DestinationToCopyTo);
                    FileTools.DebugOutput("Importing skin " + skin.Skin.Name + " to " + skin.DestinationToCopyTo);
                    DirectoriesUtils.CopyFilesFromFolderWithOverwrite(skin.Skin.FolderPath, skin.DestinationToCopyTo, true, true);
                }

                // Count re-runs the IsSelected filter over the same items, giving the number that
                // were copied.
                return SelectedCarSkins.Count();
            }

            return 0;
        }

        /// <summary>
        /// Finds the texture that identifies a car. The suffixes are tried in list order and the
        /// first matching file wins. Without any match, the .dds file with the longest path is
        /// taken, and the result is null when the folder holds no .dds file. Example: a folder with
        /// a_internal.dds and a_external.dds returns a_external.dds, because that suffix comes
        /// earlier in the list. Only files directly in the folder are searched.
        /// </summary>
        internal static string GetFingerprintDDSTextureFileName(string texturePath)
        {
            string dDSTextureExternalFile;
            string[] ddsFileNameFindKeys = new string[]
            {
                "_external.dds",
                "_external_scrape.dds",
                "_external_dynamic.dds",
                "_internal.dds"
            };

            foreach (string ddsFileNameFindKey in ddsFileNameFindKeys)
            {
                dDSTextureExternalFile = Directory.EnumerateFiles(texturePath).Where(x =>
                    x.EndsWith(ddsFileNameFindKey, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
                if (!string.IsNullOrEmpty(dDSTextureExternalFile))
                {
                    return dDSTextureExternalFile;
                }
            }

            // All paths here share the same folder prefix, so the longest path is also the longest
            // file name.
            return Directory.EnumerateFiles(texturePath).Where(x =>
                   x.EndsWith(".dds", StringComparison.OrdinalIgnoreCase)).OrderByDescending(x => x.Length).FirstOrDefault();
        }

        /// <summary>
        /// Returns the full path of the first listed name found directly in currentPath, or an
        /// empty string when none exists.
        /// </summary>
        private static string GetSkinReadmeFilenameInPath(string currentPath)
        {
            string[] readmeFilenames = new string[]
           {
               "readme.txt",
               "read me.txt",
               "read_me.txt",
               "read-me.txt",
               "readme!.txt",
               "instructions.txt",
               "license.txt"
           };

            foreach (string readmeFileName in readmeFilenames)
            {
                if (File.Exists(currentPath + "\\" + readmeFileName))
                {
                    return currentPath + "\\" + readmeFileName;
                }
            }

            return string.Empty;
        }

        public static string FindCarFolderNameByTextureFolder(string texturesPath)
        {
            // An empty or null fingerprint gives an empty car folder name.
            return FindCarFolderNameByDDSTextureFileName(Path.GetFileName(GetFingerprintDDSTextureFileName(texturesPath)));
        }

        /// <summary>
        /// Returns the first folder under root\cars whose textures folder holds a file with the
        /// same name, or an empty string. Folders in the skip list are never returned, and folders
        /// are tested in the order GetDirectories returns them.
        /// </summary>
        private static string FindCarFolderNameByDDSTextureFileName(string ddsTextureFilename)
        {
            string[] skipCarFolders = new string[] {
                "lancer_evo_x","accent","corolla","xsara","zr","lancer_evo_vii","peugeot_206","impreza03","impreza00"
            };

            if (string.IsNullOrEmpty(ddsTextureFilename))
            {
                return string.Empty;
            }

            // Consider only the file name, path is irrelevant
            ddsTextureFilename = Path.GetFileName(ddsTextureFilename);

            string carFolder = VELVETRAConfigData.Obj.RBRRootPath + "\\cars";
            foreach (string carFolderPath in Directory.GetDirectories(carFolder, "*", SearchOption.TopDirectoryOnly))
            {
                string carFolderName = Path.GetFileName(carFolderPath);
                // Lowercased so the skip list matches regardless of the folder's case.
                if (skipCarFolders.Contains(carFolderName.ToLower()))
                {
                    continue;
                }
                string ddsTextureFullPath = carFolderPath + "\\textures\\" + ddsTextureFilename;
                if (File.Exists(ddsTextureFullPath))
                {
                    return carFolderName;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Turns loose files in tempPath into one skin folder under
        /// conversionOutputPath\&lt;car&gt;\skins. It returns 1 when the car was identified and the
        /// folder built; otherwise it returns 0 and moves nothing.
        /// </summary>
        private static int SkinFolderConversion_NoSubFolder(string skinName, string tempPath,
            string readmeFileName, string conversionOutputPath)
        {
            VELVETRAConfigData configObj = VELVETRAConfigData.Obj;

            string dDSTextureFolder = string.Empty;
            string dDSTextureFileName = string.Empty;

            // Textures are looked for in tempPath first, then in tempPath\textures. The first
            // folder with a fingerprint texture is the one whose .dds files are moved.
            string[] ddsFileTestFolders = new string[] {
                tempPath,
                tempPath + "\\textures"
            };

            foreach (string ddsFindFolder in ddsFileTestFolders)
            {
                // Find longest DDS file (regular texture)
                if (Directory.Exists(ddsFindFolder))
                {
                    dDSTextureFileName = GetFingerprintDDSTextureFileName(ddsFindFolder);
                    if (!string.IsNullOrEmpty(dDSTextureFileName))
                    {
                        dDSTextureFolder = ddsFindFolder;
                        break;
                    }
                }
            }

            // An empty file name, when no texture was found, also yields an empty car folder and
            // so the early return.
            string carFolder = FindCarFolderNameByDDSTextureFileName(dDSTextureFileName);
            if (string.IsNullOrEmpty(carFolder))
            {
                if (!string.IsNullOrEmpty(dDSTextureFileName))
                {
                    FileTools.DebugOutput("Could not find CARS subfolder for a texture " + Path.GetFileName(dDSTextureFileName));
                }
                return 0;
            }

            FileTools.DebugOutput("Found CARS subfolder " + carFolder + " for a texture " + dDSTextureFileName);

            // Removes the car name from the skin name, the forms with " - " first so the separator
            // goes with it. Example: with car some_car, "some car Blue_" becomes " Blue_", then
            // "Blue" after the trims.
            skinName = skinName.Replace(carFolder + " - ", "", StringComparison.OrdinalIgnoreCase);
            skinName = skinName.Replace(carFolder, "", StringComparison.OrdinalIgnoreCase);
            skinName = skinName.Replace(carFolder.Replace("_", " ") + " - ", "", StringComparison.OrdinalIgnoreCase);
            skinName = skinName.Replace(carFolder.Replace("_", " "), "", StringComparison.OrdinalIgnoreCase);
            skinName = skinName.Trim().Trim('_').Trim('-').Trim();

            // Default name is not good, prepend folder name
            if (string.IsNullOrEmpty(skinName))
            {
                skinName = carFolder;
            }
            // A skin left named default, in any case, becomes e.g. "default - custom".
            if (string.Compare(skinName, "default", true) == 0)
            {
                skinName += " - custom";
            }

            string finalDestinationFolder = conversionOutputPath + "\\" + carFolder + "\\" +
                "skins" + "\\" + skinName;
            string finalDestinationFolderNativeName = finalDestinationFolder;
            int num = 2;
            // If ...\Blue exists it tries "Blue 2", "Blue 3" and so on; once num reaches 1000 the
            // loop stops and the last name tried is used.
            while (Directory.Exists(finalDestinationFolder) && num < 1000)
            {
                FileTools.DebugOutput($"WARNING. Temporary conversion folder {finalDestinationFolder} already exists. Testing unique folder name postfix {num}");
                finalDestinationFolder = finalDestinationFolderNativeName + " " + num.ToString();
                num++;
            }
            Directory.CreateDirectory(finalDestinationFolder);

            Directory.CreateDirectory(Path.Join(finalDestinationFolder, "preview"));

            Directory.CreateDirectory(Path.Join(finalDestinationFolder, "settings"));

            Directory.CreateDirectory(Path.Join(finalDestinationFolder, "textures"));

            // Preview images
            FileTools.MoveFiles(tempPath, Path.Join(finalDestinationFolder, "preview"), "*.jpg");
            // Images at the root and in images or preview subfolders all become previews.
            FileTools.MoveFiles(tempPath, Path.Join(finalDestinationFolder, "preview"), "*.png");
            FileTools.MoveFiles(Path.Join(tempPath, "images"), Path.Join(finalDestinationFolder, "preview"), "*.jpg");
            FileTools.MoveFiles(Path.Join(tempPath, "images"), Path.Join(finalDestinationFolder, "preview"), "*.png");
            FileTools.MoveFiles(Path.Join(tempPath, "preview"), Path.Join(finalDestinationFolder, "preview"), "*.jpg");
            FileTools.MoveFiles(Path.Join(tempPath, "preview"), Path.Join(finalDestinationFolder, "preview"), "*.png");

            // DDS files
            FileTools.MoveFiles(dDSTextureFolder, Path.Join(finalDestinationFolder, "textures"), "*.dds");

            // Root metadata
            FileTools.MoveFiles(tempPath, finalDestinationFolder, "metadata.ini");

            // CarManager special setting files
            FileTools.MoveFiles(tempPath, Path.Join(finalDestinationFolder, "settings"), "*.ini");
            // Together with the root *.ini move above, this gathers ini files into settings;
            // metadata.ini was moved to the skin root just before, so it stays there.
            FileTools.MoveFiles(Path.Join(tempPath, "settings"), Path.Join(finalDestinationFolder, "settings"), "*.ini");

            // Readme file
            FileTools.CopyFile(readmeFileName, Path.Join(finalDestinationFolder, "\\readme.txt"), true);

            // Root readmes
            FileTools.CopyFiles(tempPath, finalDestinationFolder, "*.txt", "", "");

            // Counts as one converted skin in the recursive totals.
            return 1;
        }

        /// <summary>
        /// Walks the extracted tree recursively and returns the number of skin folders created. It
        /// first converts loose files at this level, then handles each top-level subfolder: the
        /// cars plus rsfdata layout, cars folders, nested zip files, and deeper folders. zipName is
        /// passed down unchanged, while skinName grows into "parent - child" names.
        /// </summary>
        private static int SkinFolderConversion_CustomSubFolder(string zipName, string skinName, string tempPath,
            string readmeFileName, string conversionOutputPath)
        {
            int num2 = 0;

            // Detect if a readme file exists in the root of folder.
            // If so, replace master readme file with this readme.
            string skinReadmeFileName = GetSkinReadmeFilenameInPath(tempPath);
            // The readme found here replaces the one passed in, for this level and every recursive
            // call below it.
            if (!string.IsNullOrEmpty(skinReadmeFileName))
            {
                readmeFileName = skinReadmeFileName;
            }

            // Process the skins process in current folder first.
            // Ensures that skins in this folder are picked if subfolders would be empty
            num2 += SkinFolderConversion_NoSubFolder(string.IsNullOrEmpty(skinName) ? zipName : skinName, tempPath, readmeFileName, conversionOutputPath);

            string[] strArray = Directory.GetDirectories(tempPath, "*", SearchOption.TopDirectoryOnly);
            if (!strArray.Any())
            {
                return num2;
            }
            foreach (string str2 in strArray)
            {
                // The conversion output sits at the top level of tempPath, so it is skipped to
                // avoid converting skins that were already converted.
                if (string.Compare(str2, conversionOutputPath, true) == 0)
                {
                    continue;
                }

                // Certain conversion skin packs have their skins divided into respective car subfolders
                // "…/rsfdata/images/car_images"
                // "…/cars/Skoda_Fabia_WRC/" ,"…/cars/Subaru_Impreza_WRC_2006/"
                if (Directory.Exists(str2 + "\\cars") && Directory.Exists(str2 + "\\rsfdata\\images\\car_images"))
                {
                    // Handled only when exactly one car folder exists. The car images are moved
                    // into it and it is converted under the subfolder's name, so those images end
                    // up as previews.
                    string[] strArray2 = Directory.GetDirectories(str2 + "\\cars", "*", SearchOption.TopDirectoryOnly);
                    if (strArray2.Length == 1)
                    {
                        FileTools.MoveFiles(str2 + "\\rsfdata\\images\\car_images", strArray2[0], "*.jpg");
                        FileTools.MoveFiles(str2 + "\\rsfdata\\images\\car_images", strArray2[0], "*.png");
                        num2 += SkinFolderConversion_NoSubFolder(Path.GetFileName(str2), strArray2[0], readmeFileName, conversionOutputPath);
                        continue;
                    }
                }

                // Process skin subfolders
                if (Directory.Exists(str2 + "\\cars"))
                {
                    // A folder that contains a cars folder is searched from inside cars, with the
                    // folder name as the skin name.
                    num2 += SkinFolderConversion_CustomSubFolder(zipName, Path.GetFileName(str2), str2 + "\\cars", readmeFileName, conversionOutputPath);
                }
                if (string.Compare(Path.GetFileName(str2), "cars", true) == 0)
                {
                    num2 += SkinFolderConversion_CustomSubFolder(zipName, string.Empty, str2, readmeFileName, conversionOutputPath);
                }

                // Doubly packed skins
                string zipFileName = Directory.EnumerateFiles(str2).Where(x => (
                      x.EndsWith(".zip", StringComparison.OrdinalIgnoreCase))).
                  FirstOrDefault();
                if (!string.IsNullOrEmpty(zipFileName))
                {
                    // Only the first .zip found is extracted, into the same folder, so the
                    // conversions below see its contents.
                    FileTools.ExtractArchive(zipFileName, str2, true, string.Empty);
                }

                string subskinName;
                if (string.IsNullOrEmpty(skinName))
                {
                    // Example: with zipName "Blue Pack", a folder named Blue keeps "Blue Pack",
                    // while a folder named Extra gives "Blue Pack - Extra".
                    if ((zipName.IndexOf(Path.GetFileName(str2), StringComparison.OrdinalIgnoreCase) == 0))
                    {
                        subskinName = zipName;
                    }
                    else
                    {
                        subskinName = zipName + " - " + Path.GetFileName(str2);
                    }
                }
                else
                {
                    subskinName = skinName + " - " + Path.GetFileName(str2);
                }
                num2 += SkinFolderConversion_NoSubFolder(subskinName, str2, readmeFileName, conversionOutputPath);
                // The recursive call reaches folders deeper than this level, using the combined
                // name as their parent skin name.
                num2 += SkinFolderConversion_CustomSubFolder(zipName, subskinName, str2, readmeFileName, conversionOutputPath);
            }
            return num2;
        }

        #endregion Private Methods
    }
}
