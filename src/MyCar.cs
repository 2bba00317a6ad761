/*
 * Holds one car's settings as plain public fields: identity, folders, audio override and volume,
 * force-feedback sensitivity per surface, steering rotation and mirroring, texture file and
 * display toggles. It has no logic.
 */
namespace AlriRex
{
    /*
     * Car data class
     */
    public class MyCar
    {
        public string? ID;
        public string? Name;
        public string? CarFolder; //e.g. ".\RBR\Cars\RS_Ford_Escort_MK2"
        public string? CarTextureFolder;
        public bool FMODAudioOverride;
        public int? FMODAudioVolume;
        public string? FFBSensitivityTarmac;
        public string? FFBSensitivityGravel;
        public string? FFBSensitivitySnow;
        /// <summary>
        /// Unlike most fields here it is not nullable, so it defaults to 0.
        /// </summary>
        public int NGPSteeringRotation;
        public string? SteeringRotation;
        public bool MirroredSteeringWheel;
        public string? TextureExternalDDSFilename;
        public bool DigidashPos2DOverride;
        public bool DigidashPosVROverride;
        public bool RBRHUDEnabled;
    }
}
