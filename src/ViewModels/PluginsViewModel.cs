/*
 * Exposes the shared plugin checkbox list and a text describing the d3d9.dll in the game folder.
 * The description is rebuilt on every read by scanning the DLL for marker strings. Init only marks
 * the view as initialized.
 */
using AlriRex.Framework;
using AlriRex.Translations;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;

namespace AlriRex.ViewModels
{
    class PluginsViewModel : ViewModel, IApplicationContentView
    {
        // Name and Group are requested by the IApplicationContentView Interface
        public string Name { get { return Lang.T("Plugins"); } }
        public ApplicationNavigationGroup Group { get { return ApplicationNavigationGroup.Advanced; } }

        public ObservableCollection<CheckBoxListItem> PluginsList
        {
            get { return VELVETRAConfigData.Obj.PluginsList; }
        }


        /// <summary>
        /// Returns an empty string when there is no d3d9.dll. Otherwise the first marker found,
        /// checked in the order below, decides the label, and a file matching none is called
        /// "unknown app". A version is prefixed with "Version ", so a Vulkan build at 1.2 reads
        /// "D3D9.DLL uses Vulkan Version 1.2"; without a version the text ends in a space.
        /// </summary>
        public string D3D9_Dll_VersionText
        {
            get
            {
                string dll_fullpath = VELVETRAConfigData.Obj.RBRRootPath + "\\d3d9.dll";
                if (!File.Exists(dll_fullpath)) return "";

                string versionStr = "";
                // Only the returned version string is used, and the four out values are discarded.
                versionStr = FileTools.GetFileVersionInformation(dll_fullpath, out _, out _, out _, out _);
                if (!string.IsNullOrEmpty(versionStr)) versionStr = "Version " + versionStr;
                string apiDescription = "";
                if (FileTools.BinarySearchFile(dll_fullpath, "RBRvr by Jonne", false))
                {
                    apiDescription = "RBRVR";
                }
                else if (FileTools.BinarySearchFile(dll_fullpath, "Required Vulkan extension", false))
                {
                    // Inside the Vulkan case, both further markers must be present for the more
                    // specific label.
                    if (FileTools.BinarySearchFile(dll_fullpath, "Direct3DCreateVR", false) &&
                        FileTools.BinarySearchFile(dll_fullpath, "_TIWF_", false))
                    {
                        apiDescription = "OpenRBRVR Vulkan";
                    }
                    else
                    {
                        apiDescription = "Vulkan";
                    }
                }
                else if (FileTools.BinarySearchFile(dll_fullpath, "dgVoodoo", true))
                {
                    apiDescription = "DgVoodoo DX11/DX12";
                }
                else if (FileTools.BinarySearchFile(dll_fullpath, "SoftTH message window", false))
                {
                    apiDescription = "SoftTH";
                }
                else
                {
                    apiDescription = "unknown app";
                }

                return "D3D9.DLL uses " + apiDescription + " " + versionStr;
            }
        }
        private bool _isLoading;
        public bool IsLoading
        {
            get { return _isLoading; }
            set { SetProperty(ref _isLoading, value); }
        }

        public void Init()
        {
            if (!AlreadyInitialized)
            {
                try
                {
                    AlreadyInitialized = true;
                }
                catch (Exception exc)
                {
                    FileTools.DebugOutput("ERROR. PluginsView initialization error.");
                    FileTools.DebugOutput(exc.ToString());
                }
            }
        }
    }
}
