/*
 * Wraps a COM IPrincipal so its run level and logon type can be read and set as managed
 * properties, and its COM reference released through Dispose. Each accessor first checks that the
 * reference is still held, and throws InvalidOperationException after disposal.
 */
using System.Runtime.InteropServices;

namespace CyneRex.PetiteMonitor.TaskScheduler
{
    /// <summary>
    /// Workaround for TaskService
    /// </summary>
    internal class Principal : IDisposable
    {
        #region internal field

        /// <summary>
        /// Dispose flag
        /// </summary>
        private bool disposedValue;  // To detect redundant calls

        /// <summary>
        /// IPrincipal object
        /// </summary>
        private IPrincipal? principal;

        #endregion // internal field

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="p">IPrincipal object</param>
        public Principal(IPrincipal p)
        {
            // The argument is stored without a null check, so a null fails only when a property is
            // first used.
            this.principal = p;
        }

        #endregion // Constructor

        #region Dispose

        /// <summary>
        /// Dispose
        /// </summary>
        /// <param name="disposing">disposing</param>
        protected virtual void Dispose(bool disposing)
        {
            // This guard makes a second Dispose call do nothing.
            if (!disposedValue)
            {
                if (disposing)
                {
                    // Managed object release
                    try
                    {
                        if (this.principal != null)
                        {
                            // Releases this wrapper's reference. Exceptions from the release are
                            // swallowed, and the field is nulled so any later access throws.
                            Marshal.ReleaseComObject(this.principal);
                            this.principal = null;
                        }
                    }
                    catch
                    {
                        // nothing to do
                    }
                }

                // Marked disposed even when called with disposing false, in which case no release
                // happened.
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
        /// RunLevel
        /// </summary>
        public RunLevel RunLevel
        {
            get
            {
                if (this.principal == null)
                {
                    throw new InvalidOperationException("Principal is not initialized");
                }

                // Each read and write goes directly to the COM object; nothing is stored in the
                // wrapper.
                return this.principal.RunLevel;
            }
            set
            {
                if (this.principal == null)
                {
                    throw new InvalidOperationException("Principal is not initialized");
                }

                this.principal.RunLevel = value;
            }
        }

        /// <summary>
        /// LogonType
        /// </summary>
        public TaskLogonType LogonType
        {
            get
            {
                if (this.principal == null)
                {
                    throw new InvalidOperationException("Principal is not initialized");
                }

                // Getter and setter each check for disposal separately, just as RunLevel does.
                return this.principal.LogonType;
            }
            set
            {
                if (this.principal == null)
                {
                    throw new InvalidOperationException("Principal is not initialized");
                }

                this.principal.LogonType = value;
            }
        }

        #endregion // Implementation
    }
}
