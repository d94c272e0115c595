/*
 * Runs the data collector inside a new GlobalsScope and polls GetData until the required sources
 * report. With the real monitor it expects CPU load and RAM usage in range and a hardware section
 * in the debug log. With --use-dummy-hwm, GPU temperature and CPU load read 50 and the HWMSensor
 * part of the log shows no data. The user sensor is checked both ways: when enabled, the test
 * writes into the shared memory as another program would and reads the values back; when off, its
 * sources are not offered.
 */
using System.IO.MemoryMappedFiles;
using CyneRex.PetiteMonitor;
using CyneRex.PetiteMonitor.Core;
using CyneRex.PetiteMonitor.Properties;

namespace PetiteMonitor.Tests;

public class SensorTests
{
    [Fact]
    public void HardwareMonitorReadsCpuLoadAndMemoryOfThisMachine()
    {
        using var globals = new GlobalsScope();
        var collector = Globals.DataCollector;
        collector.Start();

        Assert.Contains(IndicatorDataSource.CPU_Load, collector.AvailableDataSources);
        Assert.Contains(IndicatorDataSource.RAM_Usage, collector.AvailableDataSources);
        collector.RequiredDataSources = [IndicatorDataSource.CPU_Load, IndicatorDataSource.RAM_Usage];
        Assert.True(Wait.Until(() => collector.GetData(IndicatorDataSource.CPU_Load) is not null && collector.GetData(IndicatorDataSource.RAM_Usage) is not null));
        Assert.InRange(collector.GetData(IndicatorDataSource.CPU_Load)!.Value, 0, 100);
        Assert.InRange(collector.GetData(IndicatorDataSource.RAM_Usage)!.Value, 1, 100);
        Assert.Contains("Hardware: ", collector.RetrieveDebugLog().ToString());
    }

    [Fact]
    public void DummyHardwareMonitorReadsFiftyWithoutTheLibrary()
    {
        using var globals = new GlobalsScope("--use-dummy-hwm");
        var collector = Globals.DataCollector;
        collector.Start();
        collector.RequiredDataSources = [IndicatorDataSource.GPU_Temp, IndicatorDataSource.CPU_Load];

        Assert.True(Wait.Until(() => collector.GetData(IndicatorDataSource.GPU_Temp) == 50 && collector.GetData(IndicatorDataSource.CPU_Load) == 50));
        Assert.Contains("[HWMSensor]" + Environment.NewLine + "(No data)", collector.RetrieveDebugLog().ToString());
    }

    [Fact]
    public void UserSensorReadsWhatAnotherProgramWritesIntoTheSharedMemory()
    {
        // Turned on before the GlobalsScope is built, and off again in finally so that later
        // tests, such as the one checking the sensor is absent, see the default.
        Settings.Default.EnableUserSensor = true;
        try
        {
            using var globals = new GlobalsScope("--use-dummy-hwm");
            // The other program.
            using var map = MemoryMappedFile.OpenExisting(UserExtensionSharedMemory.UserExtensionSharedMemoryName);
            using var view = map.CreateViewAccessor();
            Assert.Equal(UserExtensionSharedMemory.UserExtensionSharedMemorySignature, view.ReadUInt32(0));
            // UserSensor turns data index i into source number i+1, so byte 5 holds index 1
            // (UserAnalog2) and byte 6 index 2 (UserDigital3): the data starts after the four-byte
            // signature at offset 4. The value 42 is under 100, so the analog source reads it
            // unchanged.
            view.Write(5, (byte)42);
            view.Write(6, (byte)1);
            var collector = Globals.DataCollector;
            collector.Start();
            collector.RequiredDataSources = [IndicatorDataSource.CPU_Load, IndicatorDataSource.UserAnalog2, IndicatorDataSource.UserDigital3];

            Assert.True(Wait.Until(() => collector.GetData(IndicatorDataSource.UserAnalog2) == 42 && collector.GetData(IndicatorDataSource.UserDigital3) == 1));
        }
        finally
        {
            Settings.Default.EnableUserSensor = false;
        }
    }

    [Fact]
    public void UserSensorTakesNoPartWhenItIsOff()
    {
        using var globals = new GlobalsScope("--use-dummy-hwm");
        Globals.DataCollector.Start();

        Assert.Contains(IndicatorDataSource.Const_OFF, Globals.DataCollector.AvailableDataSources);
        Assert.DoesNotContain(IndicatorDataSource.UserDigital1, Globals.DataCollector.AvailableDataSources);
    }
}
