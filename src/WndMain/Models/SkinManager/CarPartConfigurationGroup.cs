/*
 * Groups car part configurations under a name and records which one is currently selected.
 */
using IniParser;
using System.Collections.Generic;
using System.Linq;

namespace AlriRex.WndMain.Models.SkinManager
{
    public class CarPartConfigurationGroup
    {
        public CarPartConfigurationGroup(string configurationName, IEnumerable<CarPartConfiguration> carPartConfigurations, CarPartConfiguration currentlySelectedCarPartConfiguration = null)
        {
            ConfigurationName = configurationName;
            // ToList copies the sequence into a new list, so later changes to the source don't
            // alter the group; the selection may be null and is not checked against this list.
            this.CarPartConfigurations = carPartConfigurations.ToList();
            CurrentlySelectedCarPartConfiguration = currentlySelectedCarPartConfiguration;
        }

        public string ConfigurationName { get; }
        public List<CarPartConfiguration> CarPartConfigurations { get; }
        public CarPartConfiguration CurrentlySelectedCarPartConfiguration { get; set; }
    }
}
