/*
 * Wraps a COM logon trigger so its user ID can be read and set as a managed property, and its COM
 * reference released through Dispose. Once disposed, the property throws
 * InvalidOperationException.
 */
using System.Runtime.InteropServices;

namespace CyneRex.PetiteMonitor.TaskScheduler
{
    internal class LogonTrigger : IDisposable
    {
        #region internal field

        /// <summary>
        /// Logon Trigger
        /// </summary>
        private ILogonTrigger? logonTrigger;

        /// <summary>
        /// Dispose flag
        /// </summary>
        private bool disposedValue;  // To detect redundant calls

        #endregion // internal field

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="lt">ILogonTrigger</param>
        public LogonTrigger(ITrigger lt)
        {
            // The cast queries the COM object for ILogonTrigger. A trigger of another kind fails
            // here with InvalidCastException, not later.
            this.logonTrigger = (ILogonTrigger)lt;
        }

        #endregion // Constructor

        #region Dispose

        /// <summary>
        /// Dispose
        /// </summary>
        /// <param name="disposing">disposing</param>
        protected virtual void Dispose(bool disposing)
        {
            // Only the first Dispose call has any effect.
            if (!disposedValue)
            {
                if (disposing)
                {
                    // Managed object release
                    try
                    {
                        if (this.logonTrigger != null)
                        {
                            // The exception from the release is swallowed. Clearing the field
                            // makes UserId fail its null check afterwards.
                            Marshal.ReleaseComObject(this.logonTrigger);
                            this.logonTrigger = null;
                        }
                    }
                    catch
                    {
                        // nothing to do
                    }
                }

                disposedValue = true;
            }
        }

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(true);
            GC.SuppressFinalize(this);
        }


        #endregion // Dispose

        #region Implementation

        /// <summary>
        /// User ID
        /// </summary>
        public string UserId
        {
            get
            {
                if (this.logonTrigger == null)
                {
                    throw new InvalidOperationException("LogonTrigger is not initialized");
                }

                // Reads straight from the COM object, with no caching in this wrapper.
                return this.logonTrigger.UserId;
            }
            set
            {
                if (this.logonTrigger == null)
                {
                    throw new InvalidOperationException("LogonTrigger is not initialized");
                }

                this.logonTrigger.UserId = value;
            }
        }

        #endregion // Implementation
    }
}
