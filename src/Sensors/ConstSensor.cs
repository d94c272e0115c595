/*
 * Supplies two fixed indicator values, Const_ON as 1 and Const_OFF as 0, through the shared Data
 * map; Start seeds them and each RetrieveData writes them again, so they never change however
 * often the sensor is polled.
 */
using System.Collections.Generic;
using System.IO.Pipes;
using System.Windows.Forms;

using CyneRex.PetiteMonitor.Core;

namespace CyneRex.PetiteMonitor.Sensors;

public class ConstSensor : Sensor
{
	public static readonly SensorDescription Description
		= new("ConstSensor", typeof(ConstSensor));

	public ConstSensor() : base() { }

	protected override void Dispose(bool disposing)
	{
		base.Dispose(disposing);
	}

	public override void Start()
	{
		Data[IndicatorDataSource.Const_ON] = 1;
		Data[IndicatorDataSource.Const_OFF] = 0;
	}

	public override List<IndicatorDataSource> GetAvailableDataSources()
		=> [ IndicatorDataSource.Const_ON, IndicatorDataSource.Const_OFF ];

	public override void RetrieveData()
	{
		Data[IndicatorDataSource.Const_ON] = 1;
		Data[IndicatorDataSource.Const_OFF] = 0;
	}
}
