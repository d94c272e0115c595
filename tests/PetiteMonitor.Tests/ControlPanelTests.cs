/*
 * Exercises the Smart device's control panel page against the settings it edits. Before each test,
 * the dummy hardware monitor, a started data collector and a main form are in place. Each test
 * gets its own Device, whose Settings.IndicatorSettings hold one ColorLEDSettings per LED. The
 * tests pick a data source through the LED1 dropdown, load stored analog limits into a new page,
 * and run the structure check on altered copies. Dispose releases the control panel, the device
 * and the Globals scope.
 */
using CyneRex.Controls;
using CyneRex.PetiteMonitor;
using CyneRex.PetiteMonitor.CommonPanels;
using CyneRex.PetiteMonitor.Core;
using CyneRex.PetiteMonitor.Devices.Smart;

namespace PetiteMonitor.Tests;

public class ControlPanelTests : IDisposable
{
    private readonly GlobalsScope globals = new("--use-dummy-hwm");
    private readonly Device device = new(new DeviceProfile { Product = Products.Smart, Version = 1, SerialNumber = 3 });

    public ControlPanelTests()
    {
        Globals.DataCollector.Start();
        Wait.EnsureMainForm();
    }

    public void Dispose()
    {
        device.ControlPanel?.Dispose();
        device.Dispose();
        globals.Dispose();
    }

    /// <summary>
    /// Index 0 is LED1, which the panel shows as ledControl1.
    /// </summary>
    private ColorLEDSettings Led(int index) => (ColorLEDSettings)device.Settings.IndicatorSettings[index];

    [Fact]
    public void ChoosingRamUsageOnLed1MakesItAnalogAndRequired()
    {
        var page = device.CreateControlPanelPage();
        var raised = 0;
        page.SettingChanged += (s, e) => raised++;
        var led1 = (ColorLEDControl)page.Controls.Find("ledControl1", true).Single();
        var list = (ImageDropdownList)led1.Controls.Find("dropdownListDataSource", true).Single();

        // Setting SelectedItem alone drives the change: the asserts show it updates the very
        // settings object the device holds, switches to the analog property and raises
        // SettingChanged once.
        list.SelectedItem = list.Items.Cast<ImageDropdownList.ItemData>().Single(i => (IndicatorDataSource)i.Data! == IndicatorDataSource.RAM_Usage);

        Assert.Equal(IndicatorDataSource.RAM_Usage, Led(0).DataSource);
        Assert.IsType<AnalogColorLEDProperty>(Led(0).Properties[Led(0).ActiveProperty]);
        Assert.Same(led1.Settings, Led(0));
        Assert.Equal(1, raised);
        // LED1 comes first; it was on the IME mode before.
        Assert.Equal(IndicatorDataSource.RAM_Usage, device.RequiredDataSources[0]);
    }

    [Fact]
    public void StoredLimitsSurviveLoadingIntoThePanel()
    {
        var analog = (AnalogColorLEDProperty)Led(1).Properties[ColorLEDSettings.AnalogPropertyIndex];
        analog.MinValue = 10;
        analog.MaxValue = 40;

        device.CreateControlPanelPage();

        // Creating the page must read these limits back, not reset them.
        Assert.Equal((10, 40), (analog.MinValue, analog.MaxValue));
    }

    [Fact]
    public void StructureCheckRefusesAnUnknownColourAndAMismatchedProperty()
    {
        Assert.True(ColorLEDControl.CheckIndicatorSettingStructure(Led(0)));

        var badColour = new ColorLEDSettings(Led(0));
        ((DigitalColorLEDProperty)badColour.Properties[0]).ColorON = 99;
        Assert.False(ColorLEDControl.CheckIndicatorSettingStructure(badColour));

        var mismatch = new ColorLEDSettings(Led(1)) { ActiveProperty = ColorLEDSettings.DigitalPropertyIndex };
        Assert.False(ColorLEDControl.CheckIndicatorSettingStructure(mismatch));
    }
}
