using System.Collections.Generic;

using CyneRex.PetiteMonitor.Core;

namespace CyneRex.PetiteMonitor.Sensors;

/// <summary>
/// Reads the values that other programs write into the user extension shared memory. Value i
/// feeds UserDigital(i+1) and UserAnalog(i+1).
/// </summary>
public class UserSensor : Sensor
{
	/// <summary>
	/// Takes part only while the shared memory block is available.
	/// </summary>
	public static readonly SensorDescription Description
		= new("UserSensor", typeof(UserSensor), () => Globals.UserExtensionSharedMemory.IsAvailable);

	private static readonly IndicatorDataSource[] DigitalSources =
		[ IndicatorDataSource.UserDigital1, IndicatorDataSource.UserDigital2, IndicatorDataSource.UserDigital3, IndicatorDataSource.UserDigital4 ];

	private static readonly IndicatorDataSource[] AnalogSources =
		[ IndicatorDataSource.UserAnalog1, IndicatorDataSource.UserAnalog2, IndicatorDataSource.UserAnalog3, IndicatorDataSource.UserAnalog4 ];

	public UserSensor() : base() { }

	public override void Start()
	{
		RetrieveData();
	}

	public override List<IndicatorDataSource> GetAvailableDataSources()
		=> [ .. DigitalSources, .. AnalogSources ];

	public override void RetrieveData()
	{
		for ( int i = 0 ; i < UserExtensionSharedMemory.NumByteData ; i++ )
		{
			int value = Globals.UserExtensionSharedMemory.ReadByteData(i);

			// Digital: 0 is off, anything else on. Analog: a percentage, so at most 100.
			Data[DigitalSources[i]] = value;
			Data[AnalogSources[i]] = Math.Min(value, 100);
		}
	}
}
