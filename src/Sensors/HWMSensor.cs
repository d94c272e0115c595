/*
 * Reads CPU, GPU and RAM load and temperature from LibreHardwareMonitor and maps selected hardware
 * sensors onto indicator data sources. Start must run first: it opens the Computer and creates the
 * visitor that RetrieveData_inter uses to refresh every hardware node before reading. RetrieveData
 * allows at most one read per second and merges the results into Data, while
 * GetAvailableDataSources reuses Data's keys once a read has succeeded and otherwise reads
 * directly. When the dummy monitor option is set, fixed values of 50 replace real readings.
 * Sensors are chosen by matching their identifier paths and names against wildcard patterns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Windows.Forms;

using CyneRex.PetiteMonitor.Core;

namespace CyneRex.PetiteMonitor.Sensors;

public class HWMSensor : Sensor
{
	public static readonly SensorDescription Description
		= new("HWMSensor", typeof(HWMSensor));

	private LibreHardwareMonitor.Hardware.Computer? computer;
	private UpdateVisitor? visitor;

	/// <summary>
	/// Set after the first completed RetrieveData; until then GetAvailableDataSources does its own
	/// read rather than using Data's keys.
	/// </summary>
	private bool HasValidData = false;

	/// <summary>
	/// True only during the first RetrieveData_inter pass, which logs every hardware, subhardware
	/// and sensor reading to DebugLog; cleared afterwards so this logging happens once.
	/// </summary>
	private bool IsFirst = true;

	/// <summary>
	/// Starting at MinValue lets the first RetrieveData call pass the one-second check.
	/// </summary>
	private DateTime PrevTime = DateTime.MinValue;

	/// <summary>
	/// Serialises RetrieveData_inter, which is reached from both RetrieveData and
	/// GetAvailableDataSources and changes IsFirst and the hardware state.
	/// </summary>
	private readonly object RetrieveData_interLock = new object();

	public HWMSensor() : base() { }

	protected override void Dispose(bool disposing)
	{
		base.Dispose(disposing);
	
		// Start creates computer only when the dummy option is off, so it can still be null here.
		if ( computer is not null )
		{
			computer.Close();
		}
	}

	public override void Start()
	{
		if ( !Globals.CommandLineOptions.UseDummyHardwareMonitor )
		{
			computer = new LibreHardwareMonitor.Hardware.Computer
			{
				IsCpuEnabled = true,
				IsGpuEnabled = true,
				IsMemoryEnabled = true,
				IsMotherboardEnabled = false,
				IsControllerEnabled = false,
				IsNetworkEnabled = false,
				IsStorageEnabled = false
			};

			computer.Open();

			visitor = new UpdateVisitor();
		}
	}

	public override List<IndicatorDataSource> GetAvailableDataSources()
	{
		if ( HasValidData )
		{
			return Data.Keys.ToList();
		}

		return RetrieveData_inter().Keys.ToList();
	}

	public override int PollingInterval => 500;

	public override void RetrieveData()
	{
		var CurTime = DateTime.Now;

		// Polls arrive every 500 ms but a read needs a full second since the last one; polls at 0,
		// 0.5 and 1.0 s read at 0 and 1.0.
		if ( CurTime - PrevTime < TimeSpan.FromSeconds(1) )
		{
			return;
		}

		// Updated before the read, so a read that throws still counts toward the throttle.
		PrevTime = CurTime;

		var data = RetrieveData_inter();

		// Values are merged rather than replaced, so a source missing from this read keeps its
		// earlier value in Data.
		foreach ( var (dataSource, value) in data )
		{
			Data[dataSource] = value;
		}

		HasValidData = true;
	}

	private Dictionary<IndicatorDataSource, int> RetrieveData_inter()
	{
		var data = new Dictionary<IndicatorDataSource, int>();

		lock ( RetrieveData_interLock )
		{
			if ( !Globals.CommandLineOptions.UseDummyHardwareMonitor )
			{
				if ( computer is null )
				{
					throw new InvalidOperationException("LibreHardwareMonitor is not started");
				}

				// Accept runs UpdateVisitor, which calls Update on each hardware node and its
				// subhardware so the sensor values read below are current.
				computer.Accept(visitor);

				foreach ( var hardware in computer.Hardware )
				{
					if ( IsFirst == true )
					{
						DebugLog.AppendLine($"Hardware: {hardware.Name}");
					}

					foreach ( var subhardware in hardware.SubHardware )
					{
						if ( IsFirst == true )
						{
							DebugLog.AppendLine($"SubHardware: {subhardware.Name}");
						}

						// Subhardware sensors are collected before the parent's own, so they take
						// precedence for any source both provide.
						CollectSensorData(data, subhardware.Sensors);
					}

					CollectSensorData(data, hardware.Sensors);
				}
			}
			else
			{
				data[IndicatorDataSource.CPU_Load] = 50;
				data[IndicatorDataSource.CPU_Temp] = 50;
				data[IndicatorDataSource.GPU_Load] = 50;
				data[IndicatorDataSource.GPU_Temp] = 50;
				data[IndicatorDataSource.RAM_Usage] = 50;
			}

			IsFirst = false;

			return data;
		}
	}

	private void CollectSensorData(Dictionary<IndicatorDataSource, int> data, LibreHardwareMonitor.Hardware.ISensor[] sensors)
	{
		static string FloatToString(float? value)
		{
			if ( value is null ) return "N/A";
			return value.Value.ToString()!;
		}

		foreach ( var sensor in sensors )
		{
			var dataSource = FindDataSource(sensor.Identifier.ToString()!, sensor.Name);

			// The first matching sensor with a value fills a source, rounded to int (47.6 becomes
			// 48); a match with a null Value adds nothing, so a later match can still fill it.
			if ( dataSource is not null && !data.ContainsKey(dataSource.Value) )
			{
				if ( sensor.Value is not null )
				{
					data[dataSource.Value] = (int)Math.Round(sensor.Value.Value);
				}
			}

			if ( IsFirst == true )
			{
				DebugLog.AppendLine($"{sensor.Identifier} ({sensor.Name}) = {FloatToString(sensor.Value)}");
			}
		}
	}

	private class SensorIdentifier
	{
		private readonly string Path;
		private readonly string[] PathArray;
		private readonly string Name;

		public SensorIdentifier(string path, string name)
		{
			this.Path = path;
			// The leading slash leaves an empty first segment, which is dropped:
			// "/amdcpu/0/load/0" becomes [amdcpu, 0, load, 0].
			this.PathArray = path.Split('/').Skip(1).ToArray();
			this.Name = name;
		}

		/// <summary>
		/// Names must be equal and the path needs at least as many segments as the pattern; extra
		/// trailing path segments are ignored. "*" matches any segment, "*N" matches a segment
		/// whose number is at least N, and any other segment must be equal.
		/// </summary>
		public static bool IsMatch(SensorIdentifier pattern, SensorIdentifier path)
		{
			if ( pattern.Name != path.Name ) return false;
			if ( path.PathArray.Length < pattern.PathArray.Length ) return false;

			for ( int i = 0 ; i < pattern.PathArray.Length ; i++ )
			{
				if ( pattern.PathArray[i] == "*" ) continue;

				if ( pattern.PathArray[i].Length >= 2 && pattern.PathArray[i][0] == '*' )
				{
					int PatternNumber = int.Parse(pattern.PathArray[i][1..]);

					// A non-numeric segment parses as 0, so "/gpu-amd/0/load/0" fails against "*1"
					// while "/gpu-amd/1/load/0" matches.
					int.TryParse(path.PathArray[i], out var PathNumber);

					if ( PathNumber < PatternNumber ) return false;
				}
				else if ( pattern.PathArray[i] != path.PathArray[i] )
				{
					return false;
				}
			}

			return true;
		}

		public bool IsMatch(SensorIdentifier path) => SensorIdentifier.IsMatch(this, path);
		public bool IsMatch(string path, string name) => SensorIdentifier.IsMatch(this, new SensorIdentifier(path, name));
	}

	/// <summary>
	/// FindDataSource returns the data source of the first entry whose pattern matches the sensor's
	/// path and name.
	/// </summary>
	private readonly Dictionary<SensorIdentifier, IndicatorDataSource> DataSourceDictionary = new()
	{
		// CPU
		{ new("/intelcpu/*/load/0", "CPU Total"), IndicatorDataSource.CPU_Load },
		{ new("/intelcpu/*/temperature", "Core Average"), IndicatorDataSource.CPU_Temp },
		{ new("/amdcpu/*/load/0", "CPU Total"), IndicatorDataSource.CPU_Load },
		{ new("/amdcpu/*/temperature/2", "Core (Tctl/Tdie)"), IndicatorDataSource.CPU_Temp },

		// GPU
		{ new("/gpu-nvidia/*/load/0", "GPU Core"), IndicatorDataSource.GPU_Load },
		{ new("/gpu-nvidia/*/temperature/0", "GPU Core"), IndicatorDataSource.GPU_Temp },
		{ new("/gpu-amd/*1/load/0", "GPU Core"), IndicatorDataSource.GPU_Load },
		{ new("/gpu-amd/*1/temperature/0", "GPU Core"), IndicatorDataSource.GPU_Temp },

		// Memory
		{ new("/ram/load/0", "Memory"), IndicatorDataSource.RAM_Usage }
	};

	private IndicatorDataSource? FindDataSource(string path, string name)
	{
		var identifier = new SensorIdentifier(path, name);

		foreach ( var item in DataSourceDictionary )
		{
			if ( item.Key.IsMatch(identifier) )
			{
				return item.Value;
			}
		}

		return null;
	}

	private class UpdateVisitor : LibreHardwareMonitor.Hardware.IVisitor
	{
		public void VisitComputer(LibreHardwareMonitor.Hardware.IComputer computer) =>
			computer.Traverse(this);

		/// <summary>
		/// Refreshes the hardware and recurses into its subhardware; sensors and parameters need no
		/// work because their values come from the hardware update.
		/// </summary>
		public void VisitHardware(LibreHardwareMonitor.Hardware.IHardware hardware)
		{
			hardware.Update();
			foreach ( LibreHardwareMonitor.Hardware.IHardware subHardware in hardware.SubHardware )
				subHardware.Accept(this);
		}

		public void VisitSensor(LibreHardwareMonitor.Hardware.ISensor sensor)
		{
		}

		public void VisitParameter(LibreHardwareMonitor.Hardware.IParameter parameter)
		{
		}
	}
}
