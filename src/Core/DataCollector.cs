using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;


namespace CyneRex.PetiteMonitor.Core
{
    /// <summary>
    /// An object for centralized management of sensors. This object collects sensor readings through threads  
    /// and provides access to them. XxxxSensor classes are used internally.
    /// </summary>
    public class DataCollector : IDisposable
    {
        /// <summary>
        /// A thread that collects sensor readings periodically in the background.
        /// </summary>
        private Thread? threadDataCollector = null;
        /// <summary>
        /// The cancellation token source for the data collector thread.
        /// </summary>
        private CancellationTokenSource ctsDataCollector = new CancellationTokenSource();

        /// <summary>
        /// A list of data sources that are required by the PetiteMonitor device. if the device selects new data 
        /// sources, it must also update this property accordingly to tell the data collector to collect data from 
        /// the new sources. Sensor classes that can provide the required data sources are identified and activated 
        /// to collect data from them.
        /// </summary>
        public List<IndicatorDataSource> RequiredDataSources 
        { 
            private get { return _RequiredDataSources; }

            // Stores a copy, so later edits to the caller's list have no effect; to change
            // sources, assign again. The collector thread reads the reference once per pass, so a
            // new list applies from the next pass.
            set { _RequiredDataSources = new List<IndicatorDataSource>(value); }
        }
        private List<IndicatorDataSource> _RequiredDataSources = new List<IndicatorDataSource>();

        /// <summary>
        /// A Dictionary that holds the cached data of the required data sources. If device class accesses any IndicatorDataSource 
        /// value that are not required, the return value is not defined.
        /// </summary>
        private readonly ConcurrentDictionary<IndicatorDataSource, int> DataCache = new ConcurrentDictionary<IndicatorDataSource, int>();

        /// <summary>
        /// All of the activated sensors, indexed by their types.
        /// </summary>
        private readonly Dictionary<Type, Sensor> Sensors = new Dictionary<Type, Sensor>();

        /// <summary>
        /// Returns the list of available data sources.
        /// </summary>
        public List<IndicatorDataSource> AvailableDataSources { get; } = new List<IndicatorDataSource>();

        /// <summary>
        /// A Dictionary that provides the corresponding sensor class for each data source.
        /// </summary>
        private Dictionary<IndicatorDataSource, Type> SensorsForDataSources { get; } = new Dictionary<IndicatorDataSource, Type>();

        /// <summary>
        /// Holds the debug data collected from all the sensors by the latest call of RequestDebugDataAndWait.
        /// </summary>
        public readonly ConcurrentDictionary<IndicatorDataSource, DebugDataSet> DebugData = new ConcurrentDictionary<IndicatorDataSource, DebugDataSet>();

        /// <summary>
        /// Keyed by sensor type. Once a sensor's entry has HasError set, nothing after Start clears
        /// it, so a failed sensor stays failed.
        /// </summary>
        private Dictionary<Type, SensorErrorInformation> SensorErrorInfo = new Dictionary<Type, SensorErrorInformation>();

        public class SensorErrorInformation
        {
            public SensorErrorInformation(bool HasError, string ErrorMessage)
            {
                this.HasError = HasError; 
                this.ErrorMessage = ErrorMessage;
            }

            public bool HasError { get; }
            public string ErrorMessage { get; }
        }

        /// <summary>
        /// One entry of DebugData. When ErrorInfo is set the sensor failed and Value is always 0.
        /// </summary>
        public class DebugDataSet
        {
            public DebugDataSet(int value, SensorErrorInformation? errorInfo)
            {
                this.Value = value;
                this.ErrorInfo = errorInfo;
            }

            public int Value { get; }
            public SensorErrorInformation? ErrorInfo { get; }
        }

        /// <summary>
        /// Tells the data collector thread to return debug data set. This property is set to false after the debug data is set.
        /// </summary>
        private volatile bool DebugDataRequested = false;

        /// <summary>
        /// Creates an instance of DataCollector class
        /// </summary>
        public DataCollector()
        {
        }

        /// <summary>
        /// Starts the data collection process. This method should be called before using the object and after Globals object is initialized.
        /// </summary>
        public void Start()
        {
            // Start runs once per instance; a second call throws while the thread field is set.
            if (this.threadDataCollector != null)
            {
                throw new InvalidOperationException("DataCollector is already started");
            }

            if(!Globals.Initialized)
            {
                throw new InvalidOperationException("Global objects are not initialized");
            }

            // prepare all the sensors
            List<Type> sensorsToStart = new List<Type>();

            // A sensor type takes part only through a public static field named Description
            // holding a SensorDescription with IsAvailable true; other types are skipped without
            // error.
            foreach (Type sensorType in SysConsts.Sensors)
            {
                SensorDescription? desc = sensorType.GetField("Description")?.GetValue(null) as SensorDescription;

                if (desc != null && desc.IsAvailable)
                {
                    sensorsToStart.Add(sensorType);
                }
            }


            foreach (Type t in sensorsToStart)
            {
                // Needs a public parameterless constructor. A type that does not derive from
                // Sensor gives null and aborts Start before any sensor or thread is started.
                Sensor? s = Activator.CreateInstance(t) as Sensor;
                
                if(s == null)
                {
                    throw new InvalidOperationException("Failed to create an instance of " + t.Name);
                }

                this.Sensors[t] = s;
                // Every created sensor gets an entry here, so the SensorErrorInfo indexer reads in
                // the collector thread find their key.
                this.SensorErrorInfo[t] = new SensorErrorInformation(false, "");
            }


            // Sensors start only after all were created, so a failed creation leaves none running.
            foreach (var s in this.Sensors.Values)
            {
                s.Start();
            }

            // The maps are built before the thread that reads them starts.
            this.PrepareDataSourceMaps();

            threadDataCollector = new Thread(this.DataCollectorMain);
            threadDataCollector.Start();
        }

        /// <summary>
        /// Returns th data from the specified data source. If the specified data source is not required or the data could not be obtained, 
        /// null is returned.
        /// </summary>
        /// <param name="source">The data source to retrieve</param>
        /// <returns>The value of the specified data source. The value is in the range [0,100].</returns>
        public int? GetData(IndicatorDataSource source)
        {
            int v;

            // Null until the collector has cached the source, and again once it is no longer
            // required. A failing sensor's last cached value stays while its source remains
            // required.
            if (DataCache.TryGetValue(source, out v))
            {
                return v;
            }

            return null;
        }

        /// <summary>
        /// Tells the data collector thread to collect all the sensor data and saves them in the DebugData property. The method returns 
        /// when the data collection is complete.
        /// </summary>
        public void RequestDebugDataAndWait()
        {
            // Blocks the caller, polling every 50 ms, until the collector thread finishes a debug
            // pass and clears the flag. With the 200 ms pause between passes, expect a wait of
            // roughly 200 ms plus the time all sensors take to read.
            this.DebugDataRequested = true;

            while (this.DebugDataRequested)
            {
                Thread.Sleep(50);
            }
        }


        /// <summary>
        /// The data collector thread's main method. This method activates required sensor object to retrieve sensor readings. 
        /// It also computes the corresponding sensor threshold values and caches the computed values to provide current data and 
        /// threshold flags to the PetiteMonitor device.
        /// </summary>
        /// <remarks>
        /// This method must not throw any exception.
        /// </remarks>
        private void DataCollectorMain()
        {
            CancellationToken cancellationToken = this.ctsDataCollector.Token;

            while (true)
            {
                try
                {
                    // Cancellation is seen only here, once per pass.
                    cancellationToken.ThrowIfCancellationRequested(); // throws OperationCanceledException on cancel


                    // A debug pass reads every sensor, not only the required ones, and replaces
                    // the normal pass, so DataCache is not refreshed during it. The flag is
                    // cleared only after DebugData is complete, which releases the waiting caller.
                    if (this.DebugDataRequested)
                    {
                        this.DebugData.Clear();

                        foreach (var sensor in this.Sensors.Values)
                        {
                            var sensorType = sensor.GetType();
                            SensorErrorInformation? errResult = null;

                            // A sensor already in error is not retried here, even with
                            // IgnoreError; its stored error is reported for all of its sources
                            // instead.
                            if (this.SensorErrorInfo[sensorType].HasError == false)
                            {
                                try
                                {
                                    sensor.RetrieveData();

                                    foreach (KeyValuePair<IndicatorDataSource, int> p in sensor.Data)
                                    {
                                        DebugData[p.Key] = new DebugDataSet(p.Value, null);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    errResult = new SensorErrorInformation(true, ex.Message);
                                }
                            }
                            else
                            {
                                errResult = this.SensorErrorInfo[sensorType];
                            }
                            
                            if(errResult != null)
                            {
                                this.SensorErrorInfo[sensorType] = errResult;

                                // add error result to the debug data for all of the data sources
                                foreach(var itemSrc in sensor.GetAvailableDataSources())
                                {
                                    // Error entries carry value 0 for every source the sensor
                                    // offers.
                                    this.DebugData[itemSrc] = new DebugDataSet(0, errResult);
                                }
                            }
                        }

                        // we are done.
                        this.DebugDataRequested = false;
                    }
                    else
                    {
                        // a list of all the required data sources, which are also provided  
                        // by the senors that are currently running.
                        List<IndicatorDataSource> reqDataSources = RequiredDataSources;
                        // Distinct sensor types, so a sensor supplying several required sources is
                        // read once per pass. Sources that map to no sensor are skipped.
                        List<Type> reqSensors = new List<Type>();

                        foreach (var src in reqDataSources)
                        {
                            Type sensorType;

                            if (this.SensorsForDataSources.TryGetValue(src, out sensorType) && !reqSensors.Contains(sensorType))
                            {
                                reqSensors.Add(sensorType);
                            }
                        }

                        // retrieve sensor data for the required sensors only
                        foreach (var st in reqSensors)
                        {
                            Sensor? s;

                            if (this.Sensors.TryGetValue(st, out s))
                            {
                                // IgnoreError sensors are read on every pass despite a recorded
                                // error; others stop being read after their first failure.
                                if (this.SensorErrorInfo[st].HasError == false || s.IgnoreError)
                                {
                                    try
                                    {
                                        s.RetrieveData();

                                        // cache the retrieved data
                                        foreach (var data in s.Data)
                                        {
                                            this.DataCache[data.Key] = data.Value;
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // retrieve failed. 
                                        this.SensorErrorInfo[st] = new SensorErrorInformation(true, ex.Message);
                                    }
                                }

                            }
                        }

                        // remove the cache entries of the data sources that are no longer required.
                        foreach (var key in this.DataCache.Keys.ToList())
                        {
                            // Compared against this pass's snapshot, so sources dropped by a new
                            // RequiredDataSources assignment disappear from GetData after the next
                            // normal pass.
                            if (!reqDataSources.Contains(key))
                            {
                                int v;
                                this.DataCache.TryRemove(key, out v);
                            }
                        }
                    }

                    // This pause sets the rate: 200 ms gives at most about five passes per second,
                    // plus read time.
                    Thread.Sleep(200);
                }
                catch (ThreadInterruptedException)
                {
                    // the thread was interrupted by Thread.Interrupt method
                    break;
                }
                catch (OperationCanceledException)
                {
                    // the thread was interrupted by ctsDataCollector.Cancel
                    break;
                }
                catch (Exception)
                {
                    // ignore any random errors that might occur
                    try
                    {
                        Thread.Sleep(200);
                    }
                    catch (ThreadInterruptedException)
                    {
                        // Dispose interrupted this pause.
                        break;
                    }
                }
            }
            // thread exited
        }

        #region IDisposable Support
        /// <summary>
        /// Releases the managed and unmanaged objects related to this instance.
        /// </summary>
        /// <param name="disposing">Specify if managed resources should be released.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Repeated calls do nothing after the first.
            if (!this.disposed)
            {
                if (disposing)
                {
                    // stop the data collector thread if it's running
                    if (threadDataCollector !=null && threadDataCollector.IsAlive)
                    {
                        // Cancel alone is seen only at the top of the next pass; Interrupt also
                        // wakes the thread from Sleep, so it exits without waiting out the pause.
                        this.ctsDataCollector.Cancel();
                        threadDataCollector.Interrupt();

                        // Waits without a time limit. Sensors are disposed only after the thread
                        // has exited, so none is disposed during a read.
                        while (threadDataCollector.IsAlive) // wait until the thread exits
                        {
                            Thread.Sleep(50);
                        }

                        threadDataCollector = null;
                    }

                    this.ctsDataCollector.Dispose();

                    // release the sensor objects
                    foreach (var s in Sensors.Values)
                    {
                        s.Dispose();
                    }

                    Sensors.Clear();
                }

                this.disposed = true;
            }
        }

        #region regularMethods

        /// <summary>
        /// Actually releases the managed and unmanaged objects related to this instance. Any class that inherits this class must override Dispose(bool) method 
        /// to release all the objects that are not to be finalized.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        private bool disposed = false;
        #endregion

        #endregion


        /// <summary>
        /// Each source must belong to exactly one sensor; a source listed by two sensors throws.
        /// Both collections are rebuilt from scratch on each call.
        /// </summary>
        private void PrepareDataSourceMaps()
        {
            /*
             * Since sensor classes generate data source entries, we need to loop thru entire senor classes to
             * find out what data sources we can retrieve. Also, we need to generate the corresponding sensor class
             * for each data source.
             */

            this.AvailableDataSources.Clear();
            this.SensorsForDataSources.Clear();

            foreach (var entry in this.Sensors)
            {
                var sensorType = entry.Key;
                // make sure that this.Sensors dictionary contains running sensors (after this.Start returns)
                List<IndicatorDataSource> sources = entry.Value.GetAvailableDataSources();

                // add available data sources from this senor
                foreach (IndicatorDataSource itemSource in sources)
                {
                    // duplicate data source constaraint
                    if (this.AvailableDataSources.Contains(itemSource))
                    {
                        throw new InvalidOperationException($"Duplicate data source {itemSource}");
                    }

                    this.AvailableDataSources.Add(itemSource);
                }

                // generate map from Senso
                foreach (IndicatorDataSource itemSource in sources)
                {
                    this.SensorsForDataSources[itemSource] = sensorType;
                }
            }
        }

        public StringBuilder RetrieveDebugLog()
        {
            StringBuilder builder = new StringBuilder();

            // sensors may log diagnostic messages to the dubug log buffer. we need to retrieve that 
            // information and format the content here.

            foreach (Sensor s in Sensors.Values.OrderBy(x => x.GetType().Name))
            {
                builder.AppendLine($"[{s.GetType().Name}]");

                // An empty buffer gets "(No data)" and a blank line; a non-empty one is copied as
                // is.
                if (s.DebugLog.Length == 0)
                {
                    builder.AppendLine("(No data)");
                    builder.AppendLine();
                }
                else
                {
                    builder.AppendLine(s.DebugLog.ToString());
                }
            }

            return builder;
        }
    }
}
