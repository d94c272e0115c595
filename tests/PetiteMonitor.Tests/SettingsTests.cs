/*
 * Tests for device settings, the settings file, device nicknames, gradation colours and profile
 * text. Each test starts with only the "--silent" option and an empty shared Globals.Settings, and
 * leaves it empty again. The file tests serialize settings to JSON and read them back, or write
 * the real settings file and then load it.
 */
using CyneRex.PetiteMonitor;
using CyneRex.PetiteMonitor.CommonPanels;
using CyneRex.PetiteMonitor.Core;
using CyneRex.PetiteMonitor.Devices.Smart;

namespace PetiteMonitor.Tests;

public class SettingsTests : IDisposable
{
    /// <summary>
    /// xUnit makes a new instance for each test, so this runs before every test. Globals.Settings
    /// is static, so clearing it keeps one test's devices from affecting another's nicknames or
    /// loaded keys.
    /// </summary>
    public SettingsTests()
    {
        Globals.CommandLineOptions = Program.ProcessCommandLineArgs(["--silent"])!;
        Globals.Settings.Clear();
    }

    public void Dispose() => Globals.Settings.Clear();

    /// <summary>
    /// Tests compare profiles by value: a new SmartProfile(1) is expected to match a key stored
    /// from an earlier SmartProfile(1).
    /// </summary>
    private static DeviceProfile SmartProfile(uint serial) => new() { Product = Products.Smart, Version = 1, SerialNumber = serial };

    [Fact]
    public void SmartDefaultSettingsSurviveTheSettingsFile()
    {
        var profile = SmartProfile(7);
        using var device = new Device(profile);
        var setting = (Setting)device.Settings;
        // Several defaults are changed so the round trip can't pass just by rebuilding default
        // values.
        setting.SmoothingSpeed = 2;
        var analog = (AnalogColorLEDProperty)setting.IndicatorSettings[1].Properties[ColorLEDSettings.AnalogPropertyIndex];
        analog.GradationType = GradationTypes.Green;
        analog.MinValue = 10;
        analog.MaxValue = 40;
        analog.Lightness = 0.25f;
        var digital = (DigitalColorLEDProperty)setting.IndicatorSettings[0].Properties[ColorLEDSettings.DigitalPropertyIndex];
        digital.ColorON = 8;

        var json = SettingsFileManager.Serialize(new() { [profile] = setting });
        var loaded = SettingsFileManager.Deserialize(json);

        var back = Assert.IsType<Setting>(loaded[profile]);
        Assert.Equal(2, back.SmoothingSpeed);
        Assert.Equal(setting.DeviceNickname, back.DeviceNickname);
        // The three indicators come back with the default data sources, in order.
        Assert.Equal(
            new[] { IndicatorDataSource.IME_Mode, IndicatorDataSource.CPU_Load, IndicatorDataSource.RAM_Usage },
            back.IndicatorSettings.Select(s => Assert.IsType<ColorLEDSettings>(s).DataSource).ToArray());
        Assert.Equal(new[] { 0, 1, 1 }, back.IndicatorSettings.Select(s => s.ActiveProperty).ToArray());
        var analogBack = Assert.IsType<AnalogColorLEDProperty>(back.IndicatorSettings[1].Properties[1]);
        Assert.Equal((GradationTypes.Green, 10, 40, 0.25f), (analogBack.GradationType, analogBack.MinValue, analogBack.MaxValue, analogBack.Lightness));
        Assert.Equal(8, Assert.IsType<DigitalColorLEDProperty>(back.IndicatorSettings[0].Properties[0]).ColorON);
        // Every other value comes back too.
        Assert.Equal(json, SettingsFileManager.Serialize(loaded));
    }

    [Fact]
    public void LoadFromFileDropsASettingOfAnotherVersion()
    {
        using var device = new Device(SmartProfile(1));
        var current = device.Settings;
        // This copy differs only in its version, one above the current one. Its last argument is
        // left as it is.
        var old = new Setting(current.DeviceNickname, current.IndicatorSettings, current.Version + 1, 3);
        var path = SettingsFileManager.SettingFilePath;
        // The test overwrites the real settings file, so any existing content is kept here and
        // restored in the finally block.
        var saved = File.Exists(path) ? File.ReadAllText(path) : null;
        try
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path)!);
            File.WriteAllText(path, SettingsFileManager.Serialize(new() { [SmartProfile(1)] = current, [SmartProfile(2)] = old }));

            SettingsFileManager.LoadFromFile();

            // Only the profile whose setting has the current version is left after loading.
            Assert.Equal(new[] { SmartProfile(1) }, Globals.Settings.Keys);
        }
        finally
        {
            if (saved is null)
                File.Delete(path);
            else
                File.WriteAllText(path, saved);
        }
    }

    [Fact]
    public void SecondDeviceOfAProductIsNumberedInFullWidth()
    {
        using var first = new Device(SmartProfile(1));
        // Registers the first device in the shared settings, so that the second device sees
        // another device of the same product.
        Globals.Settings[first.Profile] = first.Settings;
        Assert.Equal("プチモニ", first.DeviceNickname);

        using var second = new Device(SmartProfile(2));

        Assert.Equal("プチモニ (２)", second.DeviceNickname);
        // The first device's nickname is renumbered too, once a second device of that product
        // exists.
        Assert.Equal("プチモニ (１)", first.DeviceNickname);
    }

    [Fact]
    public void GradationColors()
    {
        // Half of 255 is 127.5, which is expected as 128 in the red channel.
        Assert.Equal(Color.FromArgb(128, 0, 0), ColorUtils.GetGradationColor(GradationTypes.Red, 0.5f));
        // Rainbow runs from blue to red.
        Assert.Equal(Color.FromArgb(0, 0, 255), ColorUtils.GetGradationColor(GradationTypes.Rainbow, 0f));
        Assert.Equal(Color.FromArgb(255, 0, 0), ColorUtils.GetGradationColor(GradationTypes.Rainbow, 1f));
    }

    [Fact]
    public void ProfileTextRoundTripsAndRejectsAShortOne()
    {
        // The expected text shows the first three bytes as they are. The last four are read as one
        // little-endian number: 0x01 + 0x02 × 256 = 513.
        var profile = new DeviceProfile([1, 2, 3, 0x01, 0x02, 0, 0]);

        Assert.Equal("1-2-3-513", profile.ToString());
        Assert.Equal(profile, DeviceProfile.Parse(profile.ToString()));
        // Text with too few parts is rejected.
        Assert.Throws<FormatException>(() => DeviceProfile.Parse("1-2-3"));
    }
}
