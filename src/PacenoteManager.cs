using System;
using System.Collections.Generic;

namespace AlriRex
{
    public class MyPacenote
    {
        public bool DifferentiateM, DifferentiateN, DifferentiateE, DifferentiateO;
        public string ActiveStatus { get { throw new NotImplementedException(); } }
        public string ActivePacenoteFileName { get { throw new NotImplementedException(); } }
        public string MapName { get { throw new NotImplementedException(); } }
        public int MapID { get { throw new NotImplementedException(); } }
        public DateTime CreateTimestamp { get { throw new NotImplementedException(); } }
        public string ConfigPacenote { get { throw new NotImplementedException(); } }
        public string ConfigRange { get { throw new NotImplementedException(); } }
        public List<string> PacenoteFileList { get { throw new NotImplementedException(); } }
    }

    internal static class PacenoteManager
    {
        public static void SetMyPacenoteSettings(string map, MyPacenote p) { throw new NotImplementedException(); }
        public static MyPacenote GetMyPacenoteDataForMap(string map) { throw new NotImplementedException(); }
        public static void SetMyPacenoteSelectedPacenoteFile(string map, string pacenoteFileName) { throw new NotImplementedException(); }
        public static void UpdateMyPacenoteMapList() { throw new NotImplementedException(); }
    }
}
