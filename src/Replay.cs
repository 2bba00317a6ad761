/*
 * Lists saved replays in a folder and turns each one into a display object. Only .ini metadata
 * files with a matching .rpl file are kept. They are filtered by finish status and keyword, sorted
 * newest first, and loaded from their INI "Replay" section. Each kept file is read twice: once by
 * the filter and again by the loader. When the INI has no rally type, stage name or rally name,
 * these are taken from file-name patterns or stage attributes looked up by map id. DeleteFromDisk
 * removes both the .rpl and the .ini of a replay.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

using AlriRex.Translations;

namespace AlriRex
{
	public class Replays
	{
		public static IEnumerable<Replay> Load(bool hideRetiredRaces = false, string filterKeyword = "")
		{
			// The default folder is "Replays" under the configured root path.
			return Load(Path.Combine(VELVETRAConfigData.Obj.RBRRootPath, "Replays"), hideRetiredRaces, filterKeyword);
		}

		internal static IEnumerable<Replay> Load(string folder, bool hideRetiredRaces, string filterKeyword)
		{
			// Files are filtered and loaded only as the caller iterates. Sorting uses the .ini
			// last write time, not the .rpl time.
			return Directory.EnumerateFiles(folder, "*.ini")
				.Where(iniFile => File.Exists(iniFile.Replace(".ini", ".rpl")))
				.Where(iniFile => Replay.MatchFilterCriterion(iniFile, hideRetiredRaces, filterKeyword))
				.OrderByDescending(iniFile => File.GetLastWriteTime(iniFile))
				.Select(iniFile => Replay.Load(iniFile));
		}
	}

	public class Replay
	{
		public string Filename { get; private set; }
		public string Created { get; private set; }
		public int MapId { get; private set; }
		public string Name { get; private set; }
		public string CarModel { get; private set; }
		public string RallyType { get; private set; }
		public string RallyName { get; private set; }

		// Formatted string, or empty string if no usable value
		public string FinishTime { get; private set; }

		public string Description => string.Format("{0}: {1}{2}{3}{4}{5}{3}{6}{3}{7}{8}", 
			RallyType, 
			Path.GetFileName(Filename), (string.IsNullOrEmpty(RallyName) ? "" : System.Environment.NewLine + RallyName),
			System.Environment.NewLine, 
			Name, (MapId > 0 ? $" ({MapId})" : ""), 
			CarModel,
			Created,
			string.IsNullOrEmpty(FinishTime) ? "" : System.Environment.NewLine + Lang.T("Finish_time") + " " + FinishTime
			);

		/// <summary>
		/// Filename holds the .rpl path, and the .ini path is derived from it. A file that is
		/// already missing is skipped.
		/// </summary>
		internal void DeleteFromDisk()
		{
			List<string> files = new List<string>();
			files.Add(Filename);
			files.Add(Filename.Replace(".rpl", ".ini"));
			foreach (string f in files)
			{
				if (File.Exists(f))
				{
					File.Delete(f);
				}
			}
		}

		public static bool MatchFilterCriterion(string metadataFileName, bool hideRetiredRaces, string filterKeyword)
		{
			// With no filter active, this returns true without opening the file.
			if (!hideRetiredRaces && string.IsNullOrEmpty(filterKeyword))
			{
				return true;
			}

			INIFile iniFile = new INIFile(metadataFileName, INIFile.IniFileType.Ini);

			if (hideRetiredRaces)
			{
				// A missing finish time reads as -1, so hiding retired races also hides replays
				// that have no recorded time.
				if (iniFile.ReadValueFloat("Replay", "FinishTimeSecs", -1) <= 0)
				{
					return false;
				}
			}

			if (string.IsNullOrEmpty(filterKeyword))
			{
				return true;
			}
			// The keyword matches as a case-insensitive substring of Name, CarModel or RallyName,
			// checked in that order, and the first hit wins.
			string value = iniFile.ReadValue("Replay", "Name");
			if (string.IsNullOrEmpty(value) == false)
			{
				if (value.IndexOf(filterKeyword, StringComparison.InvariantCultureIgnoreCase) >= 0) { return true; }
			}
			value = iniFile.ReadValue("Replay", "CarModel");
			if (string.IsNullOrEmpty(value) == false)
			{
				if (value.IndexOf(filterKeyword, StringComparison.InvariantCultureIgnoreCase) >= 0) { return true; }
			}
			value = iniFile.ReadValue("Replay", "RallyName");
			if (string.IsNullOrEmpty(value))
			{
				// This is the same file-name fallback that Load uses, so filtering agrees with the
				// rally name that is displayed.
				value = FallbackLogicRallyName(metadataFileName);
			}
			if (string.IsNullOrEmpty(value) == false)
			{
				if (value.IndexOf(filterKeyword, StringComparison.InvariantCultureIgnoreCase) >= 0) { return true; }
			}
			return false;
		}

		protected static string FallbackLogicRallyType(string metadataFileName)
		{
			string fileNameShort = Path.GetFileNameWithoutExtension(metadataFileName);
			// A marker must follow other text, because an index of 0 fails the test. For example,
			// "velvetra_joe_velvetra_hotlap_x" gives "Hotlap", and any other name that starts with
			// "velvetra_" gives "Online".
			if (fileNameShort.IndexOf("_velvetra_practice_") > 0)
			{
				return "Practice";
			}
			else if (fileNameShort.IndexOf("_velvetra_hotlap_") > 0)
			{
				return "Hotlap";
			}
			else if (fileNameShort.StartsWith("velvetra_", StringComparison.Ordinal))
			{
				return "Online";
			}
			else
			{
				return "Practice";
			}
		}

		protected static string FallbackLogicRallyName(string metadataFileName)
		{
			string rallyName = Path.GetFileNameWithoutExtension(metadataFileName);
			// Example with user name "bob": "velvetra_bob_MyRally_st2_x" loses "velvetra_", then
			// "bob_", leaving "MyRally_st2_x". The regex matches "_st2_" at index 7, so the result
			// is "MyRally".
			if (rallyName.Length > 9 && rallyName.Substring(0, 9) == "velvetra_")
			{
				rallyName = rallyName.Substring(9);
				if (VELVETRAConfigData.Obj.VELVETRAUserName.Length > 0 && rallyName.StartsWith(VELVETRAConfigData.Obj.VELVETRAUserName + "_", StringComparison.Ordinal))
				{
					// Filename has VELVETRA username prefix
					rallyName = rallyName.Substring(VELVETRAConfigData.Obj.VELVETRAUserName.Length + 1);
				}

				// Find the rally name by looking for "st<number>_.*" or "st<number>-.*" or "ST<number>_.*"
				// Last iteration of name was up to first "st<number>[_-]" string in file name
				// Code is lazier in treating "st<number> _" instead of "st<number> -"
				Match matchResult = Regex.Match(rallyName, @"_st\d+_(?!._st\d+_)", RegexOptions.IgnoreCase);

				// With no stage marker, everything after the prefixes is kept. Names without the
				// "velvetra_" prefix give an empty string.
				if (matchResult.Success)
				{
					rallyName = rallyName.Substring(0, matchResult.Index);
				}
			}
			else
			{
				rallyName = string.Empty;
			}
			return rallyName;
		}

		public static Replay Load(string metadataFileName)
		{
			INIFile iniFile = new INIFile(metadataFileName, INIFile.IniFileType.Ini);
			float finishSecs = iniFile.ReadValueFloat("Replay", "FinishTimeSecs", -1);
			string finishTime;
			// The negated test also treats NaN as having no finish time.
			if (!(finishSecs > 0))
			{
				finishTime = "";
			}
			else
			{
				TimeSpan ts = TimeSpan.FromSeconds(finishSecs);
				// For example, 75.5 seconds gives " 01:15.500", with a leading space. Times over
				// an hour use hh:mm:ss.fff.
				finishTime = ts.ToString(finishSecs > 3600 ? @"hh\:mm\:ss\.fff" : @"\ mm\:ss\.fff");
			}

			string rallyType = iniFile.ReadValue("Replay", "RallyType");
			string rallyName = iniFile.ReadValue("Replay", "RallyName");

			int mapId = iniFile.ReadValueInt("Replay", "MapID");
			string stageName = iniFile.ReadValue("Replay", "Name");
			if (string.IsNullOrEmpty(stageName))
			{
				// Try reading XML
				stageName = VELVETRAAttributes.ReadVELVETRAStageAttribute(mapId, "name");
			}

			if (string.IsNullOrEmpty(rallyType))
			{
				// Old/weird replay data
				rallyType = FallbackLogicRallyType(metadataFileName);
			}

			// The rally name is derived only for Online replays. Other types keep an empty INI
			// value.
			if (rallyType == "Online" && string.IsNullOrEmpty(rallyName))
			{
				// Old/weird replay data
				rallyName = FallbackLogicRallyName(metadataFileName);
			}

			Replay replay = new Replay
			{
				Filename = metadataFileName.Replace(".ini", ".rpl"),
			};
			// Created comes from the .ini write time, shown in local time to the minute.
			DateTime saveTime = File.GetLastWriteTime(metadataFileName);
			saveTime = saveTime.ToLocalTime();
			replay.Created = saveTime.ToString(@"yyyy-MM-dd HH\:mm");
			replay.MapId = mapId;
			replay.Name = stageName;
			replay.CarModel = iniFile.ReadValue("Replay", "CarModel");
			replay.RallyType = rallyType;
			replay.RallyName = rallyName;
			replay.FinishTime = finishTime;
			return replay;
		}
	}
}
