using System;

namespace AlriRex.WndMain.ViewModels
{
    public static class Markdown
    {
        public static int ParseImageSizeAttrib(string line, string attribName) { throw new NotImplementedException(); }
        public static string RemoveAttrib(string line, string attribName) { throw new NotImplementedException(); }
    }
}
