/*
 * Describes one car skin folder found on disk, with metadata, INI sections per file, an optional
 * readme and a list of preview images. The constructor requires an existing folder and replaces
 * null lists with empty ones. The URL setter normalises input, and the preview path raises change
 * notices for the bound image and flags. The texture folder and the car folder name are derived
 * from the folder path on every read.
 */
using AlriRex.Services;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Windows.Media.Imaging;

namespace AlriRex.WndMain.Models.SkinManager
{
    public class CarSkin : Utils.ObservableObject
    {
        #region Constructor    /*****/

        public CarSkin(string folderPath,
                        List<(string FileName, IniParser.Model.SectionDataCollection FileConfiguration)> fileConfigurations = null!,
                        string name = null!,
                        string author = null!,
                        string urlAddress = null!,
                        string description = null!,
                        List<string> skinPreviewImagesPathList = null!,
                        string readmeFilePath = null!)
        {
            // A non-empty path that does not exist on disk also throws ArgumentNullException.
            if (string.IsNullOrEmpty(folderPath) || !Directory.Exists(folderPath))
            {
                throw new ArgumentNullException(nameof(folderPath));
            }
            FolderPath = folderPath;
            FileConfigurations = fileConfigurations ?? new();
            Name = name;
            Author = author;
            Description = description;
            URLAddress = urlAddress;
            // Setting this through its init accessor also selects the first preview, or null when
            // the list is empty.
            AvailablePreviewList = skinPreviewImagesPathList ?? new();
            ReadmeFilePath = readmeFilePath;
        }

        #endregion

        #region Properties    /*****/

        public string Name { get; set; }
        public string Author { get; set; }
        public string URLAddress
        {
            get => _URLAddress;
            set
            {
                var str = value?.Trim() ?? string.Empty;
                if (!string.IsNullOrEmpty(str))
                {
                    // If absolute URL with scheme, only accept http/https
                    if (str.Contains("://"))
                    {
                        if (str.StartsWith("https://", StringComparison.OrdinalIgnoreCase) ||
                            str.StartsWith("http://", StringComparison.OrdinalIgnoreCase))
                        {
                            _URLAddress = str; // keep as-is (lower/upper doesn't matter)
                        }
                        else
                        {
                            FileTools.DebugOutput("Warning. Invalid skin URL address. " + str, false);
                            _URLAddress = string.Empty;
                        }
                        // Return skips the scheme prefixing below for any value that already
                        // contains "://".
                        return;
                    }

                    // No scheme: normalize and prepend https://
                    // Use trimmed value; preserve any path/query/fragment as typed.
                    _URLAddress = "https://" + str;
                }
                else
                {
                    _URLAddress = string.Empty;
                }
            }
        }

        private string _URLAddress;

        public string Description { get; set; }
        public bool ReadmeFileIsAvailable => !string.IsNullOrEmpty(ReadmeFilePath);
        public bool URLAddressIsAvailable => !string.IsNullOrEmpty(URLAddress);

        private readonly List<string> _availablePreviewList;
        private string _currentPreviewPath;

        public bool PreviewImageIsAvailable => !string.IsNullOrEmpty(CurrentPreviewPath);
        public bool ManyPreviewImagesAreAvailable => (AvailablePreviewList != null && AvailablePreviewList.Count > 1);
        public string CurrentPreviewPath
        {
            get => _currentPreviewPath;
            set
            {
                // Notices go out only on a real change and also cover every property derived from
                // this path.
                if (value != _currentPreviewPath)
                {
                    _currentPreviewPath = value;
                    OnPropertyChanged(nameof(CurrentPreviewPath));
                    OnPropertyChanged(nameof(CurrentPreviewBitmapImage));
                    OnPropertyChanged(nameof(PreviewImageIsAvailable));
                    OnPropertyChanged(nameof(ManyPreviewImagesAreAvailable));
                }
            }
        }

        public BitmapImage CurrentPreviewBitmapImage
        {
            get => HelperFunctions.GetImageFileAsBitmap(CurrentPreviewPath);
        }

        public List<string> AvailablePreviewList
        {
            get => _availablePreviewList;
            init
            {
                _availablePreviewList = value;
                // Reads the field just set, so the value must not be null here; the constructor
                // guarantees that.
                CurrentPreviewPath = AvailablePreviewList.FirstOrDefault();
            }
        }

        public List<(string FileName, IniParser.Model.SectionDataCollection FileConfiguration)> FileConfigurations { get; init; }
        public string ReadmeFilePath { get; init; }
        public string FolderPath { get; }

        public string SkinTexturePath
        {
            // Path.Join adds a separator only when FolderPath does not already end with one.
            get => Path.Join(FolderPath, "Textures");
        }
        public string CarFolderName
        {
            // Computed on each read by asking the importer service to search from the texture
            // folder.
            get => CarSkinImporterService.FindCarFolderNameByTextureFolder(SkinTexturePath);
        }

        #endregion

        #region Methods       /*****/

        /// <summary>
        /// Moves by direction and wraps around: with 3 previews, +1 from index 2 gives 0, and -1
        /// from index 0 gives (0-1)%3 = -1, which is mapped to index 2. If the current path is not
        /// in the list, it resets to the first entry whatever the direction.
        /// </summary>
        public void CyclePreviews(Int32 direction)
        {
            if (AvailablePreviewList == null || AvailablePreviewList.Count == 0)
                return;

            int idx = AvailablePreviewList.IndexOf(CurrentPreviewPath);
            if (idx < 0) idx = 0; // fallback if current not in list
            else
            {
                idx = (idx + direction) % AvailablePreviewList.Count;
                if (idx < 0) idx = AvailablePreviewList.Count - 1; // ensure positive modulo
            }

            CurrentPreviewPath = AvailablePreviewList[idx];
        }

        /// <summary>
        /// Opens the readme with the shell's associated program; a missing path or any failure to
        /// start it surfaces as InvalidOperationException, without the original exception attached.
        /// </summary>
        public void OpenReadmeFile()
        {
            if (!ReadmeFileIsAvailable)
                throw new InvalidOperationException("No README file available.");

            try
            {
                Process.Start(new ProcessStartInfo(ReadmeFilePath) { UseShellExecute = true });
            }
            catch
            {
                throw new InvalidOperationException("Failed to open README file.");
            }
        }



        #endregion

    }
}
