// A small working replacement for LibreHardwareMonitor.Hardware that reads /proc and /sys
// (the Windows library is not served here). Only the members HWMSensor uses are provided.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace LibreHardwareMonitor.Hardware;

public interface IVisitor
{
	void VisitComputer(IComputer computer);
	void VisitHardware(IHardware hardware);
	void VisitSensor(ISensor sensor);
	void VisitParameter(IParameter parameter);
}

public interface IParameter { }

public interface IComputer
{
	void Traverse(IVisitor visitor);
}

public interface IHardware
{
	string Name { get; }
	IHardware[] SubHardware { get; }
	ISensor[] Sensors { get; }
	void Update();
	void Accept(IVisitor visitor);
}

public interface ISensor
{
	Identifier Identifier { get; }
	string Name { get; }
	float? Value { get; }
}

/// <summary>A sensor's path, e.g. "/ram/load/0".</summary>
public sealed class Identifier
{
	private readonly string path;
	internal Identifier(string path) => this.path = path;
	/// <summary>
	/// Only ToString is overridden, so Equals and GetHashCode compare object references here; the
	/// library's Identifier compares by its path.
	/// </summary>
	public override string ToString() => path;
}

public class Computer : IComputer
{
	public bool IsCpuEnabled { get; set; }
	public bool IsGpuEnabled { get; set; }
	public bool IsMemoryEnabled { get; set; }
	public bool IsMotherboardEnabled { get; set; }
	public bool IsControllerEnabled { get; set; }
	public bool IsNetworkEnabled { get; set; }
	public bool IsStorageEnabled { get; set; }

	public IHardware[] Hardware { get; private set; } = new IHardware[0];

	/// <summary>Finds the hardware; GPU, motherboard, controller, network and storage are never listed.</summary>
	public void Open()
	{
		var found = new List<IHardware>();
		if ( IsCpuEnabled ) found.Add(OpenCpu());
		if ( IsMemoryEnabled ) found.Add(OpenMemory());
		Hardware = found.ToArray();
	}

	public void Close() => Hardware = new IHardware[0];

	public void Accept(IVisitor visitor) => visitor.VisitComputer(this);

	public void Traverse(IVisitor visitor)
	{
		foreach ( var hardware in Hardware ) hardware.Accept(visitor);
	}

	private static IHardware OpenCpu()
	{
		var info = ReadFields("/proc/cpuinfo");
		info.TryGetValue("vendor_id", out var vendor);
		bool amd = vendor == "AuthenticAMD";
		string path = amd ? "/amdcpu/0" : "/intelcpu/0";

		var load = new Sensor(path + "/load/0", "CPU Total");
		var sensors = new List<Sensor> { load };

		// Temperature only where hwmon has a readable one: k10temp's Tctl on AMD, coretemp's cores otherwise.
		var inputs = amd
			? FindTemperatureInputs("k10temp", (file, label) => label == "Tctl" || (label == "" && file == "temp1_input")).Take(1).ToArray()
			: FindTemperatureInputs("coretemp", (file, label) => label.StartsWith("Core ")).ToArray();
		Sensor? temperature = null;
		if ( inputs.Length > 0 )
		{
			temperature = amd ? new Sensor(path + "/temperature/2", "Core (Tctl/Tdie)") : new Sensor(path + "/temperature/0", "Core Average");
			sensors.Add(temperature);
		}

		// Busy share since the previous Update; starting from zero, the first one covers the time since boot.
		long prevBusy = 0, prevTotal = 0;
		void Update()
		{
			var line = ReadText("/proc/stat")?.Split('\n')[0] ?? "";
			var ticks = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Skip(1).Take(8)
				.Select(s => long.TryParse(s, out var n) ? n : 0).ToArray();
			if ( ticks.Length >= 5 )
			{
				long total = ticks.Sum(), busy = total - ticks[3] - ticks[4]; // minus idle and iowait
				if ( total > prevTotal ) load.Value = 100f * (busy - prevBusy) / (total - prevTotal);
				prevBusy = busy;
				prevTotal = total;
			}
			if ( temperature != null )
			{
				var readings = inputs.Select(ReadText).Where(s => s != null && long.TryParse(s, out _)).Select(s => long.Parse(s!) / 1000f).ToArray();
				temperature.Value = readings.Length > 0 ? readings.Average() : (float?)null;
			}
		}

		info.TryGetValue("model name", out var name);
		return new HardwareNode(name ?? "CPU", sensors.ToArray(), Update);
	}

	private static IHardware OpenMemory()
	{
		var memory = new Sensor("/ram/load/0", "Memory");
		void Update()
		{
			var fields = ReadFields("/proc/meminfo");
			float? Kb(string key) => fields.TryGetValue(key, out var s) && long.TryParse(s.Split(' ')[0], out var n) ? n : (float?)null;
			float? total = Kb("MemTotal"), available = Kb("MemAvailable");
			memory.Value = total > 0 && available != null ? (total - available) / total * 100 : null;
		}
		// Only the load sensor exists here; the library's Generic Memory node also reports used
		// and available memory.
		return new HardwareNode("Generic Memory", new ISensor[] { memory }, Update);
	}

	/// <summary>Paths of tempN_input files of the named hwmon driver whose file name and label pass the test.</summary>
	private static IEnumerable<string> FindTemperatureInputs(string driver, Func<string, string, bool> test)
	{
		if ( !Directory.Exists("/sys/class/hwmon") ) yield break;
		foreach ( var dir in Directory.GetDirectories("/sys/class/hwmon").OrderBy(d => d) )
		{
			if ( ReadText(Path.Combine(dir, "name")) != driver ) continue;
			foreach ( var input in Directory.GetFiles(dir, "temp*_input").OrderBy(f => f) )
			{
				var label = ReadText(input.Substring(0, input.Length - "input".Length) + "label") ?? "";
				if ( test(Path.GetFileName(input), label) && long.TryParse(ReadText(input), out _) ) yield return input;
			}
		}
	}

	/// <summary>"key : value" lines as a dictionary; the first occurrence of a key wins.</summary>
	private static Dictionary<string, string> ReadFields(string file)
	{
		var fields = new Dictionary<string, string>();
		foreach ( var line in (ReadText(file) ?? "").Split('\n') )
		{
			int colon = line.IndexOf(':');
			if ( colon < 0 ) continue;
			var key = line.Substring(0, colon).Trim();
			if ( !fields.ContainsKey(key) ) fields[key] = line.Substring(colon + 1).Trim();
		}
		return fields;
	}

	private static string? ReadText(string file)
	{
		try { return File.ReadAllText(file).Trim(); }
		catch ( Exception ) { return null; }
	}

	private sealed class HardwareNode : IHardware
	{
		private readonly Action update;

		public HardwareNode(string name, ISensor[] sensors, Action update)
		{
			Name = name;
			Sensors = sensors;
			this.update = update;
		}

		public string Name { get; }
		public IHardware[] SubHardware { get; } = new IHardware[0];
		public ISensor[] Sensors { get; }
		public void Update() => update();
		public void Accept(IVisitor visitor) => visitor.VisitHardware(this);
	}

	private sealed class Sensor : ISensor
	{
		public Sensor(string path, string name)
		{
			Identifier = new Identifier(path);
			Name = name;
		}

		public Identifier Identifier { get; }
		public string Name { get; }
		public float? Value { get; set; }
	}
}
