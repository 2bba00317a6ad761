using AlriRex.Behaviors;
using AlriRex.Translations;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

using AdonisUI.Controls;

using Microsoft.Win32;

namespace AlriRex
{
	public class RegistryModifier
	{
		/// <summary>
		/// Returns an empty string when no wheel model is chosen ("[model]" as it stands) or when
		/// the model's .reg file is missing. Callers treat empty as "do nothing". A missing file
		/// also shows a warning naming the expected path.
		/// </summary>
		private static string GetFFBFixRegistryFileName(string wheelModelName)
		{
			if (string.IsNullOrEmpty(wheelModelName) ||
				wheelModelName == "[model]")
			{
				return string.Empty;
			}

			string regFileName = VELVETRAConfigData.Obj.RBRRootPath + "\\tornevan\\VELVETRAControlConfig\\registry\\" + wheelModelName + ".reg";
			if (!System.IO.File.Exists(regFileName))
			{
				AdonisUI.Controls.MessageBox.Show(string.Format(Lang.T("ErrorMsg_FileNotFound"), regFileName), "GalveVia_Launcher - FFB compatibility fix", MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.None);
				return string.Empty;
			}

			return regFileName;
		}

		/// <summary>
		/// Collects every section header, such as "[HKEY_CURRENT_USER\...]", in file order with
		/// duplicates kept. A header with nothing between the brackets is skipped.
		/// </summary>
		private static List<string> GetListOfRegistryKeyNames(string regFileName)
		{
			List<string> keys = new List<string>();
			using (StreamReader sr = new StreamReader(regFileName))
			{
				string line;
				while ((line = sr.ReadLine()) != null)
				{
					string tline = line.Trim();
					if (!string.IsNullOrEmpty(tline))
					{
						if (tline.Length >= 3 && tline[0] == '[' && tline[tline.Length - 1] == ']')
						{
							string tline2 = tline.Substring(1, tline.Length - 2).Trim();
							if (!string.IsNullOrEmpty(tline2))
							{
								keys.Add(tline2);
							}
						}
					}
				}
			}
			return keys;
		}

		/// <summary>
		/// Make a local copy of the registry data for all keys that are in regFileName
		/// File format is UTF-16 LE as with other .reg files
		/// The reference is regedit's own exports for the entire tree
		/// </summary>
		/// <param name="regFileName">Full path to a Much Ado reg file</param>
		/// <param name="bakRegFileName">Full path for the backup file</param>
		private static void BackupRegistryKeys(string regFileName, string bakRegFileName)
		{
			// Each key is exported on its own to the .tmp file and then appended to the backup.
			// The .tmp file of the previous key is deleted first, so a key that fails to export
			// adds nothing.
			List<string> keys = GetListOfRegistryKeyNames(regFileName);
			string bakRegFileName2 = bakRegFileName + ".tmp";
			using (StreamWriter sw = new StreamWriter(bakRegFileName, false, System.Text.Encoding.Unicode))
			{
				// The combined backup gets one header line. The header of each per-key export is
				// filtered out below, so it does not repeat inside the file.
				sw.WriteLine("Windows Registry Editor Version 5.00");
				sw.WriteLine("");
				foreach (string key in keys)
				{
					File.Delete(bakRegFileName2);
					LaunchRegistryTool("export \"" + key + "\"", bakRegFileName2, " /y");
					if (File.Exists(bakRegFileName2))
					{
						string[] lines = File.ReadLines(bakRegFileName2).Where(line => !line.StartsWith("Windows Registry Editor Version", StringComparison.InvariantCultureIgnoreCase)).ToArray();
						foreach (string line in lines)
						{
							sw.WriteLine(line);
						}
					}
				}
				sw.Close();
			}
			// The temp file is removed only after all keys are processed, because every export
			// reuses it.
			if (File.Exists(bakRegFileName2))
			{
				File.Delete(bakRegFileName2);
			}
		}

		/// <summary>
		/// Read the file in regFileName and generate a removal file to removalRegFileName.
		/// The removal file approach is equivalent to typing:
		/// 
		///   reg delete "registry key" /f [/v valueName]
		/// 
		/// Tecnically we could keep this simple and just make the file delete the key names that
		/// are defined in regFileName, but this would also delete those values that the client
		/// might have chosen to include additionally to the key from this file.
		/// </summary>
		/// <param name="regFileName"></param>
		/// <param name="removalRegFileName"></param>
		private static void CreateRemovalRegistryFile(string regFileName, string removalRegFileName)
		{
			// Rewrites the fix file so that importing it removes only the values the fix sets. Key
			// header lines are copied unchanged, so the keys themselves stay in place. Blank lines
			// and the version header are copied as they are.
			using(StreamReader sr = new StreamReader(regFileName))
			using (StreamWriter sw = File.CreateText(removalRegFileName))
			{
				string line;
				bool continuation = false;
				while ((line = sr.ReadLine()) != null)
				{
					string tline = line.Trim();
					if (continuation)
					{
						// The rest of a value spanning several lines, which its deletion covers.
						continuation = tline.EndsWith('\\');
						continue;
					}
					if (!string.IsNullOrEmpty(tline) && 
						!tline.StartsWith("Windows Registry Editor Version", StringComparison.OrdinalIgnoreCase)
						)
					{
						if (tline[0] != '[')
						{
							int splitPos = tline.IndexOf('=');
							// Requiring text before '=' keeps the value name. For example,
							// "FFB"=dword:00000001 becomes "FFB"=-, which in .reg syntax deletes
							// just that value. "@=..." maps to "@=-".
							if (splitPos > 0)
							{
								continuation = tline.EndsWith('\\');
								tline = tline.Substring(0, splitPos + 1) + "-";
							}
						}
					}
					sw.WriteLine(tline);
				}
			}
		}

		/// <summary>
		/// Execute reg.exe with the given parameters.
		/// </summary>
		/// <param name="regCommand">Command to execute through reg.exe. E.g. "export" or "import"  </param>
		/// <param name="fileName">Registry key file</param>
		private static void LaunchRegistryTool(string regCommand, string fileName, string trailingArg = "")
		{
			// CreateNoWindow only takes effect when UseShellExecute is false. WaitForExit blocks
			// until reg.exe finishes, so an exported file is complete before the caller reads it.
			// Example arguments: export "HKCU\Key" "x.bak.tmp" /y.
			ProcessStartInfo startInfo = new ProcessStartInfo();
			startInfo.CreateNoWindow = true;
			startInfo.UseShellExecute = false;
			startInfo.FileName = "reg.exe";
			startInfo.WindowStyle = ProcessWindowStyle.Normal;
			startInfo.Arguments = $"{regCommand} \"{fileName}\"{trailingArg}";
			using (Process exeProcess = Process.Start(startInfo))
			{
				exeProcess.WaitForExit();
			}
		}

		/// <summary>
		/// Open registry chenge file and enable the fix so that FFB works despite the current SteerPal™ status.
		/// </summary>
		public static void ActivateSteeringWheelFFBFix(string wheelModelName)
		{
			string regFileName = GetFFBFixRegistryFileName(wheelModelName);
			if (string.IsNullOrEmpty(regFileName))
			{
				return;
			}

			if (!HelperFunctions.ShowCustomConfirmationMessageBox("Activate " + wheelModelName + " FFB compatibility registry fix? " +
				"You may see another Windows confirmation prompt when the fix is being activated", 
				"Activate FFB compatibility fix", "Activate", "Cancel", true))
			{
				return;
			}

			try
			{
				// Create a registry backup first
				string bakRegFileName = Path.GetDirectoryName(regFileName) + "\\_" + wheelModelName + ".bak";
				// The backup is written only once. Later runs would otherwise overwrite the
				// pre-fix registry state with already-fixed values.
				if (!File.Exists(bakRegFileName))
				{
					// Try to create the backup only if it does not exists already
					BackupRegistryKeys(regFileName, bakRegFileName);
				}

				// Hacking the URL handling. Internally this calls Process.Start(), which is good enough
				HyperlinkExtension.ProcessURIHyperlink(new Uri(regFileName), false);
			}
			catch (Exception ex)
			{
				AdonisUI.Controls.MessageBox.Show(ex.Message, "Registry access error", MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.None);
			}
		}

		/// <summary>
		/// Open registry change file and disable the fix by removing the values it added.
		/// </summary>
		public static void DeactivateSteeringWheelFFBFix(string wheelModelName)
		{
			string regFileName = GetFFBFixRegistryFileName(wheelModelName);
			if (string.IsNullOrEmpty(regFileName))
			{
				return;
			}

			if (!HelperFunctions.ShowCustomConfirmationMessageBox("Deactivate " + wheelModelName + " FFB compatibility registry fix? " +
				"You may see another Windows confirmation prompt when the fix is being deactivated", 
				"Deactivate FFB compatibility fix", "Deactivate", "Cancel", true))
			{
				return;
			}

			try
			{
				// Create a registry backup first
				string bakRegFileName = Path.GetDirectoryName(regFileName) + "\\_" + wheelModelName + ".bak";
				if (!File.Exists(bakRegFileName))
				{
					// Try to create the backup only if it does not exists already
					BackupRegistryKeys(regFileName, bakRegFileName);
				}

				// Hacking the URL handling. Internally this calls Process.Start(), which is good enough
				string removalRegFileName = Path.GetDirectoryName(regFileName) + "\\_" + wheelModelName + "_deactivate.reg";
				// The removal file is generated next to the fix file. It is deleted right after
				// the open call returns, so it is not kept between runs.
				CreateRemovalRegistryFile(regFileName, removalRegFileName);
				if (File.Exists(removalRegFileName))
				{
					HyperlinkExtension.ProcessURIHyperlink(new Uri(removalRegFileName), true);
					File.Delete(removalRegFileName);
				}
			}
			catch (Exception ex)
			{
				AdonisUI.Controls.MessageBox.Show(ex.Message, "Registry access error", MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.None);
			}
		}
	}
}
