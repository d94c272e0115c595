/*
 * Wraps one Task Scheduler registered-task COM object so callers can read its name, path, state
 * and enabled flag, and release the COM reference through Dispose. RegisteredTaskCollection
 * creates these wrappers, and whoever receives one must dispose it. Every getter checks the stored
 * reference first. After Dispose has cleared it, any access throws InvalidOperationException
 * instead of reaching a released COM object.
 */
using System;
using System.Runtime.InteropServices;

namespace CyneRex.PetiteMonitor.TaskScheduler
{
    public class RegisteredTask : IDisposable
    {
        /// <summary>
        /// Null once Dispose has released it; each member treats null as the disposed state.
        /// </summary>
        private IRegisteredTask? registeredTask;
        private bool disposedValue;

        public RegisteredTask(IRegisteredTask rt)
        {
            registeredTask = rt;
        }

        /// <summary>
        /// The COM reference is released only on the Dispose() path, and disposedValue turns a
        /// second call into a no-op, so ReleaseComObject never runs twice on the same reference.
        /// Unlike the other wrappers here, a release error is not caught.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    if (registeredTask != null)
                    {
                        Marshal.ReleaseComObject(registeredTask);
                        registeredTask = null;
                    }
                }
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        public IRegisteredTask GetRegisteredTask()
        {
            if (registeredTask == null)
            {
                throw new InvalidOperationException("RegisteredTask is not initialized");
            }
            return registeredTask;
        }

        public string Name
        {
            get
            {
                if (registeredTask == null)
                {
                    throw new InvalidOperationException("RegisteredTask is not initialized");
                }
                return registeredTask.Name;
            }
        }

        public string Path
        {
            get
            {
                if (registeredTask == null)
                {
                    throw new InvalidOperationException("RegisteredTask is not initialized");
                }
                return registeredTask.Path;
            }
        }

        public string State
        {
            get
            {
                if (registeredTask == null)
                {
                    throw new InvalidOperationException("RegisteredTask is not initialized");
                }
                // State is a COM enum value; ToString yields the member name, or the bare number
                // if the value has no named member.
                return registeredTask.State.ToString();
            }
        }

        public bool Enabled
        {
            get
            {
                if (registeredTask == null)
                {
                    throw new InvalidOperationException("RegisteredTask is not initialized");
                }
                return registeredTask.Enabled;
            }
        }
    }
}
