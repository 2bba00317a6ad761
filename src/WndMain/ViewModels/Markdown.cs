using System.Text.RegularExpressions;

namespace AlriRex.WndMain.ViewModels
{
    /// <summary>
    /// Reads the attributes of a welcome tip's image line: the image file name followed by
    /// optional size attributes, e.g. "docs\Welcome\tip1.png Width=400 Height=300". Attribute
    /// names are matched without regard to case.
    /// </summary>
    public static class Markdown
    {
        /// <summary>
        /// Matches " Name=value" where the name starts the line or follows white space.
        /// </summary>
        private static Regex AttribRegex(string attribName)
        {
            return new Regex(@"(^|\s+)" + Regex.Escape(attribName) + @"\s*=\s*(?<value>\S*)", RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// The size the attribute gives, e.g. 400 for "tip1.png Width=400" and "Width". Returns 0
        /// when the line has no such attribute or its value is not a whole number.
        /// </summary>
        public static int ParseImageSizeAttrib(string line, string attribName)
        {
            Match match = AttribRegex(attribName).Match(line ?? "");
            if (match.Success && int.TryParse(match.Groups["value"].Value, out int size))
            {
                return size;
            }
            return 0;
        }

        /// <summary>
        /// The line without the attribute and the white space before it, trimmed, e.g.
        /// "tip1.png Width=400" without "Width" gives "tip1.png".
        /// </summary>
        public static string RemoveAttrib(string line, string attribName)
        {
            return AttribRegex(attribName).Replace(line ?? "", "").Trim();
        }
    }
}
