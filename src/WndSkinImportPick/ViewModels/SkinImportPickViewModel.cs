/*
 * Backs a picker for skins to import, wrapping each skin with a selection flag and an optional
 * destination folder, and exposing them as an observable collection for binding.
 */
using AlriRex.Utils;
using SkinManager = AlriRex.WndMain.Models.SkinManager;
using System.Collections.Generic;

namespace AlriRex.WndSkinImportPick.ViewModels
{
    public class SkinImportPickViewModel : ObservableObject
    {
        #region Constructors    /*****/

        public SkinImportPickViewModel(IEnumerable<SelectableCarSkin> skinsToImport)
        {
            // The incoming sequence is copied into a new collection, so the caller's sequence is
            // not changed by later edits.
            CarSkins = new System.Collections.ObjectModel.ObservableCollection<SelectableCarSkin>(skinsToImport);
        }

        #endregion

        #region ObservableProperties     /*****/

        public System.Collections.ObjectModel.ObservableCollection<SelectableCarSkin> CarSkins { get; set; }

        #endregion
    }
    public class SelectableCarSkin
    {
        #region Constructors    /*****/

        /// <summary>
        /// Skins start selected unless told otherwise; the destination may be left null.
        /// </summary>
        public SelectableCarSkin(SkinManager.CarSkin _skin, string? destinationToCopyTo = null, bool _isSelected=true) 
        {
            Skin = _skin;
            IsSelected = _isSelected;
            DestinationToCopyTo = destinationToCopyTo;
        }

        #endregion

        #region Properties     /*****/

        public SkinManager.CarSkin Skin { get; init; }
        public bool IsSelected { get; set; }
        public string? DestinationToCopyTo { get; set; }

        // Helper property to determine if the destination already contains data
        public bool DestinationAlreadyContainSomeData
        {
            // Directory.Exists returns false for a null or missing destination, so those count as
            // empty; the value is recomputed on each read and raises no change notice.
            get => System.IO.Directory.Exists(DestinationToCopyTo);
        }

        #endregion
    }
}
