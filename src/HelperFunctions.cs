using System;
using System.Windows.Media.Imaging;

namespace AlriRex
{
    internal static class HelperFunctions
    {
        public static bool IsPointWithinMonitors(int x, int y) { throw new NotImplementedException(); }
        public static void BackupFiles() { throw new NotImplementedException(); }
        public static string VirtualKeyCodeToKeyName(int keyCode) { throw new NotImplementedException(); }
        public static BitmapImage GetImageFileAsBitmap(string path, string toolTip = null) { throw new NotImplementedException(); }
        public static string GetRegistryKeyValue(string keyPath, string valueName, string hive) { throw new NotImplementedException(); }
        public static string SubstringBetweenTags(string text, string startTag, string endTag) { throw new NotImplementedException(); }
        public static int IsVersion1NewerThanVersion2(int maj1, int min1, int bld1, int prv1, int maj2, int min2, int bld2, int prv2) { throw new NotImplementedException(); }
        public static bool ShowCustomConfirmationMessageBox(string text, string caption, string okText, string cancelText, bool flag = false) { throw new NotImplementedException(); }
        public static string EncloseValueWith(string value, string encloser) { throw new NotImplementedException(); }
        public static string OpenRBRVR_IDToRuntimeStr(int vrPluginType) { throw new NotImplementedException(); }
        public static bool IsProcessRunning(string processName) { throw new NotImplementedException(); }
    }
}
