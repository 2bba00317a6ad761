using System;

namespace AlriRex.Behaviors
{
    public static class HyperlinkExtension
    {
        public static void ProcessURIHyperlink(Uri uri, bool waitForExit) { throw new NotImplementedException(); }
    }
}
