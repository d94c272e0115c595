/*
 * Wraps a task definition's settings COM object, exposing only its Enabled flag for reading and
 * writing, and releases the object on Dispose. TaskDefinition builds it in its constructor and
 * disposes it along with itself.
 */
using System;
using System.Runtime.InteropServices;

namespace CyneRex.PetiteMonitor.TaskScheduler
{
    internal class TaskSettings : IDisposable
    {
        private ITaskSettings? taskSettings;
        private bool disposedValue;

        public TaskSettings(ITaskSettings ts)
        {
            taskSettings = ts;
        }

        /// <summary>
        /// Guarded by disposedValue, so a second Dispose does nothing, such as one from the owning
        /// TaskDefinition after a caller already disposed it. Release errors are swallowed.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    try
                    {
                        if (taskSettings != null)
                        {
                            Marshal.ReleaseComObject(taskSettings);
                            taskSettings = null;
                        }
                    }
                    catch { }
                }
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        /// <summary>Gets or sets a Boolean value that indicates whether a task is enabled.</summary>
        public bool Enabled
        {
            get
            {
                if (taskSettings == null)
                {
                    throw new InvalidOperationException("TaskSettings is not initialized");
                }
                return taskSettings.Enabled;
            }
            set
            {
                if (taskSettings == null)
                {
                    throw new InvalidOperationException("TaskSettings is not initialized");
                }
                // The value goes straight to the COM object and nothing is cached here, so a later
                // read returns what the COM object reports.
                taskSettings.Enabled = value;
            }
        }
    }
}
