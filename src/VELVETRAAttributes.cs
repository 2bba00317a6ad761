using System;

namespace AlriRex
{
    internal static class VELVETRAAttributes
    {
        public static string ReadVELVETRAStageAttribute(int mapId, string attributeName) { throw new NotImplementedException(); }
    }
}
