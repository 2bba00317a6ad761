using System;
using System.Linq;
using System.Xml.Linq;

namespace AlriRex
{
    /// <summary>
    /// Stage attributes from the stage list in the game folder, rsfdata\stages.xml:
    /// &lt;stages&gt;&lt;stage id="12" name="..." /&gt;...&lt;/stages&gt;.
    /// </summary>
    internal static class VELVETRAAttributes
    {
        /// <summary>
        /// The attribute of the stage element whose id is mapId; "" when the file, the stage or
        /// the attribute is missing, or the file cannot be read.
        /// </summary>
        public static string ReadVELVETRAStageAttribute(int mapId, string attributeName)
        {
            string stagesFileName = VELVETRAConfigData.Obj.RBRRootPath + "\\rsfdata\\stages.xml";
            try
            {
                if (!File.Exists(stagesFileName)) return "";
                XElement stage = XDocument.Load(stagesFileName).Descendants("stage")
                    .FirstOrDefault(s => (string)s.Attribute("id") == mapId.ToString());
                return (string)stage?.Attribute(attributeName) ?? "";
            }
            catch (Exception exc)
            {
                FileTools.DebugOutput("ERROR. Failed to read " + stagesFileName);
                FileTools.DebugOutput(exc.ToString());
                return "";
            }
        }
    }
}
