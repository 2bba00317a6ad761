/*
 * Writes the launcher's in-memory settings into the game's configuration files and its plugins'
 * configuration files under RBRRootPath. ApplyChanges opens an INIFile wrapper for each target
 * file up front, then writes one group at a time: login, telemetry, audio, resolution, graphics,
 * VR, triple screens, dashboards, HUDs, cockpit, controls and plugins. Some values computed early
 * are reused later; the final useResX/useResY pair decides the game resolution, clamps pace-note
 * window positions and sets the triple-screen crop. Several settings properties are corrected in
 * place before they are written. IsApplyingSettings is raised for the whole run, and
 * PendingChanges is cleared only when every step completes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.Win32;
using System.Net.Http;
using System.Windows.Media;
using Tommy;
using AlriRex.ViewModels;
using System.CodeDom.Compiler;
using System.Security.Policy;
using SevenZipExtractor;
using INIFile = AlriRex.INIFile;
using AdonisUI.Controls;
using MessageBox = AdonisUI.Controls.MessageBox;
using MessageBoxButton = AdonisUI.Controls.MessageBoxButton;
using MessageBoxImage = AdonisUI.Controls.MessageBoxImage;

namespace AlriRex {
    public partial class VELVETRAConfigData {
        // Write all configuration options
        public void ApplyChanges() {
            // Check if the RbrRootPath is actually set
            if (String.IsNullOrEmpty(RBRRootPath)) return;

            // The whole write runs inside one try; an exception in any step stops every later file
            // write, shows a message box and keeps the debug log, and PendingChanges stays set.
            try {
                // Every debug line in this method is written only when IsDebugMode is on; the
                // error handlers at the end log whatever the flag says.
                if (IsDebugMode) FileTools.DebugOutput("Writing all configuration options");
                // Stays true while the files are written; the finally block resets it even when a
                // step throws.
                IsApplyingSettings = true;

                /*********************
                * INITIALIZE FILES
                *********************/
                // Read data from MiveRel.ini to establish a basic VELVETRAConfigData
                INIFile velvetraIniFile = new INIFile(RBRRootPath + "\\MiveRel.ini");

                // Read data from RichardBurnsRally.ini
                INIFile rbrIniFile = new INIFile(RBRRootPath + "\\RichardBurnsRally.ini");

                // Each wrapper is built from a path joined to RBRRootPath with backslashes, so the
                // root is expected to have no trailing separator. Later writes go through these
                // shared instances, so one file is written in several steps.
                INIFile paceNoteIniFile = new INIFile(RBRRootPath + "\\plugins\\Pacenote\\PaceNote.ini");
                INIFile ngpCarMenuIniFile = new INIFile(RBRRootPath + "\\plugins\\NGPCarMenu.ini");
                INIFile menuColorIniFile = new INIFile(RBRRootPath + "\\Misc\\Colors.ini");
                INIFile rbrVrConfigFile = new INIFile(RBRRootPath + "\\RBRvr.cfg");
                // Same wrapper class in TOML mode; it is written further down only if the file
                // exists.
                INIFile openRbrVrConfigFile = new INIFile(RBRRootPath + "\\Plugins\\openrbrvr.toml", INIFile.IniFileType.Toml);
                TomlTable openRbrTriplesConfigToml;
                try {
                    // The triples file is parsed directly with the Tommy TOML reader and not
                    // through INIFile, because its screen array is rebuilt as a whole and written
                    // back below.
                    using (System.IO.StreamReader reader = System.IO.File.OpenText(RBRRootPath + "\\Plugins\\openrbrtriples.toml")) {
                        openRbrTriplesConfigToml = TOML.Parse(reader);
                    }
                } catch (Exception ex) {
                    // Parse or open failures land here. A missing file gives an empty table that
                    // can be filled and written. A file that exists but fails to parse gives null.
                    if (IsDebugMode) FileTools.DebugOutput(ex.ToString());
                    // A file that is there but cannot be parsed is reported and not written below,
                    // so the other settings in it are not lost.
                    openRbrTriplesConfigToml = System.IO.File.Exists(RBRRootPath + "\\Plugins\\openrbrtriples.toml") ? null : new TomlTable();
                    // The error box is shown only when the triples plugin is installed, so a
                    // broken file for an absent plugin fails silently.
                    if (openRbrTriplesConfigToml == null && PluginExists("openRBRTriples")) MessageBox.Show(ex.Message, "Error - openrbrtriples.toml", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                // The driver file is the one that the later steering-rotation step writes to.
                INIFile rbrDriverFile = new INIFile(RBRRootPath + "\\misc\\LM_Driver.ini");
                INIFile rbrInputIniFile = new INIFile(RBRRootPath + "\\Input.ini");
                INIFile rbrAudioFMODIniFile = new INIFile(RBRRootPath + "\\AudioFMOD\\AudioFMOD.ini");
                // Built from LauncherProfileName as it stands. The final profile write near the
                // end substitutes "default" when the name is empty; this wrapper does not.
                INIFile launcherProfileIniFile = new INIFile(RBRRootPath + "\\tornevan\\Configs\\" + LauncherProfileName + ".ini");
                INIFile telemetryIniFile = new INIFile(RBRRootPath + "\\Plugins\\NGP\\Telemetry.ini");
                // Raw mode is used for the conf file, whose keys are written only in the DXVK
                // branch of the anti-aliasing step.
                INIFile dxvkConfFile = new INIFile(RBRRootPath + "\\dxvk.conf", INIFile.IniFileType.Raw);
                INIFile dgVoodooConfFile = new INIFile(RBRRootPath + "\\dgVoodoo.conf");

                // The advanced-mode flag and language go to default.ini no matter which profile is
                // selected, so they are shared by all profiles.
                INIFile defaultLauncherProfileIniFile = new INIFile(RBRRootPath + "\\tornevan\\Configs\\default.ini");

                /**
                * Hud Files
                */
                INIFile cardamagehudIniFile = new INIFile(RBRRootPath + "\\Plugins\\RBRHUD\\CarDamageHUD.ini");
                // The three RBRHUD files below are written only when their FileExists check passes
                // in the HUD step.
                INIFile damagedparttablehudIniFile = new INIFile(RBRRootPath + "\\Plugins\\RBRHUD\\DamagedPartTableHUD.ini");
                INIFile gaugesIniFile = new INIFile(RBRRootPath + "\\Plugins\\RBRHUD\\Gauges.ini");
                INIFile tireIniFile = new INIFile(RBRRootPath + "\\Plugins\\RBRHUD\\tireHUD.ini");
                /**
                * END
                */
                /**
                * Save advanced options
                */
                defaultLauncherProfileIniFile.WriteValueBool("TorneVan", "ShowAdvancedOptions", IsAdvancedMode, INIFile.BoolValueType.TrueFalse);
                // The language value is cut down to the text between the first pair of parentheses
                // in TorneVanLang before it is stored.
                defaultLauncherProfileIniFile.WriteValue("TorneVan", "TorneVanLang", HelperFunctions.SubstringBetweenTags(TorneVanLang, "(", ")"));
                // user options - velvetra
                if (InstallType == RBRInstallType.VELVETRA) {
                    // This branch stores credentials and menu choices in MiveRel.ini. The RBRTM
                    // branch below stores the same kind of values in RichardBurnsRally.ini.
                    if (IsDebugMode) FileTools.DebugOutput("Writing VELVETRA options");

                    // login name
                    velvetraIniFile.WriteValue("login", "name", VELVETRAUserName, false);
                    // autologon
                    velvetraIniFile.WriteValueBool("login", "auto", VELVETRAWebAutologon, INIFile.BoolValueType.TrueFalse);
                    // password
                    if (!string.IsNullOrEmpty(VELVETRAUserPwd) && VELVETRAUserPwd != "**********") {
                        // An empty password is never written, and neither is a string of ten
                        // asterisks, so the value already in the file stays as it is.
                        velvetraIniFile.WriteValue("login", "pass", VELVETRAUserPwd, false);
                    }
                    // When the default-menu option is off but the custom choice still names this
                    // install type's own menu (compared without case), the custom choice is reset
                    // to "Disabled". The property itself changes, so the form shows the reset
                    // value afterwards.
                    if (!VELVETRADefaultMenu && String.Compare(NGPCarMenuAutoLogonCustom, "Miverel.hu", true) == 0) {
                        NGPCarMenuAutoLogonCustom = "Disabled";
                    }
                    if (!VELVETRARallySchoolMenuReplacement && String.Compare(NGPCarMenuRallySchoolMenuReplacementCustom, "Miverel.hu", true) == 0) {
                        NGPCarMenuRallySchoolMenuReplacementCustom = "Disabled";
                    }
                    // With the default-menu option on, the install type's own menu name is
                    // written. Otherwise the custom choice is written, possibly just reset to
                    // "Disabled".
                    ngpCarMenuIniFile.WriteValue("Default", "AutoLogon", VELVETRADefaultMenu ? "Miverel.hu" : NGPCarMenuAutoLogonCustom);
                    ngpCarMenuIniFile.WriteValue("Default", "RallySchoolMenuReplacement", VELVETRARallySchoolMenuReplacement ? "Miverel.hu" : NGPCarMenuRallySchoolMenuReplacementCustom);

                    // customracename - velvetra only
                    velvetraIniFile.WriteValue("drive", "custom_racename", RBROverrideRaceName && !String.IsNullOrEmpty(RBRRaceName.Trim()) ? RBRRaceName : "", false);
                } else if (InstallType == RBRInstallType.RBRTM) {
                    // Same steps as the branch above, with a different menu name and the
                    // RBRTMSettings section. Any other install type writes no login values at all.
                    if (IsDebugMode) FileTools.DebugOutput("Writing RBRTM options");

                    // login name
                    rbrIniFile.WriteValue("RBRTMSettings", "AutoLoginName", VELVETRAUserName, false);
                    // password
                    if (!string.IsNullOrEmpty(VELVETRAUserPwd) && VELVETRAUserPwd != "**********") {
                        rbrIniFile.WriteValue("RBRTMSettings", "AutoLoginPassword", VELVETRAUserPwd, false);
                    }
                    if (!VELVETRADefaultMenu && String.Compare(NGPCarMenuAutoLogonCustom, "RBR Tournament", true) == 0) {
                        NGPCarMenuAutoLogonCustom = "Disabled";
                    }
                    if (!VELVETRARallySchoolMenuReplacement && String.Compare(NGPCarMenuRallySchoolMenuReplacementCustom, "RBR Tournament", true) == 0) {
                        NGPCarMenuRallySchoolMenuReplacementCustom = "Disabled";
                    }
                    ngpCarMenuIniFile.WriteValue("Default", "AutoLogon", VELVETRADefaultMenu ? "RBR Tournament" : NGPCarMenuAutoLogonCustom);
                    ngpCarMenuIniFile.WriteValue("Default", "RallySchoolMenuReplacement", VELVETRARallySchoolMenuReplacement ? "RBR Tournament" : NGPCarMenuRallySchoolMenuReplacementCustom);
                }

                // detect NGPCarMenu version
                FileTools.GetFileVersionInformation(RBRRootPath + "\\rsfdata\\miverel.hu.dll", out int version1, out int version2, out int version3, out int version4);
                // disable NGPCarmenu internal menu from 0.60.5050.0
                if (HelperFunctions.IsVersion1NewerThanVersion2(version1, version2, version3, version4, 0, 60, 5050, 0) >= 0) {
                    // Reads the four version parts of the dll. When the result is 0.60.5050.0 or
                    // newer (comparison result 0 or more), the NGPCarMenu plugin is switched off.
                    // Older or unreadable versions leave its status unchanged.
                    SetEnableDisablePluginStatus("NGPCarMenu", false);
                }

                // At most one VR plugin ends up enabled: type 0 selects RBRvrConfig, type 1 or
                // more selects OpenRBRVR, and with VR off both are disabled.
                SetEnableDisablePluginStatus("RBRvrConfig", VRUseVirtualReality && VRPluginType == 0);
                SetEnableDisablePluginStatus("OpenRBRVR", VRUseVirtualReality && VRPluginType >= 1);

                // Called before the rest of the writes, so anything it changes is already in place
                // when the steps below run.
                ApplyChangesNoPendingChanges();
                // With the transparent option on, a fixed colour string is written. Otherwise the
                // user's custom string is written as it stands.
                menuColorIniFile.WriteValue("Color", "MenuBackground", RBRTransparentMenuBackground ? "0.0 0.0 0.0 0.5" : RBRTransparentMenuBackgroundCustom);
                ngpCarMenuIniFile.WriteValueBool("Default", "KeepRBRAliveInBackground", NGPKeepRBRAliveInBackground, INIFile.BoolValueType.OneZero);
                launcherProfileIniFile.WriteValueBool("TorneVan", "MinimizeOnRBRBootup", MinimizeOnRBRBootup, INIFile.BoolValueType.OneZero);

                if (IsDebugMode) FileTools.DebugOutput("Writing HeadGasketDurabilityFix options");
                // only write headGasketDurability if enabled, or if it was below 10 (this avoids overwriting people's settings for the ngpcarmenu/RBR)
                if (VELVETRAGasketFix && NGPHeadgasketDurability <= 1) {
                    NGPHeadgasketDurability = 10;
                }
                // Worked cases: with the fix on and a stored value of 0 or 1, the property becomes
                // 10 and 10 is written; with the fix on and 25, 25 is kept. With the fix off, 1 is
                // written and the property keeps its value.
                rbrIniFile.WriteValueInt("NGP", "headGasketDurability", VELVETRAGasketFix ? NGPHeadgasketDurability : 1);

                // Write automatic shifting - velvetra only
                if (InstallType == RBRInstallType.VELVETRA) {
                    // The automatic gearbox flag exists only in MiveRel.ini, so RBRTM installs
                    // skip it.
                    velvetraIniFile.WriteValueBool("drive", "auto", VELVETRAAutoGear, INIFile.BoolValueType.TrueFalse);
                }
                // duration time after replay
                if (IsDebugMode) FileTools.DebugOutput("Writing replay time duration options");
                // When the override is off, the fixed default of 16 is written in place of the
                // user's seconds.
                ngpCarMenuIniFile.WriteValueInt("Default", "ShowReplayTimeResultMessage", NGPOverrideReplayTimeResultMessage ? NGPOverrideReplayTimeResultMessageSecs : 16);

                // Save telemetry options
                if (IsDebugMode) FileTools.DebugOutput("Writing telemetry options");
                rbrIniFile.WriteValueBool("NGP", "udpTelemetry", RBRTelemetryUDP, INIFile.BoolValueType.OneZero);
                // From NGP version 772 on, every complete binding goes into one comma-separated
                // endpoints key. Older versions only have single address and port keys.
                if (NGPVersion >= 772) {
                    string udpEndpoints = "";
                    // Bindings with an empty address or port are skipped. For example, A/1000,
                    // empty/2000 and B/3000 produce "A:1000,B:3000". An empty list writes an empty
                    // string.
                    foreach (UDPTelemetryBind bind in RBRUDPTelemetryBindList) {
                        if (!String.IsNullOrEmpty(bind.UDPTelemetryAddress) && !String.IsNullOrEmpty(bind.UDPTelemetryPort)) {
                            if (!String.IsNullOrEmpty(udpEndpoints)) udpEndpoints += ",";
                            udpEndpoints += $"{bind.UDPTelemetryAddress}:{bind.UDPTelemetryPort}";
                        }
                    }
                    rbrIniFile.WriteValue("NGP", "udpTelemetryEndpoints", udpEndpoints);
                } else if (RBRUDPTelemetryBindList.Count >= 1) {
                    // Only the first binding is written for older versions; any further entries in
                    // the list are ignored. An empty list writes nothing here.
                    rbrIniFile.WriteValue("NGP", "udpTelemetryAddress", RBRUDPTelemetryBindList[0].UDPTelemetryAddress);
                    rbrIniFile.WriteValue("NGP", "udpTelemetryPort", RBRUDPTelemetryBindList[0].UDPTelemetryPort);
                }
                // Tick rate and recording flag are written whether or not UDP telemetry is
                // enabled.
                rbrIniFile.WriteValueInt("NGP", "telemetryTics", RBRTelemetryTics);
                rbrIniFile.WriteValueBool("NGP", "telemetryRecording", RBRTelemetryRecord, INIFile.BoolValueType.OneZero);

                // telemetry.ini file
                // always write this one as "true" even if telemetry is disabled.
                if (!telemetryIniFile.HasLineStartsWith("utcSystemTime") && !telemetryIniFile.HasLineStartsWith(";utcSystemTime")) {
                    // Added only if no line starts with the key, commented out or not, so a user
                    // who commented it out keeps that choice.
                    telemetryIniFile.WriteValueBool("NGP", "utcSystemTime", true, INIFile.BoolValueType.OneNull, false);
                }
                // Every telemetry key in this section follows the same pattern. The first key of a
                // group gets true plus a group label, and the keys after it get false, all
                // switched by that group's checkbox.
                telemetryIniFile.WriteValueBool("NGP", "position", RBRTelemetryRecordCarMapPosition, INIFile.BoolValueType.OneNull, true, "Telemetry.RecordCarMapPosition");

                // Wheel prefixes for the per-wheel keys. Each prefix gets seven suspension keys,
                // seven tyre keys plus eight segment temperatures, and one brake-wear key plus
                // eight wear slots.
                string[] carList = { "LF", "RF", "LB", "RB" };

                // "Telemetry.RecordCar3DMotion",
                telemetryIniFile.WriteValueBool("NGP", "vecRelativeLinearVelocity", RBRTelemetryRecordCar3DMotion, INIFile.BoolValueType.OneNull, true, "Telemetry.RecordCar3DMotion");
                telemetryIniFile.WriteValueBool("NGP", "vecRelativeAngularVelocity", RBRTelemetryRecordCar3DMotion, INIFile.BoolValueType.OneNull, false);
                telemetryIniFile.WriteValueBool("NGP", "vecRelativeLinearAcceleration", RBRTelemetryRecordCar3DMotion, INIFile.BoolValueType.OneNull, false);
                telemetryIniFile.WriteValueBool("NGP", "vecRelativeAngularAcceleration", RBRTelemetryRecordCar3DMotion, INIFile.BoolValueType.OneNull, false);
                telemetryIniFile.WriteValueBool("NGP", "vecLinearVelocityCar", RBRTelemetryRecordCar3DMotion, INIFile.BoolValueType.OneNull, false);
                telemetryIniFile.WriteValueBool("NGP", "vecAngularVelocityCar", RBRTelemetryRecordCar3DMotion, INIFile.BoolValueType.OneNull, false);
                telemetryIniFile.WriteValueBool("NGP", "vecLinearAccelerationCar", RBRTelemetryRecordCar3DMotion, INIFile.BoolValueType.OneNull, false);
                telemetryIniFile.WriteValueBool("NGP", "vecAngularAccelerationCar", RBRTelemetryRecordCar3DMotion, INIFile.BoolValueType.OneNull, false);
                telemetryIniFile.WriteValueBool("NGP", "roll", RBRTelemetryRecordCar3DMotion, INIFile.BoolValueType.OneNull, false);
                telemetryIniFile.WriteValueBool("NGP", "pitch", RBRTelemetryRecordCar3DMotion, INIFile.BoolValueType.OneNull, false);
                telemetryIniFile.WriteValueBool("NGP", "yaw", RBRTelemetryRecordCar3DMotion, INIFile.BoolValueType.OneNull, false);
                telemetryIniFile.WriteValueBool("NGP", "vecAvgLinearAccelerationCar", RBRTelemetryRecordCar3DMotion, INIFile.BoolValueType.OneNull, false);
                telemetryIniFile.WriteValueBool("NGP", "vecAvgAngularAccelerationCar", RBRTelemetryRecordCar3DMotion, INIFile.BoolValueType.OneNull, false);

                // "Telemetry.RecordEngineTemps",
                telemetryIniFile.WriteValueBool("NGP", "engineTemperature", RBRTelemetryRecordEngineTemps, INIFile.BoolValueType.OneNull, true, "Telemetry.RecordEngineTemps");
                telemetryIniFile.WriteValueBool("NGP", "radiatorCoolantHeatState.temperature", RBRTelemetryRecordEngineTemps, INIFile.BoolValueType.OneNull, false);
                telemetryIniFile.WriteValueBool("NGP", "engineCoolantHeatState.temperature", RBRTelemetryRecordEngineTemps, INIFile.BoolValueType.OneNull, false);

                // For four wheels this adds 4 × (7 + 15 + 9) = 124 keys, each switched by the
                // checkbox of its group.
                foreach (string wheel in carList) {
                    // "Telemetry.RecordSpringsDampersRollbars",
                    telemetryIniFile.WriteValueBool("NGP", wheel + ".springForce", RBRTelemetryRecordSpringsDampersRollbars, INIFile.BoolValueType.OneNull, true, "Telemetry.RecordSpringsDampersRollbars");
                    telemetryIniFile.WriteValueBool("NGP", wheel + ".helperSpringActive", RBRTelemetryRecordSpringsDampersRollbars, INIFile.BoolValueType.OneNull, false);
                    telemetryIniFile.WriteValueBool("NGP", wheel + ".dampingForce", RBRTelemetryRecordSpringsDampersRollbars, INIFile.BoolValueType.OneNull, false);
                    telemetryIniFile.WriteValueBool("NGP", wheel + ".rollbarForce", RBRTelemetryRecordSpringsDampersRollbars, INIFile.BoolValueType.OneNull, false);
                    telemetryIniFile.WriteValueBool("NGP", wheel + ".strutForce", RBRTelemetryRecordSpringsDampersRollbars, INIFile.BoolValueType.OneNull, false);
                    telemetryIniFile.WriteValueBool("NGP", wheel + ".deflection", RBRTelemetryRecordSpringsDampersRollbars, INIFile.BoolValueType.OneNull, false);
                    telemetryIniFile.WriteValueBool("NGP", wheel + ".deflectionVelocity", RBRTelemetryRecordSpringsDampersRollbars, INIFile.BoolValueType.OneNull, false);

                    // "Telemetry.RecordTyreTemps",
                    telemetryIniFile.WriteValueBool("NGP", wheel + ".tyreTemperature", RBRTelemetryRecordTyreTemps, INIFile.BoolValueType.OneNull, true, "Telemetry.RecordTyreTemps");
                    telemetryIniFile.WriteValueBool("NGP", wheel + ".treadTemperature", RBRTelemetryRecordTyreTemps, INIFile.BoolValueType.OneNull, false);
                    telemetryIniFile.WriteValueBool("NGP", wheel + ".temperature", RBRTelemetryRecordTyreTemps, INIFile.BoolValueType.OneNull, false);
                    telemetryIniFile.WriteValueBool("NGP", wheel + ".brakeDiskLayerTemp", RBRTelemetryRecordTyreTemps, INIFile.BoolValueType.OneNull, false);
                    telemetryIniFile.WriteValueBool("NGP", wheel + ".brakeDiskTemp", RBRTelemetryRecordTyreTemps, INIFile.BoolValueType.OneNull, false);
                    telemetryIniFile.WriteValueBool("NGP", wheel + ".pressure", RBRTelemetryRecordTyreTemps, INIFile.BoolValueType.OneNull, false);
                    telemetryIniFile.WriteValueBool("NGP", wheel + ".currentTyreSegment", RBRTelemetryRecordTyreTemps, INIFile.BoolValueType.OneNull, false);

                    // Segment indexes run from 0 to 7, for example "LF.segmentData[0].temperature"
                    // through "LF.segmentData[7].temperature".
                    for (int i = 0; i < 8; i++) {
                        telemetryIniFile.WriteValueBool("NGP", $"{wheel}.segmentData[{i}].temperature", RBRTelemetryRecordTyreTemps, INIFile.BoolValueType.OneNull, false);
                    }

                    // "Telemetry.RecordTyreWear"
                    telemetryIniFile.WriteValueBool("NGP", wheel + ".brakeWear", RBRTelemetryRecordTyreWear, INIFile.BoolValueType.OneNull, true, "Telemetry.RecordTyreWear");
                    // Wear slots also run from 0 to 7, for example "RB.wear[7]".
                    for (int i = 0; i < 8; i++) {
                        telemetryIniFile.WriteValueBool("NGP", $"{wheel}.wear[{i}]", RBRTelemetryRecordTyreWear, INIFile.BoolValueType.OneNull, false);
                    }
                }
                // end telemetry.ini file

                // Plugins/NGP/TelemetryData/rbr_racename*.*
                velvetraIniFile.WriteValueBool("drive", "telemetry_motec_conversion", RBRTelemetryMotecConversion, INIFile.BoolValueType.TrueFalse);
                // Both conversion flags go to MiveRel.ini for every install type, not only the
                // VELVETRA branch.
                velvetraIniFile.WriteValueBool("drive", "telemetry_keeponly_motec", RBRTelemetryKeepOnlyMotecFiles, INIFile.BoolValueType.TrueFalse);

                // write fmod config files
                if (IsDebugMode) FileTools.DebugOutput("Writing FMOD options");
                // FMOD flag and per-car volume go to AudioFMOD.ini.
                rbrAudioFMODIniFile.WriteValueBool("Settings", "enableFMOD", RBRAudioFMOD, INIFile.BoolValueType.TrueFalse);
                for (int carNumber = 0; carNumber < 8; carNumber++) {
                    // Sections Car00 to Car07 all get the same volume, converted from a
                    // percentage: 80 becomes 0.8.
                    rbrAudioFMODIniFile.WriteValueFloat($"Car0{carNumber}", "masterVolume", RBRAudioFMODVolume / 100.0f);
                }

                // RallyRadio
                if (IsDebugMode) FileTools.DebugOutput("Writing RallyRadio options");
                string tmpRallyRadio = String.Empty;
                // An index above zero appends " [API<n>]" to the station. For example, index 2
                // with station S writes "S [API2]"; index 0 writes S alone.
                if (NGPCarMenuRallyRadioAPIIdx > 0) tmpRallyRadio += $" [API{NGPCarMenuRallyRadioAPIIdx}]";
                ngpCarMenuIniFile.WriteValue("Default", "RallyRadio", NGPCarMenuRallyRadio + tmpRallyRadio);
                ngpCarMenuIniFile.WriteValueBool("Default", "HidePressESCForAssistanceMessage", NGPHidePressESCForAssistanceMessage, INIFile.BoolValueType.OneZero);
                ngpCarMenuIniFile.WriteValueBool("Default", "HideWrongWayMessage", NGPHideWrongWayMessage, INIFile.BoolValueType.OneZero);

                // The start clock index is stored as a plain integer in MiveRel.ini.
                velvetraIniFile.WriteValueInt("stage", "startclock_type", VELVETRAStartClockTypeIdx);

                // MyPacenotes
                if (IsDebugMode) FileTools.DebugOutput("Writing MyPacenote options");
                // With MyPacenotes on, an empty path, "disabled" (any case) or "0" is replaced by
                // the plugin's default folder. The property itself changes, so the user sees the
                // default afterwards.
                if (NGPMyPacenotes) {
                    if (string.IsNullOrEmpty(NGPMyPacenotesPath) || String.Compare(NGPMyPacenotesPath, "disabled", true) == 0 || NGPMyPacenotesPath == "0") {
                        NGPMyPacenotesPath = @"Plugins\NGPCarMenu\MyPacenotes";
                    }
                }
                // When the option is off, the literal "disabled" is written and the stored path
                // property is left alone.
                ngpCarMenuIniFile.WriteValue("Default", "MyPacenotesPath", NGPMyPacenotes ? NGPMyPacenotesPath : "disabled");

                /*
                 * Resolution options
                 */
                if (IsDebugMode) FileTools.DebugOutput("Writing resolution options");
                // These four values are filled by the resolution branches below.
                // tmpCustomResFirstValue is reused later for the resolution list and then for
                // render-quality strings, so its value changes meaning along the way.
                string tmpCustomResFirstValue = "";
                int modPositionToAdd = 0;
                int useResX = 0;
                int useResY = 0;

                // !VROverrideResolution to avoid messing with the VR override resolution
                if (!VROverrideResolution && !TriplesEnabled && NGPRenderUpscale < 100 && NGPRenderUpscale != 0 && RBRResolution == "Custom") {
                    // Upscaling is used only for a Custom resolution with no VR override, triples
                    // off and a scale other than 0 that is below 100. A negative scale takes the
                    // window size from NGPRBRWindowUpscale and renders at the saved original
                    // resolution, falling back to the current one when the original is 0 or less.
                    if (NGPRenderUpscale < 0) {
                        tmpCustomResFirstValue = NGPRBRWindowUpscale.Replace(' ', 'x');
                        useResX = RBRXResOriginal > 0 ? RBRXResOriginal : RBRXRes;
                        useResY = RBRYResOriginal > 0 ? RBRYResOriginal : RBRYRes;
                        ngpCarMenuIniFile.WriteValue("Default", "RBRWindowUpscale", NGPRBRWindowUpscale);
                    } else {
                        // Positive scale below 100: the requested size becomes the window size and
                        // the render size is scaled with midpoint rounding away from zero. For
                        // example, 1366x768 at 75 gives 1024.5 → 1025 and 576.
                        tmpCustomResFirstValue = $"{RBRXRes}x{RBRYRes}";
                        useResX = Convert.ToInt32(Math.Round((Convert.ToDouble(RBRXRes) * (NGPRenderUpscale / 100.0)), 0, MidpointRounding.AwayFromZero));
                        useResY = Convert.ToInt32(Math.Round((Convert.ToDouble(RBRYRes) * (NGPRenderUpscale / 100.0)), 0, MidpointRounding.AwayFromZero));
                        ngpCarMenuIniFile.WriteValue("Default", "RBRWindowUpscale", $"{RBRXRes} {RBRYRes}");
                    }
                } else {
                    // Without upscaling, the window size is the chosen resolution and the render
                    // size depends on the mode: VR override size when a VR plugin is enabled, the
                    // triple-screen width, or the plain resolution.
                    tmpCustomResFirstValue = $"{RBRXRes}x{RBRYRes}";
                    if (IsVRPluginEnabled() && VROverrideResolution) {
                        useResX = VRXRes;
                        useResY = VRYRes;
                    } else if (TriplesEnabled) {
                        // With NVIDIA Surround, two bezel widths are added. For example, a centre
                        // of 1920 with a bezel of 40 gives 2000; without Surround it stays 1920.
                        useResX = TriplesCenterXRes + (TriplesNVIDIASurround ? TriplesBezelSize * 2 : 0);
                        useResY = TriplesCenterYRes;
                    } else {
                        useResX = RBRXRes;
                        useResY = RBRYRes;
                    }
                    // An empty value clears any upscale setting left from an earlier apply.
                    ngpCarMenuIniFile.WriteValue("Default", "RBRWindowUpscale", "");
                }
                // The game file always gets the render size, which may be scaled, VR or
                // triple-screen. The profile keeps the unscaled 2D size.
                rbrIniFile.WriteValueInt("Settings", "XRes", useResX);
                rbrIniFile.WriteValueInt("Settings", "YRes", useResY);
                // NGPCarMenu 1.0 writes this as well, but doesn't support it, so let's write it here too now
                launcherProfileIniFile.WriteValueInt("RBRvr", "2DXRes", RBRXRes);
                // The 2D size is stored in the profile even when VR is not used.
                launcherProfileIniFile.WriteValueInt("RBRvr", "2DYRes", RBRYRes);

                /*
                    IMPORANT:
                    rbrIniFile.WriteValue("Settings", "XRes", RBRXRes);
                    rbrIniFile.WriteValue("Settings", "YRes", RBRYRes);

                    These will follow the MiveRel.ini/RichardBurnsRally.ini settings, as we use those ones for calling RBR.

                    For example, you have chosen the following resolutions:s

                    "Custom",
                    "4032x768"

                    but you chose renderUpscale to 0.75%

                    MiveRel.ini/RichardBurnsRally.ini will see (4032x768)*(0.75) as (3024x576) as resolution.
                    NGPCarMenu will still see it as (4032x768)*(0.75), because we enabled RBRWindowUpscale option.

                    That has an important impact on the menu, plugins, etc behavior, changing the internal resolutions but
                    keeping the real game render to keep the target performance we selected.
                */

                // write desired resolutions info for LM_Courds plugin
                if (!GetEnableDisablePluginStatus("RBRvrConfig")) {
                    // Runs only while RBRvrConfig is disabled. The four pace-note window entries
                    // are checked against the render size just computed.
                    string[] paceNotePositionList = { "PaceNoteList", "PaceNoteProperties", "CarDamage", "CameraEditor" };
                    int[] paceNotePositionValue = { 0, 0, 0, 0 };
                    string[] colorValues = { "", "", "", "" };
                    INIFile paceNoteWindowPositionsIniFile = new INIFile(RBRRootPath + "\\plugins\\Pacenote\\WindowPositions.ini");

                    foreach (string position in paceNotePositionList) {
                        // Each entry is read as space-separated fields. Entries with fewer than
                        // four fields are left untouched.
                        colorValues = paceNoteWindowPositionsIniFile.ReadValue("POSITIONS", position, "", false).Split(' ', StringSplitOptions.RemoveEmptyEntries);

                        // A field that is not an integer makes int.Parse throw, and the outer
                        // handler then stops the rest of the apply.
                        if (colorValues.Length >= 4) {
                            paceNotePositionValue[0] = int.Parse(colorValues[0]);
                            paceNotePositionValue[1] = int.Parse(colorValues[1]);

                            // A window whose stored X or Y lies beyond the render size is moved
                            // in, keeping its last two fields. For example, with 1920x1080, "2500
                            // 100 400 300" becomes "1620 880 400 300".
                            if (paceNotePositionValue[0] > useResX || paceNotePositionValue[1] > useResY) {
                                paceNotePositionValue[2] = int.Parse(colorValues[2]);
                                paceNotePositionValue[3] = int.Parse(colorValues[3]);
                                // The new position is the render size minus 300 and minus 200,
                                // whatever the window's own size is.
                                paceNoteWindowPositionsIniFile.WriteValue("POSITIONS", position, $"{useResX - 300} {useResY - 200} {paceNotePositionValue[2]} {paceNotePositionValue[3]}", false);
                            }
                        }
                    }
                }

                /*
                 * Write the custom resolution values in customOptions.ini
                */
                INIFile torneVanCustomOptionsFile = new INIFile(RBRRootPath + "\\tornevan\\Configs\\customOptions.ini");
                // If the window size is not in the preset list, it takes slot Reso0 and the
                // presets shift down by one slot.
                if (!String.IsNullOrEmpty(tmpCustomResFirstValue) && !RBRResolutionList.Contains(tmpCustomResFirstValue)) {
                    modPositionToAdd = 1;
                    torneVanCustomOptionsFile.WriteValue("ResolutionList", "Reso0", tmpCustomResFirstValue, false);
                }
                // Exactly twenty keys are written every time, Reso0 to Reso19. Presets named
                // "Custom" and slots past the end of the list are written empty. For example, with
                // presets [1920x1080, Custom, 2560x1440] and an unlisted 3000x1000, the result is
                // Reso0=3000x1000, Reso1=1920x1080, Reso2 empty, Reso3=2560x1440, and the rest
                // empty.
                for (int x = 0; x < 20 - modPositionToAdd; x++) {
                    if ((x < RBRResolutionList.Count) && (RBRResolutionList[x] != "Custom")) {
                        tmpCustomResFirstValue = RBRResolutionList[x];
                    } else {
                        tmpCustomResFirstValue = string.Empty;
                    }
                    // A list longer than twenty entries is cut off, because the loop bound does
                    // not depend on the list size.
                    torneVanCustomOptionsFile.WriteValue("ResolutionList", $"Reso{x + modPositionToAdd}", tmpCustomResFirstValue, false);
                }

                /*
                 * Write fullscreen options
                 */
                if (IsDebugMode) FileTools.DebugOutput("Writing screen options");
                // Called after the resolution keys are written, so it sees this run's values.
                ApplyFullscreenMode();

                launcherProfileIniFile.WriteValueInt("TorneVan", "UseDXVKMode", NGPUseDXVKMode);
                launcherProfileIniFile.WriteValueInt("TorneVan", "DXVKDriverVersion", NGPDXVKDriverVersion);
                // The overlay key is written as 1 only for mode 2; every other mode writes 0.
                ngpCarMenuIniFile.WriteValueBool("Default", "ForceOverlaySupport", NGPUseDXVKMode == 2 ? true : false, INIFile.BoolValueType.OneZero);

                // anti aliasing - velvetra, NGPCarMenu
                if (IsDebugMode) FileTools.DebugOutput("Writing anti-aliasing properties");
                launcherProfileIniFile.WriteValue("TorneVan", "AntiAliasing", NGPDXVKAntiAliasing);
                launcherProfileIniFile.WriteValue("TorneVan", "AntiAliasingVR", NGPDXVKAntiAliasingVR);
                string useAntiAliasing = VRUseVirtualReality ? NGPDXVKAntiAliasingVR : NGPDXVKAntiAliasing;
                string[] antiAliasingArray = useAntiAliasing.Split("x");
                // "Off" or a value that does not split into exactly two parts on "x" gives -1.
                // Otherwise the text after the x is parsed, so a value ending in "x8" gives 8. The
                // VR value is used whenever VR is on.
                int antiAliasingNumber = (useAntiAliasing == "Off" || (antiAliasingArray.Length != 2)) ? -1 : int.Parse(antiAliasingArray[1]);
                // Sample-rate shading is forced only for values starting with "SRS " (with the
                // space).
                bool isForcedAntiAliasingSampleRate = useAntiAliasing.StartsWith("SRS ") ? true : false;
                // Modes 1–2, or any OpenRBRVR runtime, go through the DXVK conf file. Modes 3–4 go
                // through dgVoodoo. Any other mode switches both off.
                if ((NGPUseDXVKMode >= 1 && NGPUseDXVKMode <= 2) || (VRUseVirtualReality && VRPluginType >= 1)) {
                    // In VR the DXVK status is not changed here, but the conf keys are still
                    // written.
                    if (!VRUseVirtualReality) ApplyDXVKStatus(true);
                    dxvkConfFile.WriteValueBool("DXVK", "d3d9.forceSampleRateShading", isForcedAntiAliasingSampleRate);
                    dxvkConfFile.WriteValueInt("DXVK", "d3d9.forceSwapchainMSAA", antiAliasingNumber);
                } else if (NGPUseDXVKMode >= 3 && NGPUseDXVKMode <= 4) {
                    if (!VRUseVirtualReality) ApplyDGVStatus(true);

                    // The "bestavailable" default, also used when the key is absent, is left
                    // alone. An explicit API is only corrected when it belongs to the wrong family
                    // for the mode.
                    string outputAPI = dgVoodooConfFile.ReadValue("General", "OutputAPI", "bestavailable");
                    if (outputAPI != "bestavailable") {
                        // can be 'd3d11_fl11_0', 'd3d11_fl10_1', 'd3d11_fl10_0', 'd3d11_fl9_3', 'd3d12_fl11_1', 'd3d12_fl11_0', 'd3d12_fl10_1', 'd3d12_fl10_0', 'd3d12_fl9_3', 'd3d12_fl9_2', 'd3d12_fl9_1', 'd3d12_fl9_0'
                        if (NGPUseDXVKMode == 3 && !outputAPI.StartsWith("d3d11_", StringComparison.InvariantCultureIgnoreCase)) {
                            // Mode 3 needs a d3d11 API. Any other value, such as a d3d12 one, is
                            // replaced by the d3d11 level 11_0 value; a d3d11 value already
                            // present is kept.
                            dgVoodooConfFile.WriteValue("General", "OutputAPI", "d3d11_fl11_0");
                        } else if (NGPUseDXVKMode == 4 && !outputAPI.StartsWith("d3d12_", StringComparison.InvariantCultureIgnoreCase)) {
                            dgVoodooConfFile.WriteValue("General", "OutputAPI", "d3d12_fl11_0");
                        }
                    }

                    // -1 becomes "appdriven"; 8 becomes "8x".
                    dgVoodooConfFile.WriteValue("DirectX", "Antialiasing", antiAliasingNumber < 0 ? "appdriven" : (antiAliasingNumber.ToString() + "x"));
                    // The resolution key is forced only for an SRS value with a number, for
                    // example "8x". Everything else writes "unforced".
                    dgVoodooConfFile.WriteValue("DirectX", "Resolution", (antiAliasingNumber < 0 || !isForcedAntiAliasingSampleRate) ? "unforced" : (antiAliasingNumber.ToString() + "x"));
                } else {
                    // Both wrappers are turned off in this branch, including when VR is on.
                    ApplyDXVKStatus(false);
                    ApplyDGVStatus(false);
                }

                // windows on right screen in triples setup - NGPCarMenu
                ngpCarMenuIniFile.WriteValue("Default", "RBRWindowPosition", NGPRBRWindowPositionIdx == 5 ? NGPRBRWindowPositionCustom : NGPRBRWindowPositionIdx == 0 ? "" : NGPRBRWindowPositionIdx.ToString());

                // vSync enable
                rbrIniFile.WriteValueBool("NGP", "vSyncActive", FIXVSyncActive, INIFile.BoolValueType.OneZero);

                // trackir - velvetra
                rbrIniFile.WriteValueBool("Settings", "UseTrackIR", RBRUseTrackIR, INIFile.BoolValueType.TrueFalse);
                // trackir view range
                ngpCarMenuIniFile.WriteValueInt("Default", "TrackIRViewRangeUpscale", NGPTrackIRViewRangeUpscale);

                // fpscounter - velvetra
                rbrIniFile.WriteValueBool("Settings", "ShowFPS", RBRShowFPS, INIFile.BoolValueType.TrueFalse);

                // screenshot mode
                ngpCarMenuIniFile.WriteValueInt("Default", "F11ScreenshotMode", NGPRBRF11ScreenshotModeIdx);

                /*
                 * Save graphics options
                 */
                if (IsDebugMode) FileTools.DebugOutput("Writing graphics options");
                // Cubicmaps - MiveRel.ini
                rbrIniFile.WriteValueBool("Settings", "UseCubicEnvironmentMaps", (RBRCubicEnvironmentMapsIdx > 0), INIFile.BoolValueType.TrueFalse);
                // Cube-map index 0 turns maps off, 1 turns them on, and 2 or more also sets the
                // high-quality NGP flag.
                rbrIniFile.WriteValueBool("NGP", "highQualityCubicEnvironmentMaps", (RBRCubicEnvironmentMapsIdx > 1), INIFile.BoolValueType.OneZero);
                rbrIniFile.WriteValueBool("Settings", "UseCubicEnvironmentMaps_replay", (RBRCubicEnvironmentMapsReplayIdx > 0), INIFile.BoolValueType.TrueFalse);
                rbrIniFile.WriteValueBool("Settings", "UseCubicEnvironmentMaps_vr", (RBRCubicEnvironmentMapsVRIdx > 0), INIFile.BoolValueType.TrueFalse);

                // Rendering quality - MiveRel.ini
                if (RBRRenderQualityIdx == 0) {
                    // Index 0 maps to low, 1 to medium, and any other value, including negatives,
                    // to high. The same mapping is repeated for replay and VR.
                    tmpCustomResFirstValue = "low";
                } else if (RBRRenderQualityIdx == 1) {
                    tmpCustomResFirstValue = "medium";
                } else {
                    tmpCustomResFirstValue = "high";
                }
                rbrIniFile.WriteValue("Settings", "RenderQuality", tmpCustomResFirstValue);

                if (RBRRenderQualityReplayIdx == 0) {
                    tmpCustomResFirstValue = "low";
                } else if (RBRRenderQualityReplayIdx == 1) {
                    tmpCustomResFirstValue = "medium";
                } else {
                    tmpCustomResFirstValue = "high";
                }
                rbrIniFile.WriteValue("Settings", "RenderQuality_replay", tmpCustomResFirstValue);

                if (RBRRenderQualityVRIdx == 0) {
                    tmpCustomResFirstValue = "low";
                } else if (RBRRenderQualityVRIdx == 1) {
                    tmpCustomResFirstValue = "medium";
                } else {
                    tmpCustomResFirstValue = "high";
                }
                rbrIniFile.WriteValue("Settings", "RenderQuality_vr", tmpCustomResFirstValue);

                // background track quality - MiveRel.ini
                rbrIniFile.WriteValue("Settings", "BTBRenderQuality", RBRBTBRenderQualityIdx > 0 ? "high" : "low");
                // Any index above 0 selects "high"; 0 and negatives select "low".
                rbrIniFile.WriteValue("Settings", "BTBRenderQuality_replay", RBRBTBRenderQualityReplayIdx > 0 ? "high" : "low");
                rbrIniFile.WriteValue("Settings", "BTBRenderQuality_vr", RBRBTBRenderQualityVRIdx > 0 ? "high" : "low");

                // Rendering Car Shadows - MiveRel.ini
                rbrIniFile.WriteValueBool("Settings", "RenderCarShadow", RBRRenderCarShadows, INIFile.BoolValueType.TrueFalse);
                rbrIniFile.WriteValueBool("Settings", "RenderCarShadow_replay", RBRRenderCarShadowsReplay, INIFile.BoolValueType.TrueFalse);
                rbrIniFile.WriteValueBool("Settings", "RenderCarShadow_vr", RBRRenderCarShadowsVR, INIFile.BoolValueType.TrueFalse);

                // Particle quality - MiveRel.ini
                rbrIniFile.WriteValue("Settings", "ParticleQuality", RBRParticleQualityIdx == 0 ? "off" : RBRParticleQualityIdx == 1 ? "low" : "high");
                // Index 0 is "off", 1 is "low", and anything else is "high", separately for race,
                // replay and VR.
                rbrIniFile.WriteValue("Settings", "ParticleQuality_replay", RBRParticleQualityReplayIdx == 0 ? "off" : RBRParticleQualityReplayIdx == 1 ? "low" : "high");
                rbrIniFile.WriteValue("Settings", "ParticleQuality_vr", RBRParticleQualityVRIdx == 0 ? "off" : RBRParticleQualityVRIdx == 1 ? "low" : "high");
                // https://richardburnsrally.gamepedia.com/MiveRel.ini

                // Save VR options
                if (IsDebugMode) FileTools.DebugOutput("Writing VR options");
                launcherProfileIniFile.WriteValueInt("TorneVan", "VRPluginType", VRPluginType);
                // 1 = roll, 2 = pitch, 3 = both
                launcherProfileIniFile.WriteValueInt("TorneVan", "VRLockToHorizon", (VRLockToHorizonRoll ? 1 : 0) + (VRLockToHorizonPitch ? 2 : 0));
                // Profile values are written for both VR plugins, even if neither plugin's file
                // exists.
                launcherProfileIniFile.WriteValueBool("TorneVan", "VRDrawDesktopWindow", VRDrawDesktopWindow, INIFile.BoolValueType.OneZero);

                // RBRvr.cfg is only updated if it already exists; it is never created here.
                if (rbrVrConfigFile.FileExists) {
                    if (IsDebugMode) FileTools.DebugOutput("RBRvr.cfg file exists");

                    // RBRvr uses a different encoding from the profile's bit sum: roll and pitch
                    // give 2, roll alone gives 1, and pitch alone or neither gives 0.
                    int tmpLockHorizon = 0;
                    if (VRLockToHorizonRoll && VRLockToHorizonPitch) {
                        tmpLockHorizon = 2;
                    } else if (VRLockToHorizonRoll) {
                        tmpLockHorizon = 1;
                    }
                    rbrVrConfigFile.WriteValueInt("Settings", "camLockHorizon", tmpLockHorizon);

                    if (IsDebugMode) FileTools.DebugOutput($"  RBRVR cameraShakeDisable {VRDisableCamShake}");
                    rbrVrConfigFile.WriteValueBool("Settings", "cameraShakeDisable", VRDisableCamShake, INIFile.BoolValueType.OneZero);

                    // Render Scale
                    if (IsDebugMode) FileTools.DebugOutput($"  RBRVR renderScale {VRRenderScale}%");
                    // Percent to factor: 150 becomes 1.5.
                    rbrVrConfigFile.WriteValueFloat("Settings", "renderScale", VRRenderScale / 100.0f);

                    // render mirror
                    rbrVrConfigFile.WriteValueBool("Settings", "noDesktop", !VRDrawDesktopWindow, INIFile.BoolValueType.OneZero);
                }

                // write openrbrvr.toml file
                if (openRbrVrConfigFile.FileExists) {
                    if (IsDebugMode) FileTools.DebugOutput("openRBRVR.toml file exists");
                    // Unlike RBRvr, openrbrvr.toml takes the bit sum directly: roll 1, pitch 2,
                    // both 3.
                    openRbrVrConfigFile.WriteValueInt("", "lockToHorizon", (VRLockToHorizonRoll ? 1 : 0) + (VRLockToHorizonPitch ? 2 : 0));
                    // Supersampling percent to factor: 120 becomes 1.2.
                    openRbrVrConfigFile.WriteValueFloat("gfx.default", "superSampling", VRSuperSampling / 100.0f);
                    openRbrVrConfigFile.WriteValueBool("OpenXR", "quadViewRendering", VRFoveatedRendering);
                    // String values are written with single quotes around them so they stay TOML
                    // strings; a disabled mirror writes 'off'.
                    openRbrVrConfigFile.WriteValue("", "desktopWindowMode", VRDrawDesktopWindow ? HelperFunctions.EncloseValueWith(VRDrawDesktopWindowEnabledStr, "'") : "'off'");
                    // see https://communitytoolsforvr.gitlab.io/OpenRBRVR/configuration/runtime/
                    // And IdentifyOpenRBRVRRuntime function in RBRLIM source code
                    openRbrVrConfigFile.WriteValue("", "runtime", HelperFunctions.EncloseValueWith(HelperFunctions.OpenRBRVR_IDToRuntimeStr(VRPluginType), "'"));
                }

                // VR override and size settings are saved to the profile no matter which plugin is
                // active.
                launcherProfileIniFile.WriteValueBool("RBRvr", "AutoDisableGaugerPlugin", VRAutoDisableGaugerPlugin);
                launcherProfileIniFile.WriteValueBool("RBRvr", "OverrideResolution", VROverrideResolution);
                launcherProfileIniFile.WriteValueInt("RBRvr", "VRXRes", VRXRes);
                launcherProfileIniFile.WriteValueInt("RBRvr", "VRYRes", VRYRes);

                // Triple-screen sizes are always saved to the profile, even when the plugin is
                // absent or its TOML file failed to parse.
                launcherProfileIniFile.WriteValueBool("openRBRTriples", "Enabled", TriplesEnabled);
                launcherProfileIniFile.WriteValueBool("openRBRTriples", "NVIDIASurround", TriplesNVIDIASurround);
                launcherProfileIniFile.WriteValueInt("openRBRTriples", "BezelSize", TriplesBezelSize);
                launcherProfileIniFile.WriteValueInt("openRBRTriples", "LeftXRes", TriplesLeftXRes);
                launcherProfileIniFile.WriteValueInt("openRBRTriples", "LeftYRes", TriplesLeftYRes);
                launcherProfileIniFile.WriteValueInt("openRBRTriples", "CenterXRes", TriplesCenterXRes);
                launcherProfileIniFile.WriteValueInt("openRBRTriples", "CenterYRes", TriplesCenterYRes);
                launcherProfileIniFile.WriteValueInt("openRBRTriples", "RightXRes", TriplesRightXRes);
                launcherProfileIniFile.WriteValueInt("openRBRTriples", "RightYRes", TriplesRightYRes);
                // Stores the earlier cube-map index in the profile so it can be brought back
                // later.
                launcherProfileIniFile.WriteValueInt("openRBRTriples", "SavedCubicEnvMapsValue", RBRCubicEnvironmentMapsIdxPrevious);

                // write triples config
                if (PluginExists("openRBRTriples") && openRbrTriplesConfigToml != null) {

                    // An absent or non-array "screen" node is replaced by an empty array, which
                    // then produces three new tables.
                    TomlNode screenArrayNode = openRbrTriplesConfigToml["screen"];
                    TomlArray screenArray = ((screenArrayNode != null) && screenArrayNode.IsArray) ? screenArrayNode as TomlArray : new TomlArray();

                    // Existing tables are reused only when there are exactly three, so keys set by
                    // hand in them survive. Any other count starts from new tables.
                    TomlNode screenTable1 = screenArray.ChildrenCount != 3 ? new TomlTable() : screenArray[0];
                    screenTable1["w"] = TriplesLeftXRes;
                    screenTable1["h"] = TriplesLeftYRes;
                    // Without Surround the centre screen is at x=0, the left at minus the centre
                    // width and the right at plus the centre width. With Surround they are laid
                    // out from 0 to the right.
                    screenTable1["x"] = TriplesNVIDIASurround ? 0 : -TriplesCenterXRes;
                    screenTable1["y"] = 0;
                    // Crops whatever the left screen cannot show. For example, a render width of
                    // 2000 and a left width of 1920 give cropx 80; a negative result is clamped to
                    // 0.
                    screenTable1["cropx"] = Math.Max(0, useResX - TriplesLeftXRes);
                    screenTable1.Delete("primary");

                    TomlNode screenTable2 = screenArray.ChildrenCount != 3 ? new TomlTable() : screenArray[1];
                    // The centre width includes two bezels, matching the render width computed in
                    // the triples resolution branch.
                    screenTable2["w"] = TriplesCenterXRes + TriplesBezelSize * 2;
                    screenTable2["h"] = TriplesCenterYRes;
                    screenTable2["x"] = TriplesNVIDIASurround ? TriplesLeftXRes : 0;
                    screenTable2["y"] = 0;
                    // Only the centre table is marked primary; the key is deleted from the other
                    // two.
                    screenTable2["primary"] = true;

                    TomlNode screenTable3 = screenArray.ChildrenCount != 3 ? new TomlTable() : screenArray[2];
                    screenTable3["w"] = TriplesRightXRes;
                    screenTable3["h"] = TriplesRightYRes;
                    // With Surround, for example widths 1920 each and bezel 40, the right screen
                    // starts at 1920 + 1920 + 80 = 3920.
                    screenTable3["x"] = TriplesNVIDIASurround ? (TriplesLeftXRes + TriplesCenterXRes + TriplesBezelSize * 2) : TriplesCenterXRes;
                    screenTable3["y"] = 0;
                    screenTable3.Delete("primary");

                    // A new array always replaces the old one, so the file ends up with exactly
                    // three screen entries.
                    TomlArray tmpScreenArray = new TomlArray();
                    tmpScreenArray.AddRange(new TomlNode[] { screenTable1, screenTable2, screenTable3 });

                    // Assigning replaces the node in the parsed table; every other key of the file
                    // is kept and written back.
                    openRbrTriplesConfigToml["screen"] = tmpScreenArray;

                    // This inner handler keeps a write failure local: the error is shown and the
                    // remaining settings are still applied.
                    try {
                        using (System.IO.StreamWriter writer = System.IO.File.CreateText(RBRRootPath + @"\Plugins\openrbrtriples.toml")) {
                            openRbrTriplesConfigToml.WriteTo(writer);
                            writer.Flush();
                        }
                    } catch (Exception ex) {
                        // The error box is shown whatever IsDebugMode is; only the log lines
                        // depend on it.
                        MessageBox.Show(ex.Message, "Error - File write", MessageBoxButton.OK, MessageBoxImage.Error);
                        if (IsDebugMode) FileTools.DebugOutput("ERROR. File write error in plugins/openrbrtriples.toml file");
                        if (IsDebugMode) FileTools.DebugOutput(ex.ToString());
                    }
                }
                if (IsDebugMode) FileTools.DebugOutput("Writing digidash options");
                // copy digidash files if needed
                if (string.Compare(RBRFullDigidashRaceStyle, "custom", true) != 0 && String.Compare(RBRFullDigidashRaceStyle, "disabled", true) != 0) {
                    // For any race style other than custom or disabled (case-insensitive), the
                    // default PC_*.dds and PC_*.bnk files are copied into Generic before the
                    // styles are applied.
                    FileTools.CopyFiles(RBRRootPath + @"\tornevan\Dashboards\Default full\Generic", RBRRootPath + @"\Generic", "PC_*.dds");
                    FileTools.CopyFiles(RBRRootPath + @"\tornevan\Dashboards\Default full\Generic", RBRRootPath + @"\Generic", "PC_*.bnk");
                }

                // Replay is applied before race, so whatever the race call writes last takes
                // effect where both touch the same files.
                ApplyDigidashSetup(RBRFullDigidashReplayStyle, "digidash", "replay");
                ApplyDigidashSetup(RBRFullDigidashRaceStyle, "digidash", "race");

                // The VR plugin status is applied after the dashboards are set up.
                ApplyVRPluginStatus(IsVRPluginEnabled());

                // Selected digidashes
                launcherProfileIniFile.WriteValue("RichardBurnsRally", "FullDigidashRaceStyle", RBRFullDigidash2DRaceStyle);
                // The race key gets the 2D race style, while RBRFullDigidashRaceStyle is the one
                // passed to the setup call above.
                launcherProfileIniFile.WriteValue("RichardBurnsRally", "FullDigidashReplayStyle", RBRFullDigidashReplayStyle);
                launcherProfileIniFile.WriteValue("RichardBurnsRally", "FullDigidashVRRaceStyle", RBRFullDigidashVRRaceStyle);
                // Records whether 2D positions are used for the dashboard in VR.
                launcherProfileIniFile.WriteValueBool("RBRvr", "Digidash2DVRPositions", RBRDigidash2DVRPositions);

                // instant replay functionality
                // set showReplayHUD to enabled if "Replay" options are enabled for either the Digidash or Gaugerplugin
                paceNoteIniFile.WriteValueBool("SETTINGS", "showReplayHUD", (RBRMiniDigidashReplayStyle != "Disabled") || (RBRFullDigidashReplayStyle != "Disabled"), INIFile.BoolValueType.OneZero);

                if (IsDebugMode) FileTools.DebugOutput("Writing GaugerPlugin options");
                // An enabled plugin with both styles "Disabled" is switched to "Full - 2 columns"
                // for both before anything is written, and these properties keep the new values.
                if (GetEnableDisablePluginStatus("GaugerPlugin") && RBRGaugerPluginRaceStyle == "Disabled" && RBRGaugerPluginReplayStyle == "Disabled") {
                    // This behaviour caused a lot of confusion/headaches
                    RBRGaugerPluginRaceStyle = "Full - 2 columns";
                    RBRGaugerPluginReplayStyle = "Full - 2 columns";
                }
                // Replay is applied before race, the same order as the dashboard calls.
                ApplyGaugerPluginSetup(RBRGaugerPluginReplayStyle, "replay");
                ApplyGaugerPluginSetup(RBRGaugerPluginRaceStyle, "race");
                launcherProfileIniFile.WriteValue("GaugerPlugin", "RaceStyle", RBRGaugerPluginRaceStyle);
                launcherProfileIniFile.WriteValue("GaugerPlugin", "ReplayStyle", RBRGaugerPluginReplayStyle);

                // Visibility is derived from the style names; any name other than "Disabled"
                // counts as visible.
                bool gaugesInReplays = RBRGaugerPluginReplayStyle != "Disabled";
                bool gaugesDuringRaces = RBRGaugerPluginRaceStyle != "Disabled";
                INIFile gaugerPluginCfgIniFile = new INIFile(RBRRootPath + "\\Plugins\\GaugerPlugin.cfg");
                INIFile gaugerPluginCfgReplayIniFile = new INIFile(RBRRootPath + "\\Plugins\\GaugerPlugin_replay.cfg");

                // bool.ToString().ToLower() gives "true" or "false". PluginEnable is true when
                // either mode is visible.
                gaugerPluginCfgIniFile.WriteValue("Misc", "PluginEnable", (gaugesInReplays || gaugesDuringRaces).ToString().ToLower(), false);
                gaugerPluginCfgIniFile.WriteValue("Misc", "VisibleInReplays", gaugesInReplays.ToString().ToLower(), false);
                gaugerPluginCfgIniFile.WriteValue("Misc", "VisibleInRaces", gaugesDuringRaces.ToString().ToLower(), false);

                // Both cfg files get the same three flags, so race and replay stay consistent.
                gaugerPluginCfgReplayIniFile.WriteValue("Misc", "PluginEnable", (gaugesInReplays || gaugesDuringRaces).ToString().ToLower(), false);
                gaugerPluginCfgReplayIniFile.WriteValue("Misc", "VisibleInReplays", gaugesInReplays.ToString().ToLower(), false);
                gaugerPluginCfgReplayIniFile.WriteValue("Misc", "VisibleInRaces", gaugesDuringRaces.ToString().ToLower(), false);

                if (GetEnableDisablePluginStatus("GaugerPlugin") && !gaugesInReplays && !gaugesDuringRaces) {
                    SetEnableDisablePluginStatus("GaugerPlugin", false);
                }

                /**
                * Write HUD options
                */
                if (IsDebugMode) FileTools.DebugOutput("Writing RBRHUD options");
                // Write Damage HUD options
                launcherProfileIniFile.WriteValue("RBRHUD", "DamageHUDStyle", RBRDamageHUDRaceStyle);
                launcherProfileIniFile.WriteValue("RBRHUD", "DamageHUDStyle_Replay", RBRDamageHUDReplayStyle);
                // The style name doubles as the texture folder name; "Disabled" and "Custom" never
                // overwrite that key.
                if (RBRDamageHUDRaceStyle != "Disabled" && RBRDamageHUDRaceStyle != "Custom" && cardamagehudIniFile.FileExists) {
                    cardamagehudIniFile.WriteValue("MAIN", "TextureFolderName", RBRDamageHUDRaceStyle, false);
                }
                // A Custom style leaves both damage HUD files untouched, so values edited by hand
                // survive.
                if (RBRDamageHUDRaceStyle != "Custom" && cardamagehudIniFile.FileExists) {
                    // Both damage HUDs are enabled or disabled together.
                    cardamagehudIniFile.WriteValueBool("MAIN", "Enabled", RBRDamageHUDRaceStyle != "Disabled", INIFile.BoolValueType.OneZero);
                    damagedparttablehudIniFile.WriteValueBool("MAIN", "Enabled", RBRDamageHUDRaceStyle != "Disabled", INIFile.BoolValueType.OneZero);
                }

                // Write Gauges HUD options
                launcherProfileIniFile.WriteValueInt("RBRHUD", "GaugesHUDStyle", RBRShowGaugesHUDRace);
                launcherProfileIniFile.WriteValueInt("RBRHUD", "GaugesHUDStyle_Replay", RBRShowGaugesHUDReplay);
                // A setting of 2 leaves the key untouched; 0 writes 0 and any other value writes
                // 1. Race and replay are handled separately.
                if (RBRShowGaugesHUDRace != 2 && gaugesIniFile.FileExists) {
                    gaugesIniFile.WriteValueBool("MAIN", "DuringRace", RBRShowGaugesHUDRace != 0, INIFile.BoolValueType.OneZero);
                }
                if (RBRShowGaugesHUDReplay != 2 && gaugesIniFile.FileExists) {
                    gaugesIniFile.WriteValueBool("MAIN", "Replay", RBRShowGaugesHUDReplay != 0, INIFile.BoolValueType.OneZero);
                }

                // Enabled is rewritten unless both settings are 2, and it is 1 when either mode is
                // non-zero.
                if (RBRShowGaugesHUDRace != 2 || RBRShowGaugesHUDReplay != 2) {
                    if (gaugesIniFile.FileExists) {
                        gaugesIniFile.WriteValueBool("MAIN", "Enabled", RBRShowGaugesHUDRace != 0 || RBRShowGaugesHUDReplay != 0, INIFile.BoolValueType.OneZero);
                    }
                }

                // Write tire HUD options
                if (RBRShowTireHUDRace == 2 || RBRShowTireHUDReplay == 2) {
                    // If either tyre setting is 2, both become 2, so the file is left alone and
                    // the profile keeps the two settings in step.
                    RBRShowTireHUDRace = RBRShowTireHUDReplay = 2;
                }
                launcherProfileIniFile.WriteValueInt("RBRHUD", "TireHUDStyle", RBRShowTireHUDRace);
                launcherProfileIniFile.WriteValueInt("RBRHUD", "TireHUDStyle_Replay", RBRShowTireHUDReplay);
                // Same rule as the gauges: no write when both are 2, otherwise Enabled is 1 when
                // either is non-zero.
                if (RBRShowTireHUDRace != 2 || RBRShowTireHUDReplay != 2) {
                    if (tireIniFile.FileExists) {
                        tireIniFile.WriteValueBool("MAIN", "Enabled", RBRShowTireHUDRace != 0 || RBRShowTireHUDReplay != 0, INIFile.BoolValueType.OneZero);
                    }
                }
                /**
                 * Write cockpit options
                 */
                if (IsDebugMode) FileTools.DebugOutput("Writing cockpit options");
                // Cockpit visibility is written as integer modes separately for race, replay and
                // VR.
                ngpCarMenuIniFile.WriteValueInt("Default", "CockpitSteeringWheel", NGPCockpitShowRacingSteeringWheel);
                ngpCarMenuIniFile.WriteValueInt("Default", "CockpitWindscreen", NGPCockpitShowRacingWindscreen);
                ngpCarMenuIniFile.WriteValueInt("Default", "CockpitWipers", NGPCockpitShowRacingWipers);

                ngpCarMenuIniFile.WriteValueInt("Default", "CockpitSteeringWheel_Replay", NGPCockpitShowReplaySteeringWheel);
                ngpCarMenuIniFile.WriteValueInt("Default", "CockpitWindscreen_Replay", NGPCockpitShowReplayWindscreen);
                ngpCarMenuIniFile.WriteValueInt("Default", "CockpitWipers_Replay", NGPCockpitShowReplayWipers);

                ngpCarMenuIniFile.WriteValueInt("Default", "CockpitSteeringWheel_VR", NGPCockpitShowVRSteeringWheel);
                ngpCarMenuIniFile.WriteValueInt("Default", "CockpitWindscreen_VR", NGPCockpitShowVRWindscreen);
                ngpCarMenuIniFile.WriteValueInt("Default", "CockpitWipers_VR", NGPCockpitShowVRWipers);

                // Despite the key name, the value comes from the disable-shaking option, written
                // as 1 or 0.
                ngpCarMenuIniFile.WriteValueBool("Default", "CockpitCameraShaking", NGPCockpitDisableCameraShaking, INIFile.BoolValueType.OneZero);
                // The VR camera-shake key reuses VRDisableCamShake, the same flag written to
                // RBRvr.cfg earlier.
                ngpCarMenuIniFile.WriteValueBool("Default", "CockpitCameraShaking_VR", VRDisableCamShake, INIFile.BoolValueType.OneZero);

                ngpCarMenuIniFile.WriteValueBool("Default", "CockpitOverrideFOV", NGPCockpitOverrideFOV, INIFile.BoolValueType.OneZero);
                ngpCarMenuIniFile.WriteValueFloat("Default", "CockpitOverrideFOVValue", NGPCockpitOverrideFOVValue);

                ngpCarMenuIniFile.WriteValueBool("Default", "CockpitOverrideFOV_VR", NGPCockpitOverrideVRFOV, INIFile.BoolValueType.OneZero);
                ngpCarMenuIniFile.WriteValueFloat("Default", "CockpitOverrideFOVValue_VR", NGPCockpitOverrideVRFOVValue);

                // Write DrivingAssist steering wheel rotation options - DrivingAssist plugin reads from misc/lm_driver.ini, not from the plugin's config file
                rbrDriverFile.WriteValueInt("Settings", "Default Max Steeringwheel degrees", RBRSteeringWheelRotation / 2);
                // Both keys get half the configured rotation, using integer division: 900 becomes
                // 450, and 901 also becomes 450.
                rbrDriverFile.WriteValueInt("Settings", "Max Steeringwheel degrees", RBRSteeringWheelRotation / 2);

                ngpCarMenuIniFile.WriteValueBool("Default", "HideUnlitDigidashWarningIcons", RBRDigidashHideUnlitWarningIcons, INIFile.BoolValueType.OneZero);
                launcherProfileIniFile.WriteValueInt("TorneVan", "ShowInGameRaceClock", RBRShowInGameRaceClock);
                launcherProfileIniFile.WriteValueInt("TorneVan", "ShowInGameRaceClock_Replay", RBRShowInGameRaceClockReplay);

                // Write camera countdown
                int[] defaultCountdownCam = { 10, 5, 3, 4, 1 };
                // The index picks from a fixed table; 2 gives 3, and 5 or more falls back to 10.
                int useCountdownCam = NGPDefaultCountdownCam < 5 ? defaultCountdownCam[NGPDefaultCountdownCam] : 10;
                ngpCarMenuIniFile.WriteValueInt("Default", "DefaultCountdownCam", useCountdownCam);

                // Water Gauge settings
                float tmpMaxWaterTemperature = 0;

                // Unit indexes go to NGPCarMenu as they stand; the gauge files below only get true
                // or false for index 1.
                ngpCarMenuIniFile.WriteValueInt("Default", "DistanceUnit", NGPDistanceUnitIdx);
                ngpCarMenuIniFile.WriteValueInt("Default", "TemperatureUnit", NGPTemperatureUnitIdx);

                // Only preset gauge styles get unit keys; "disabled" and "custom" (any case) keep
                // the values in the file.
                if (String.Compare(RBRGaugerPluginRaceStyle, "disabled", true) != 0 && String.Compare(RBRGaugerPluginRaceStyle, "custom", true) != 0) {
                    gaugerPluginCfgIniFile.WriteValue("Gauge", "UseMilePerHour", (NGPDistanceUnitIdx == 1).ToString().ToLower(), false);
                    gaugerPluginCfgIniFile.WriteValue("Gauge", "UseDegreeFahrenheit", (NGPTemperatureUnitIdx == 1).ToString().ToLower(), false);
                    if (NGPTemperatureUnitIdx == 1) {
                        // A missing MaxWaterTemperature reads as 0.
                        tmpMaxWaterTemperature = gaugerPluginCfgIniFile.ReadValueFloat("Gauge", "MaxWaterTemperature", 0, false);
                        // The stored value is converted with F = C × 1.8 + 32. For example, 100
                        // becomes 212 and a missing value becomes 32.
                        gaugerPluginCfgIniFile.WriteValue("Gauge", "MaxWaterTemperature", (tmpMaxWaterTemperature * 1.8 + 32).ToString(), false);
                    }
                }

                // Same unit handling for the replay cfg, with the replay style as the condition.
                if (String.Compare(RBRGaugerPluginReplayStyle, "disabled", true) != 0 && String.Compare(RBRGaugerPluginReplayStyle, "custom", true) != 0) {
                    gaugerPluginCfgReplayIniFile.WriteValue("Gauge", "UseMilePerHour", (NGPDistanceUnitIdx == 1).ToString().ToLower(), false);
                    gaugerPluginCfgReplayIniFile.WriteValue("Gauge", "UseDegreeFahrenheit", (NGPTemperatureUnitIdx == 1).ToString().ToLower(), false);
                    if (NGPTemperatureUnitIdx == 1) {
                        tmpMaxWaterTemperature = gaugerPluginCfgReplayIniFile.ReadValueFloat("Gauge", "MaxWaterTemperature", 0, false);
                        gaugerPluginCfgReplayIniFile.WriteValue("Gauge", "MaxWaterTemperature", (tmpMaxWaterTemperature * 1.8 + 32).ToString(), false);
                    }
                }

                /**
                * Write control options
                */
                if (IsDebugMode) FileTools.DebugOutput("Writing control options");
                // Axis inversion flags go to Input.ini as True/False.
                rbrInputIniFile.WriteValueBool("Settings", "InvertThrottleAxis", RBRControlThrottleInverted, INIFile.BoolValueType.TrueFalse);
                rbrInputIniFile.WriteValueBool("Settings", "InvertBrakeAxis", RBRControlBrakeInverted, INIFile.BoolValueType.TrueFalse);
                rbrInputIniFile.WriteValueBool("Settings", "InvertClutchAxis", RBRControlClutchInverted, INIFile.BoolValueType.TrueFalse);
                rbrInputIniFile.WriteValueBool("Settings", "InvertHandbrakeAxis", RBRControlHandbrakeInverted, INIFile.BoolValueType.TrueFalse);
                // The split-trigger option is written as 1 or 0 through the integer writer.
                ngpCarMenuIniFile.WriteValueInt("Default", "SplitCombinedThrottleBrakeAxis", NGPSplitXInputTriggers ? 1 : 0);
                ngpCarMenuIniFile.WriteValueInt("Default", "PauseKeyFreezeFrame", NGPPauseKeyFreezeFrameMode);

                // Write ShowMouseCursorMinMoveDistance
                if (NGPAutohideMouseCursor && NGPShowMouseCursorMinMoveDistance <= 0) {
                    // With autohide on, a distance of 0 or less is corrected to 10 in the property
                    // itself.
                    NGPShowMouseCursorMinMoveDistance = 10;
                }

                /**
                * Write additional control options
                */
                if (IsDebugMode) FileTools.DebugOutput("Writing additional control options");
                // With autohide off, 0 is written and the stored distance property keeps its
                // value.
                ngpCarMenuIniFile.WriteValueInt("Default", "ShowMouseCursorMinMoveDistance", NGPAutohideMouseCursor ? NGPShowMouseCursorMinMoveDistance : 0);
                velvetraIniFile.WriteValueBool("drive", "pausecountdown", VELVETRAPauseCountdown, INIFile.BoolValueType.TrueFalse);

                // Release keys are combined as bits: handbrake 1, pause 2, ignition 4. Handbrake
                // and ignition give 5; all three give 7.
                int tmpReleaseButtons = 0;
                if (VELVETRAPauseCountdownReleaseKeyHandbrake) tmpReleaseButtons |= 1;
                if (VELVETRAPauseCountdownReleaseKeyPause) tmpReleaseButtons |= 2;
                if (VELVETRAPauseCountdownReleaseKeyIgnition) tmpReleaseButtons |= 4;
                // The mask is written even when the pause countdown is off.
                velvetraIniFile.WriteValueInt("drive", "pausecountdownreleasebuttons", tmpReleaseButtons);

                // The force-feedback flag is always written; the adaptive FFB keys below depend on
                // the NGP version.
                rbrIniFile.WriteValueBool("Settings", "ForceFeedback", RBRUseFFB, INIFile.BoolValueType.TrueFalse);
                // The adaptive FFB keys are written only for NGP versions 1 to 769; version 0 and
                // 770 or later skip them.
                if (NGPVersion > 0 && NGPVersion < 770) {
                    rbrIniFile.WriteValueBool("NGP", "adaptiveFFB", FIXAdaptiveFFB, INIFile.BoolValueType.OneZero);
                    rbrIniFile.WriteValueInt("NGP", "ffbBufferCycles", FIXAdaptiveFFBBufferCycles);
                    rbrIniFile.WriteValueInt("NGP", "ffbMinFPS", FIXAdaptiveFFBMinFPS);
                }
                // Deadzone percentages become fractions: 5 becomes 0.05.
                rbrIniFile.WriteValueFloat("NGP", "ffbDeadZone", FIXFFBDeadzone / 100.0f);
                rbrIniFile.WriteValueFloat("NGP", "ffbDeadZoneThreshold", FIXFFBDeadzoneThreshold / 100.0f);

                /*
                    write the new 0.99m options
                 */
                rbrIniFile.WriteValueInt("NGP", "inputRate", NGPInputRate);
                // Input rate, FFB rate and per-surface sensitivities are written with no version
                // check.
                rbrIniFile.WriteValueInt("NGP", "ffbRate", NGPFFBRate);
                rbrIniFile.WriteValueInt("NGP", "ForceFeedbackSensitivityGravel", RBRSensitivityGravelFFB);
                rbrIniFile.WriteValueInt("NGP", "ForceFeedbackSensitivityTarmac", RBRSensitivityTarmacFFB);
                rbrIniFile.WriteValueInt("NGP", "ForceFeedbackSensitivitySnow", RBRSensitivitySnowFFB);

                // New 0.60 option - DeadzoneByTimeMSecGearShift
                ngpCarMenuIniFile.WriteValueInt("Default", "DeadzoneByTimeMSecGearShift", NGPOverrideDeadzoneByTimeMSecGearShift ? NGPDeadzoneByTimeMSecGearShift : 0);

                // New 0.61 option - NGPCarMenu
                ngpCarMenuIniFile.WriteValueBool("Default", "AdjustSteeringRotation", NGPAdjustSteeringRotation, INIFile.BoolValueType.OneZero);
                ngpCarMenuIniFile.WriteValueInt("Default", "WheelProtocol", NGPAdjustSteeringRotationProtocol);

                /**
                 * Write NGP plugin options
                 */
                if (IsDebugMode) FileTools.DebugOutput("Writing enabled and disabled plugin options");
                // Each plugin entry is applied to the game's plugin setup and also stored under
                // the key "Plugins.<name>.Enabled" with the checkbox value as text.
                foreach (CheckBoxListItem checkBoxListItem in PluginsList) {
                    ApplyEnableDisablePlugin(checkBoxListItem.ItemText, checkBoxListItem.ItemChecked);
                    Set("Plugins." + checkBoxListItem.ItemText + ".Enabled", checkBoxListItem.ItemChecked.ToString());
                }

                if (IsDebugMode) FileTools.DebugOutput($"Writing launcher config profile file {LauncherProfileName}");
                // An empty profile name saves the property values to default.ini.
                WriteProfilePropertyValues(RBRRootPath + @"\tornevan\Configs\" + (String.IsNullOrEmpty(LauncherProfileName) ? "default" : LauncherProfileName) + ".ini");

                // Cleared only when every write got through, so after a failure the changes
                // still count as pending.
                PendingChanges = false;
                // Reached only when no step threw; the finally block clears the flag on the error
                // path.
                IsApplyingSettings = false;

                // this will help to re-do PreLoad AutoExecApps checks
                if (((ApplicationViewModel)Application.Current.MainWindow.DataContext).SelectedPage.GetType().Name == "CockpitDashboardViewModel") {
                    // Only when the current page's view model type is named
                    // "CockpitDashboardViewModel" is the file-monitor worker woken to re-run its
                    // pre-load checks.
                    if (IsDebugMode) FileTools.DebugOutput("WorkerThread signal");
                    FileMonitorThread.WorkerThreadSignalEvent.Set();
                }
            } catch (System.IO.IOException ex) {
                // IO errors are reported with a file-write title. Both handlers log whatever
                // IsDebugMode is and keep a timestamped copy of the log. PendingChanges stays
                // true.
                MessageBox.Show(ex.Message, "Error - File write", MessageBoxButton.OK, MessageBoxImage.Error);
                FileTools.DebugOutput("ERROR IOException while writing configuration options.");
                FileTools.DebugOutput(ex.ToString());
                FileTools.PreserveDebugLogfileWithTimestamp();
            } catch (Exception ex) {
                // Any other failure, such as an int.Parse on a malformed window position, ends the
                // apply here; files written before the failure keep their new values.
                MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                FileTools.DebugOutput("ERROR Exception while writing configuration options");
                FileTools.DebugOutput(ex.ToString());
                FileTools.PreserveDebugLogfileWithTimestamp();
            } finally {
                // Resets the flag whether the run succeeded, returned early inside the try, or
                // threw.
                IsApplyingSettings = false;
            }
            // Also logged after an error was handled above, since both handlers let execution
            // continue to this point.
            if (IsDebugMode) FileTools.DebugOutput("Completed writing all configuration options");
        }
    }
}
