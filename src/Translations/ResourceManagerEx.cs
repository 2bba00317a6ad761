/*
 * Serves translated strings from a .resx file read from disk, and falls back to the assembly's
 * embedded resources for any name the file does not define. RefreshResource picks the first
 * existing file among several culture-specific and default candidates under the configured root.
 * It loads that file's data/value pairs into a dictionary and expands ${key} references. The
 * constructor loads the given culture, and calling RefreshResource again switches languages.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Xml.Linq;
using System.IO;

namespace AlriRex.Translations;

/// <summary>
/// Extended version of the ResourceManager, that allows the settings of resources at run-time.
/// </summary>
public class ResourceManagerEx : ResourceManager
{
    /// <summary>   The Data-Dictionary that holds the translation-data, if set. </summary>
    private readonly Dictionary<string, string> dataDictionary;

    /// <summary>   Creates a new ResourceManagerEx. </summary>

    public ResourceManagerEx
    (
        string baseName,
        Assembly assembly,
        CultureInfo culture
    ) : base(baseName, assembly)
    {
        dataDictionary = new Dictionary<string, string>();
        // Reserves room for 100 entries up front; the dictionary still grows beyond that as
        // needed.
        dataDictionary.EnsureCapacity(100);

        RefreshResource(culture);
    }

    /// <summary>   Gets a resource string.  </summary>
    /// <param name="name">     Name of the resource string.
    /// </param>
    /// <param name="culture">  The culture.
    /// </param>
    /// <returns>
    /// The resource string, if exists. In other case null.
    /// </returns>
    public override string? GetString(string name, CultureInfo? culture)
    {
        // Strings loaded from disk win, and the culture argument is only used for the embedded
        // fallback. Literal \n sequences become real line breaks in both cases.
        if (!dataDictionary.TryGetValue(name, out string? result))
        {
            result = base.GetString(name, culture);

            if (result != null)
            {
                result = result.Replace("\\n", "\n");
            }
        }

        return result;
    }

    /// <summary>
    /// Refreshes the langauge-settings manually.
    /// </summary>
    public void RefreshResource
    (
        CultureInfo? culture
    )
    {
        // Example: BaseName "AlriRex.Lang.Main" gives "Lang.Main". Without ".Lang.", IndexOf
        // returns -1, the start becomes 0 and the whole BaseName is used.
        string resourcename = BaseName[(BaseName.IndexOf(".Lang.") + 1)..]; // +1 to skip the '.' so resourcename starts from "Lang."
        string currcult_name = (culture != null) ? culture.Name : CultureInfo.CurrentCulture.Name; // e.g. if str == "en-US"
        string currcult_base = (culture != null) ? culture.TwoLetterISOLanguageName : CultureInfo.CurrentCulture.TwoLetterISOLanguageName; // e.g. if str == "en-US", then this is "en"

        if (VELVETRAConfigData.Obj.IsDebugMode)
        {
            FileTools.DebugOutput($"Locale {resourcename}.{currcult_name}  (baseLang {currcult_base})");
        }

        List<string> filepaths = new List<string>();
        // For culture de-AT the order is: default/X.de-AT, default/X.de, de-AT/X.de-AT, de/X.de,
        // then default/X. Only the first file that exists is loaded; files are not layered.
        filepaths.Add(VELVETRAConfigData.Obj.RBRRootPath + "\\tornevan\\Translations\\default\\" + resourcename + "." + currcult_name + ".resx");
        filepaths.Add(VELVETRAConfigData.Obj.RBRRootPath + "\\tornevan\\Translations\\default\\" + resourcename + "." + currcult_base + ".resx");
        filepaths.Add(VELVETRAConfigData.Obj.RBRRootPath + "\\tornevan\\Translations\\" + currcult_name + "\\" + resourcename + "." + currcult_name + ".resx");
        filepaths.Add(VELVETRAConfigData.Obj.RBRRootPath + "\\tornevan\\Translations\\" + currcult_base + "\\" + resourcename + "." + currcult_base + ".resx");
        filepaths.Add(VELVETRAConfigData.Obj.RBRRootPath + "\\tornevan\\Translations\\default\\" + resourcename + ".resx");

        string resourcepath = "";

        foreach (string path in filepaths)
        {
            if (File.Exists(path))
            {
                resourcepath = path;
                break;
            }
        }

        // Cleared before loading, so a missing or failed file leaves only the embedded resources.
        dataDictionary.Clear();

        try
        {
            if (VELVETRAConfigData.Obj.IsDebugMode)
            {
                FileTools.DebugOutput("Locale file " + resourcepath);
            }

            if (!string.IsNullOrEmpty(resourcepath) && File.Exists(resourcepath))
            {
                XElement fileElement = XElement.Load(resourcepath);

                foreach (XElement dataItem in fileElement.Elements("data"))
                {
                    XAttribute? nameAttr = dataItem.Attribute("name");

                    if (nameAttr != null)
                    {
                        string name = nameAttr.Value;
                        string resString = string.Empty;

                        // When a data element has several value children the last one wins, and
                        // with none the string is empty.
                        foreach (XElement valueItem in dataItem.Elements("value"))
                        {
                            resString = valueItem.Value;
                        }

                        if (!string.IsNullOrEmpty(name))
                        {
                            // A duplicate name makes Add throw. The catch below then empties the
                            // dictionary, so the whole file is discarded.
                            dataDictionary.Add(name, resString.Replace("\\n", "\n"));
                        }
                    }
                }

                // Iterates a copy of the keys because values are replaced inside the loop. The
                // reference is resolved through GetString, so it can come from disk or the
                // embedded resources, and an unknown key becomes empty text. Example: "${App}
                // settings" with App = "Rex" becomes "Rex settings".
                foreach (string key in new List<string>(dataDictionary.Keys))
                {
                    string resString = dataDictionary[key];

                    string subKey = HelperFunctions.SubstringBetweenTags(resString, "${", "}");

                    if (!string.IsNullOrEmpty(subKey))
                    {
                        string? subKeyValue = GetString(subKey);

                        resString = resString.Replace("${" + subKey + "}", (subKeyValue != null) ? subKeyValue : "");
                        dataDictionary[key] = resString;
                    }
                }
            }
        }
        catch
        {
            // Any exception drops everything loaded so far, and GetString then serves embedded
            // resources only.
            dataDictionary.Clear();
        }
    }
}
