/*
 * Wraps the registration-info COM object of a task definition so its description can be read and
 * written, and releases that object on Dispose. TaskDefinition creates this wrapper in its
 * constructor and disposes it along with itself. Once the wrapper is disposed, both the getter and
 * the setter throw InvalidOperationException.
 */
using System;
using System.Runtime.InteropServices;

namespace CyneRex.PetiteMonitor.TaskScheduler
{
    internal class RegistrationInfo : IDisposable
    {
        private IRegistrationInfo? registrationInfo;
        private bool disposedValue;

        public RegistrationInfo(IRegistrationInfo ri)
        {
            registrationInfo = ri;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    try
                    {
                        // Guarded by the null check and by disposedValue, so a second Dispose,
                        // such as one from the owning TaskDefinition, releases nothing again.
                        if (registrationInfo != null)
                        {
                            Marshal.ReleaseComObject(registrationInfo);
                            registrationInfo = null;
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

        public string Description
        {
            get
            {
                if (registrationInfo == null)
                {
                    throw new InvalidOperationException("RegistrationInfo is not initialized");
                }
                return registrationInfo.Description;
            }
            set
            {
                if (registrationInfo == null)
                {
                    throw new InvalidOperationException("RegistrationInfo is not initialized");
                }
                // Writes straight through to the COM object; this wrapper caches nothing.
                registrationInfo.Description = value;
            }
        }
    }
}
