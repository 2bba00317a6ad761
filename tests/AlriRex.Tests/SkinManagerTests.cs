/*
 * Lays out a car folder with root textures and a car.ini, one skin with its own textures, metadata
 * and settings, and two wheel part folders, then loads, saves and loads again. Loading must create
 * skins/default from the root textures. It must also group part folders by the name before the
 * underscore, with the rest as the state. Saving copies the skin's textures into the car, merges
 * its settings and the chosen part into car.ini, and the next load sees that choice as current.
 */
using AlriRex.WndMain.Models.SkinManager;
using Xunit;

namespace AlriRex.Tests
{
    /// <summary>
    /// The skin manager on a car folder: default skin, skins and parts found, save and load again.
    /// </summary>
    public class SkinManagerTests : IDisposable
    {
        private readonly string car = Directory.CreateTempSubdirectory("alrirex").FullName;

        public void Dispose()
        {
            Directory.Delete(car, true);
        }

        private void Write(string relativePath, string text)
        {
            string path = Path.Join(car, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
        }

        private string Read(string relativePath) => File.ReadAllText(Path.Join(car, relativePath));

        [Fact]
        public void SavedSkinAndPartChangeTheCarAndAreCurrentOnNextLoad()
        {
            Write("textures/car_external.dds", "original");
            Write("car.ini", "[body]\nmass=1\n");
            // SkinTexturePath is "Textures"; the file system here tells the cases apart.
            Write("skins/blue/Textures/car_external.dds", "blue");
            // The listed skin name comes from metadata.ini, so the skin shows as Blue while its
            // folder is blue.
            Write("skins/blue/metadata.ini", "[velvetra_info]\nname=Blue\nauthor=Me\n");
            Write("skins/blue/settings/car.ini", "[body]\nmass=2\nwing=1\n");
            Write("carparts/wheels_steel/car.ini", "[wheels]\nsize=15\n");
            Write("carparts/wheels_alloy/car.ini", "[wheels]\nsize=17\n");

            SkinnableCar skinnable = new(car);
            Assert.Equal("original", Read("skins/default/textures/car_external.dds"));
            Assert.Equal(new[] { "Blue", "default" }, skinnable.AvailableSkins.Select(x => x.Name).OrderBy(x => x));
            CarPartConfigurationGroup wheels = Assert.Single(skinnable.AvailableCarPartConfigurationsGrouped);
            Assert.Equal("wheels", wheels.ConfigurationName);

            skinnable.CurrentSkin = skinnable.AvailableSkins.First(x => x.Name == "Blue");
            wheels.CurrentlySelectedCarPartConfiguration = wheels.CarPartConfigurations.First(x => x.State == "alloy");
            Assert.True(skinnable.CarStateWasChangedSinceLoad);
            skinnable.SaveSelectedSkin();

            Assert.Equal("blue", Read("textures/car_external.dds"));
            string carIni = Read("car.ini");
            Assert.Contains("mass=2", carIni);
            // After saving, car.ini has mass=2 from the skin's settings but not the wing key, plus
            // the alloy wheel size of 17.
            Assert.DoesNotContain("wing", carIni);
            Assert.Contains("size=17", carIni);

            SkinnableCar reloaded = new(car);
            // A new load recognises the saved skin and part as current and counts that as no
            // change, while the default skin still holds the original root textures.
            Assert.Equal("Blue", reloaded.CurrentSkin.Name);
            Assert.Equal("alloy", reloaded.AvailableCarPartConfigurationsGrouped.Single().CurrentlySelectedCarPartConfiguration.State);
            Assert.False(reloaded.CarStateWasChangedSinceLoad);
            Assert.Equal("original", Read("skins/default/textures/car_external.dds"));
        }
    }
}
