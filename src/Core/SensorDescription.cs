/*
 * Pairs a name with a sensor type and reports availability, which is either fixed or computed on
 * each read by a caller-supplied check.
 */
using System;

namespace CyneRex.PetiteMonitor.Core
{
    public class SensorDescription
    {
        private bool _isAvailable = true;
        /// <summary>
        /// Defaults to true, so the two-argument constructor reports the sensor as available.
        /// </summary>
        private Func<bool> GetAvailability = () => true;

        public SensorDescription(string name, Type sensorClass)
        {
            this.Name = name;
            this.SensorClass = sensorClass;
        }

        public SensorDescription(string name, Type sensorClass, Func<bool> availability)
        {
            this.Name = name;
            this.SensorClass = sensorClass;
            this.GetAvailability = availability;
        }

        public SensorDescription(string name, Type sensorClass, bool availability)
        {
            this.Name = name;
            this.SensorClass = sensorClass;
            this._isAvailable = availability;
            // Wraps the flag so every constructor goes through the delegate in IsAvailable.
            this.GetAvailability = () => this._isAvailable;
        }


        public String Name { get; private set; }

        public Type SensorClass { get; private set; }

        /// <summary>
        /// Runs the delegate on each access, so a supplied check's result is never cached.
        /// </summary>
        public bool IsAvailable => this.GetAvailability();
    }
}
