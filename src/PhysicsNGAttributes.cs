using System;

namespace AlriRex
{
    internal static class PhysicsNGAttributes
    {
        public static string ReadCarMainFolder(int carNumber) { throw new NotImplementedException(); }
        public static string ReadCarTextureExternalDDSFilename(string texturesPath) { throw new NotImplementedException(); }
        public static string ReadPhysicsNGAttribute(int carNumber, string attributeName) { throw new NotImplementedException(); }
    }
}
