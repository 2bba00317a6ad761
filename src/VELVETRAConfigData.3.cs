/*
 * Switches the game's Direct3D layer among RBRvr, OpenRBRVR, DXVK and dgVoodoo by renaming
 * d3d9.dll and its companion DLLs to and from suffixed ".disabled" names, and it identifies the
 * live d3d9.dll by searching its bytes for marker strings. The three Apply methods exclude one
 * another: enabling one first disables the other two, passing noRecursion so that they do not call
 * back. The VR path also records and restores the Gauger plugin state across VR sessions. The same
 * class writes its key/value settings to a profile INI and wakes the file monitor thread when the
 * cockpit dashboard page is selected.
 */
using System;
using System.Collections.Generic;
using AdonisUI.Controls;
using AlriRex.Translations;

namespace AlriRex
{
    public partial class VELVETRAConfigData
    {
        // -- Methods ----------------------------------------------

        public void ApplyVRPluginStatus(bool vrEnabled, bool applyGaugerPluginStatus = true, bool noRecursion = false)
        {
            INIFile vrPacenotesConfig = new INIFile(RBRRootPath + "\\plugins\\Pacenote\\PaceNote.ini", INIFile.IniFileType.Ini);

            // Enabling VR first switches off DXVK and DGV; noRecursion stops them from calling
            // back into this method.
            if (vrEnabled && !noRecursion)
            {
                ApplyDXVKStatus(false, true);
                ApplyDGVStatus(false, true);
            }

            string targetFileName = RBRRootPath + "\\d3d9.dll";

            bool rbrvr_found = FileTools.BinarySearchFile(targetFileName, "RBRvr by Keijo", false);
            // A d3d9.dll counts as OpenRBRVR only when all three markers are present; a Vulkan
            // marker alone would look like DXVK.
            bool openrbrvr_found = (
                FileTools.BinarySearchFile(targetFileName, "Required Vulkan extension", false) &&
                FileTools.BinarySearchFile(targetFileName, "Direct3DCreateVR", false) &&
                FileTools.BinarySearchFile(targetFileName, "_TIWF_", false));

            if (vrEnabled)
            {
                ApplyFullscreenMode();
                ApplyEnableDisablePlugin("RBRvrConfig", VRPluginType == 0);
                ApplyEnableDisablePlugin("OpenRBRVR", VRPluginType >= 1);

                // The Gauger state is saved only when no VR d3d9.dll is live yet, that is, on
                // entering VR; a repeated call in VR would otherwise store the state after
                // auto-disable.
                if (!rbrvr_found && !openrbrvr_found)
                    VRGaugerPluginStateBeforeVR = GetEnableDisablePluginStatus("GaugerPlugin");

                if (VRAutoDisableGaugerPlugin)
                    SetEnableDisablePluginStatus("GaugerPlugin", false);

                if (VRPluginType >= 1) // OpenRBRVR
                    SetEnableDisablePluginStatus("Light", false);

                // For RBRvr, any live OpenRBRVR files are parked under their OpenRBRVR names
                // before the RBRvr copies are renamed back into place; the OpenRBRVR branch
                // mirrors this.
                if (VRPluginType == 0) // RBRvr
                {
                    if (openrbrvr_found)
                    {
                        FileTools.RenameFileKeepNewer(RBRRootPath + "\\d3d9.dll", "d3d9.dll.openrbrvr.disabled");
                        FileTools.RenameFileKeepNewer(RBRRootPath + "\\openxr_loader.dll", "openxr_loader.dll.openrbrvr.disabled");
                    }

                    FileTools.RenameFileKeepNewer(RBRRootPath + "\\d3d9.dll.rbrvr.disabled", "d3d9.dll");
                    FileTools.RenameFileKeepNewer(RBRRootPath + "\\d3dx9_43.dll.rbrvr.disabled", "d3dx9_43.dll");
                    FileTools.RenameFileKeepNewer(RBRRootPath + "\\d3dx11_43.dll.rbrvr.disabled", "d3dx11_43.dll");
                    FileTools.RenameFileKeepNewer(RBRRootPath + "\\openvr_api.dll.rbrvr.disabled", "openvr_api.dll");
                    // A plain openvr_api.dll.disabled is also brought back, because leaving VR
                    // parks openvr_api.dll under that generic name whichever plugin was live.
                    FileTools.RenameFileKeepNewer(RBRRootPath + "\\openvr_api.dll.disabled", "openvr_api.dll");
                }
                else // OpenRBRVR
                {
                    if (rbrvr_found)
                    {
                        FileTools.RenameFileKeepNewer(RBRRootPath + "\\d3d9.dll", "d3d9.dll.rbrvr.disabled");
                        FileTools.RenameFileKeepNewer(RBRRootPath + "\\d3dx9_43.dll", "d3dx9_43.dll.rbrvr.disabled");
                        FileTools.RenameFileKeepNewer(RBRRootPath + "\\d3dx11_43.dll", "d3dx11_43.dll.rbrvr.disabled");
                    }

                    FileTools.RenameFileKeepNewer(RBRRootPath + "\\d3d9.dll.openrbrvr.disabled", "d3d9.dll");
                    FileTools.RenameFileKeepNewer(RBRRootPath + "\\openvr_api.dll.openrbrvr.disabled", "openvr_api.dll");
                    FileTools.RenameFileKeepNewer(RBRRootPath + "\\openxr_loader.dll.openrbrvr.disabled", "openxr_loader.dll");
                    FileTools.RenameFileKeepNewer(RBRRootPath + "\\openvr_api.dll.disabled", "openvr_api.dll");
                }

                // The pacenote GUI is enabled only when plugins\RBRvrConfig.dll does not exist.
                vrPacenotesConfig.WriteValueBool("SETTINGS", "enableGUI", !System.IO.File.Exists(RBRRootPath + "\\plugins\\RBRvrConfig.dll"), INIFile.BoolValueType.OneZero);
            }
            else
            {
                ApplyEnableDisablePlugin("RBRvrConfig", false);
                ApplyEnableDisablePlugin("OpenRBRVR", false);

                // On leaving VR, Gauger is switched back on only if a VR d3d9.dll was live, Gauger
                // was on before VR, auto-disable is set, and at least one of its race or replay
                // styles is not "Disabled".
                if ((rbrvr_found || openrbrvr_found) && VRGaugerPluginStateBeforeVR && VRAutoDisableGaugerPlugin)
                {
                    if (RBRGaugerPluginRaceStyle != "Disabled" || RBRGaugerPluginReplayStyle != "Disabled")
                        SetEnableDisablePluginStatus("GaugerPlugin", true);
                }

                // The current Gauger state is recorded here, so the next entry into VR starts from
                // it.
                VRGaugerPluginStateBeforeVR = GetEnableDisablePluginStatus("GaugerPlugin");

                if (rbrvr_found)
                {
                    FileTools.RenameFileKeepNewer(RBRRootPath + "\\d3d9.dll", "d3d9.dll.rbrvr.disabled");
                    FileTools.RenameFileKeepNewer(RBRRootPath + "\\d3dx9_43.dll", "d3dx9_43.dll.rbrvr.disabled");
                    FileTools.RenameFileKeepNewer(RBRRootPath + "\\d3dx11_43.dll", "d3dx11_43.dll.rbrvr.disabled");
                    FileTools.RenameFileKeepNewer(RBRRootPath + "\\openvr_api.dll", "openvr_api.dll.disabled");
                }

                if (openrbrvr_found)
                {
                    FileTools.RenameFileKeepNewer(RBRRootPath + "\\d3d9.dll", "d3d9.dll.openrbrvr.disabled");
                    FileTools.RenameFileKeepNewer(RBRRootPath + "\\openvr_api.dll", "openvr_api.dll.disabled");
                }

                // With noRecursion false, the graphics mode is reapplied from NGPUseDXVKMode: 1 or
                // 2 selects DXVK, 3 or 4 selects dgVoodoo, and any other value enables neither.
                if (!noRecursion)
                {
                    ApplyDXVKStatus(NGPUseDXVKMode >= 1 && NGPUseDXVKMode <= 2, true);
                    ApplyDGVStatus(NGPUseDXVKMode >= 3 && NGPUseDXVKMode <= 4, true);
                    ApplyFullscreenMode();
                }

                vrPacenotesConfig.WriteValueBool("SETTINGS", "enableGUI", true, INIFile.BoolValueType.OneZero);
            }

            // Update Gauger plugin enable / disable status.

            if (applyGaugerPluginStatus)
            {
                // Writes the Gauger state, which may have changed above, to the plugin enable
                // list.
                ApplyEnableDisablePlugin("GaugerPlugin", GetEnableDisablePluginStatus("GaugerPlugin"));
            }
        }

        public void ApplyDXVKStatus(bool dxvkEnabled, bool noRecursion = false)
        {
            // NGPDXVKDriverVersion indexes this array; 0 means auto and keeps entry 0, for example
            // version 1 selects "d3d9.dll.dxvk.1.2".
            string[] dxvkFileNames = { "d3d9.dll.dxvk.1.3", "d3d9.dll.dxvk.1.2", "d3d9.dll.dxvk.1.3" };

            string targetFileName = RBRRootPath + "\\d3d9.dll";
            string sourceFileName = dxvkFileNames[0];

            // Disable VR and DGV it DXVK currently disabled and we enable DXVK

            if (dxvkEnabled && !noRecursion)
            {
                ApplyVRPluginStatus(false, false, true);
                ApplyDGVStatus(false, true);
            }

            bool vulkan_found = FileTools.BinarySearchFile(targetFileName, "Required Vulkan extension", false);

            // A Vulkan marker inside an OpenRBRVR d3d9.dll does not count as DXVK.
            if (vulkan_found &&
                    (FileTools.BinarySearchFile(targetFileName, "Direct3DCreateVR", false) &&
                     FileTools.BinarySearchFile(targetFileName, "_TIWF_", false)))
                vulkan_found = false;

            // Only 1 and 2 are used as indexes (Length - 1 is 2); 0, negatives and larger values
            // leave entry 0.
            if (NGPDXVKDriverVersion > 0 && NGPDXVKDriverVersion <= dxvkFileNames.Length - 1)   // 0 means auto target
                sourceFileName = dxvkFileNames[NGPDXVKDriverVersion];

            sourceFileName = RBRRootPath + "\\" + sourceFileName;

            // An empty source name skips the refresh below, so the stored copy and the live file
            // are left as they are.
            if (!System.IO.File.Exists(sourceFileName))
                sourceFileName = "";

            // Apply DVXK if it's enabled

            if (dxvkEnabled)
            {
                // A d3d9.dll that exists but is not DXVK is left in place: the mode is reset to 0
                // and an error is shown.
                if (System.IO.File.Exists(RBRRootPath + "\\d3d9.dll") && !vulkan_found)
                {
                    // Wrong d3d9.dll is already in place and we can't enable DXVK

                    NGPUseDXVKMode = 0;
                    MessageBox.Show(
                        Lang.T("ErrorMsg_VulkanEnableFailed_WrongFile"),
                        "Error - Vulkan dxvk", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                else
                {
                    // Update stored dxvk disabled d3d9.dll version

                    if (sourceFileName != "" && !FileTools.BinaryIdenticalFiles(sourceFileName, RBRRootPath + "\\d3d9.dll") && !FileTools.BinaryIdenticalFiles(sourceFileName, RBRRootPath + "\\d3d9.dll.dxvk.disabled"))
                    {
                        // The newer source is copied to the stored disabled name, and the live
                        // d3d9.dll is deleted so the restore step below puts that copy in place.
                        FileTools.CopyFile(sourceFileName, RBRRootPath + "\\d3d9.dll.dxvk.disabled", true);

                        if (System.IO.File.Exists(RBRRootPath + "\\d3d9.dll"))
                            System.IO.File.Delete(RBRRootPath + "\\d3d9.dll");
                    }

                    // If d3d9.dll is missing, restore it from its disabled name

                    if (!System.IO.File.Exists(RBRRootPath + "\\d3d9.dll"))
                        FileTools.RenameFile(RBRRootPath + "\\d3d9.dll.dxvk.disabled", "d3d9.dll");

                    // Checks the result: if the live file still lacks the Vulkan marker, for
                    // example because there was no stored copy to restore, an error is shown.
                    if (!FileTools.BinarySearchFile(RBRRootPath + "\\d3d9.dll", "Required Vulkan extension", false))
                    {
                        // dxvk failed to apply or apply properly.

                        MessageBox.Show(
                            Lang.T("ErrorMsg_VulkanEnabledFailed_FileMissing"),
                            "Error - Vulkan dxvk", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
            else if (vulkan_found)
                FileTools.RenameFileKeepNewer(RBRRootPath + "\\d3d9.dll", "d3d9.dll.dxvk.disabled");

            // Update dxvk.conf

            if ((NGPUseDXVKMode == 1 || NGPUseDXVKMode == 2) || (VRUseVirtualReality && VRPluginType >= 1))
            {
                // The VR anti-aliasing setting is used whenever VR is on, because this block also
                // runs for OpenRBRVR.
                string antiAliasingValue = VRUseVirtualReality ? NGPDXVKAntiAliasingVR : NGPDXVKAntiAliasing;
                string[] antialiasingSplitted = antiAliasingValue.Split('x');

                // The value must split on 'x' into exactly two parts, and the second part becomes
                // the sample count. For example "x4" gives parts "" and "4", so the count is 4.
                // "Off" or any other part count gives -1, and a non-numeric second part makes
                // int.Parse throw.
                int sampleCount = antiAliasingValue == "Off" || antialiasingSplitted.Length != 2 ? -1 : int.Parse(antialiasingSplitted[1]);
                // A value that starts with "SRS " also turns on forced sample-rate shading.
                bool sampleRateShadingMSAA = antiAliasingValue.StartsWith("SRS ") ? true : false;

                INIFile dxvkConfIni = new INIFile(RBRRootPath + "\\dxvk.conf", INIFile.IniFileType.Raw);

                dxvkConfIni.WriteValueBool("DXVK", "d3d9.forceSampleRateShading", sampleRateShadingMSAA, INIFile.BoolValueType.TrueFalse);
                dxvkConfIni.WriteValueInt("DXVK", "d3d9.forceSwapchainMSAA", sampleCount);
            }
        }

        /// <summary>
        /// Mirrors ApplyDXVKStatus for dgVoodoo, but it has no stored-copy refresh and returns at
        /// the first failure.
        /// </summary>
        public void ApplyDGVStatus(bool dgvEnabled, bool noRecursion = false)
        {
            if (dgvEnabled && !noRecursion)
            {
                ApplyVRPluginStatus(false, false, true);
                ApplyDXVKStatus(false, true);
            }

            // Detects dgVoodoo by the "dgVoodoo" marker in the live d3d9.dll.
            bool dgvFound = FileTools.BinarySearchFile(RBRRootPath + "\\d3d9.dll", "dgVoodoo", true);

            if (dgvEnabled)
            {
                if (System.IO.File.Exists(RBRRootPath + "\\d3d9.dll") && !dgvFound)
                {
                    // Wrong d3d9.dll is already in place and we can't enable DGV

                    NGPUseDXVKMode = 0;
                    MessageBox.Show(Lang.T("ErrorMsg_DGVEnableFailed_WrongFile"), "Error - DgVoodoo DX11/DX12", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // Brings the parked dgVoodoo copy back as d3d9.dll; a failure here is caught by
                // the marker check that follows.
                FileTools.RenameFileKeepNewer(RBRRootPath + "\\d3d9.dll.dgv.disabled", "d3d9.dll");

                if (!FileTools.BinarySearchFile(RBRRootPath + "\\d3d9.dll", "dgVoodoo", true))
                {
                    // DGV failed to apply or apply properly.

                    MessageBox.Show(Lang.T("ErrorMsg_DGVEnabledFailed_FileMissing"), "Error - DgVoodoo DX11/DX12", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
            }
            else if (dgvFound)
                FileTools.RenameFileKeepNewer(RBRRootPath + "\\d3d9.dll", "d3d9.dll.dgv.disabled");
        }

        /// <summary>
        /// A null or empty file name writes nothing.
        /// </summary>
        public void WriteProfilePropertyValues(string outputProfileFileName)
        {
            if (!string.IsNullOrEmpty(outputProfileFileName))
            {
                INIFile profileIni = new INIFile(outputProfileFileName, INIFile.IniFileType.Ini);

                // The version entry is written before the settings, in section TorneVan.
                profileIni.WriteValueInt("TorneVan", "ProfileVersion", 1, false);

                // Each configData key holds "Section.Name", split at its first dot. For example
                // "A.B.C" is written as section "A", key "B.C". A key with no dot gives IndexOf
                // -1, and Substring(0, -1) then throws.
                foreach (KeyValuePair<string, string> kvp in configData)
                {
                    int indexChar = kvp.Key.IndexOf('.');

                    profileIni.WriteValue(kvp.Key.Substring(0, indexChar), kvp.Key.Substring(indexChar + 1, kvp.Key.Length - indexChar - 1), kvp.Value, false);
                }
            }
        }

        public void OnSelectedPageChanged()
        {
            // Runs only after the monitor thread has created its signal event and the main window
            // has a DataContext; before that the selected page is not recorded.
            if (FileMonitorThread.WorkerThreadSignalEvent != null && System.Windows.Application.Current.MainWindow != null && ((System.Windows.FrameworkElement)System.Windows.Application.Current.MainWindow).DataContext != null)
            {
                // Stores the type name of the selected page's view model; the cast assumes the
                // DataContext is an ApplicationViewModel.
                CurrentSelectedPageName = ((ViewModels.ApplicationViewModel)((System.Windows.FrameworkElement)System.Windows.Application.Current.MainWindow).DataContext).SelectedPage.GetType().Name;

                // Setting the event wakes the file monitor worker thread only when the cockpit
                // dashboard page becomes selected.
                if (CurrentSelectedPageName == "CockpitDashboardViewModel")
                    FileMonitorThread.WorkerThreadSignalEvent.Set();
            }
        }
    }
}
