using AlriRex.Services;

namespace AlriRex
{
    /// <summary>
    /// Reads a car's data from the game's car list, Cars\Cars.ini: the section [CarNN] (NN is the
    /// car number of the [carNN] section in miverel_personal.ini) names the car's model file in
    /// FileName (e.g. "Cars\&lt;model&gt;\&lt;model&gt;.sgc") and holds the car's PhysicsNG
    /// attributes as keys.
    /// </summary>
    internal static class PhysicsNGAttributes
    {
        private static INIFile CarsIni => new INIFile(VELVETRAConfigData.Obj.RBRRootPath + "\\Cars\\Cars.ini", INIFile.IniFileType.Ini);

        private static string CarSection(int carNumber) => "Car" + carNumber.ToString("00");

        /// <summary>
        /// The full path of the folder of the car's model file, or "" when the car has none.
        /// </summary>
        public static string ReadCarMainFolder(int carNumber)
        {
            string modelFileName = CarsIni.ReadValue(CarSection(carNumber), "FileName", "", false, "");
            return string.IsNullOrEmpty(modelFileName) ? string.Empty : VELVETRAConfigData.Obj.RBRRootPath + "\\" + Path.GetDirectoryName(modelFileName);
        }

        /// <summary>
        /// The car's external texture file in the textures folder, found as the skin import finds
        /// it; "" when the folder does not exist, null when it holds no .dds file.
        /// </summary>
        public static string ReadCarTextureExternalDDSFilename(string texturesPath)
        {
            return Directory.Exists(texturesPath) ? CarSkinImporterService.GetFingerprintDDSTextureFileName(texturesPath) : string.Empty;
        }

        /// <summary>
        /// The car's PhysicsNG attribute (e.g. "steeringrotation"), "0" when the car has none.
        /// </summary>
        public static string ReadPhysicsNGAttribute(int carNumber, string attributeName)
        {
            return CarsIni.ReadValue(CarSection(carNumber), attributeName, "0", false, "");
        }
    }
}
