/*
 * Binds the race statistics page to lists and selections kept on VELVETRAConfigData.Obj, so every
 * value written here goes straight into the shared config object. Only choosing a different query
 * leads to further work, by calling UpdateQueryResult with the new query name. The car, category,
 * stage, online rally and keyword selections are simply stored. The result table is held locally
 * in RallyStatDataTable and raises a change notification when it is replaced.
 */
using AlriRex.Framework;
using AlriRex.Translations;
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Windows;

namespace AlriRex.ViewModels
{
    class RaceStatsViewModel : ViewModel, IApplicationContentView
    {
        // Name and Group are requested by the IApplicationContentView Interface
        public string Name { get { return Lang.T("Race_statistics"); } }
        public ApplicationNavigationGroup Group { get { return ApplicationNavigationGroup.Advanced; } }

        /// <summary>
        /// The list collections belong to the config object, and none of these properties ever
        /// replaces them.
        /// </summary>
        public ObservableCollection<String> RBRRaceStatQueryList
        {
            get { return VELVETRAConfigData.Obj.RBRRaceStatQueryList; }

        }
        public String RBRRaceStatQuery
        {
            get { return VELVETRAConfigData.Obj.RBRRaceStatQuery; }
            set 
            { 
                // SetProperty returns true only for a different value, so selecting the same query
                // again does not call UpdateQueryResult.
                if(SetProperty(ref VELVETRAConfigData.Obj.RBRRaceStatQuery, value))
                {
                    UpdateQueryResult(VELVETRAConfigData.Obj.RBRRaceStatQuery);
                }
            }
        }

        public ObservableCollection<String> RBRRaceStatCarList
        {
            get { return VELVETRAConfigData.Obj.RBRRaceStatCarList; }

        }
        public String RBRRaceStatCar
        {
            get { return VELVETRAConfigData.Obj.RBRRaceStatCar; }
            set { SetProperty(ref VELVETRAConfigData.Obj.RBRRaceStatCar, value); }
        }

        public ObservableCollection<String> RBRRaceStatCarCategoryList
        {
            get { return VELVETRAConfigData.Obj.RBRRaceStatCarCategoryList; }

        }
        public String RBRRaceStatCarCategory
        {
            get { return VELVETRAConfigData.Obj.RBRRaceStatCarCategory; }
            set { SetProperty(ref VELVETRAConfigData.Obj.RBRRaceStatCarCategory, value); }
        }

        public ObservableCollection<String> RBRRaceStatStageList
        {
            get { return VELVETRAConfigData.Obj.RBRRaceStatStageList; }

        }
        public String RBRRaceStatStage
        {
            get { return VELVETRAConfigData.Obj.RBRRaceStatStage; }
            set { SetProperty(ref VELVETRAConfigData.Obj.RBRRaceStatStage, value); }
        }

        public ObservableCollection<String> RBRRaceStatOnlineRallyList
        {
            get { return VELVETRAConfigData.Obj.RBRRaceStatOnlineRallyList; }

        }
        public String RBRRaceStatOnlineRally
        {
            get { return VELVETRAConfigData.Obj.RBRRaceStatOnlineRally; }
            set { SetProperty(ref VELVETRAConfigData.Obj.RBRRaceStatOnlineRally, value); }
        }

        public String RBRRaceStatSearchKeywords
        {
            get { return VELVETRAConfigData.Obj.RBRRaceStatSearchKeywords; }
            set { SetProperty(ref VELVETRAConfigData.Obj.RBRRaceStatSearchKeywords, value); }
        }

        /// <summary>
        /// Unlike the other values, the table lives in this view model rather than on the config
        /// object.
        /// </summary>
        private DataTable _rallyStatDataTable;
        public DataTable RallyStatDataTable
        {
            get { return _rallyStatDataTable; }
            set { SetProperty(ref _rallyStatDataTable, value); }
        }

        void UpdateQueryResult(string queryName)
        {

        }

        private bool _isLoading;
        public bool IsLoading
        {
            get { return _isLoading; }
            set { SetProperty(ref _isLoading, value); }
        }

        /// <summary>
        /// No commands or state are created here, so Init only sets AlreadyInitialized and has no
        /// try block around it.
        /// </summary>
        public void Init()
        {
            if (!AlreadyInitialized)
            {
                AlreadyInitialized = true;
            }
        }
    }
}
