/*
 * Wraps a COM IExecAction so callers can read and set the program path and working directory
 * through managed properties, and release the COM reference at a chosen moment with Dispose. Each
 * accessor checks the wrapped reference first and throws InvalidOperationException once it is
 * null, which is the state after Dispose.
 */
using System.Runtime.InteropServices;

namespace CyneRex.PetiteMonitor.TaskScheduler
{
    /// <summary>
    /// Workaround for TaskService
    /// </summary>
    internal class ExecAction : IDisposable
    {
        #region internal field

        /// <summary>
        /// Dispose flag
        /// </summary>
        private bool disposedValue;  // To detect redundant calls

        /// <summary>
        /// IExecAction object
        /// </summary>
        private IExecAction? execAction;

        #endregion // internal field

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="ea">IExecAction object</param>
        public ExecAction(IExecAction ea)
        {
            // The argument is not checked. A null here only surfaces later, as
            // InvalidOperationException on the first property access.
            this.execAction = ea;
        }

        #endregion // Constructor

        #region Dispose

        /// <summary>
        /// Dispose
        /// </summary>
        /// <param name="disposing">disposing</param>
        protected virtual void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls do nothing after the first.
            if (!disposedValue)
            {
                if (disposing)
                {
                    // Managed object release
                    try
                    {
                        if (this.execAction != null)
                        {
                            // Drops this wrapper's reference to the COM object. Any exception is
                            // swallowed so that Dispose never throws, and the field is cleared so
                            // later use fails through the null checks.
                            Marshal.ReleaseComObject(this.execAction);
                            this.execAction = null;
                        }
                    }
                    catch
                    {
                        // nothing to do
                    }
                }

                // Set even when disposing is false, in which case nothing was released.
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
        /// Program to execute
        /// </summary>
        public string Path
        {
            get
            {
                if (this.execAction == null)
                {
                    throw new InvalidOperationException("ExecAction is not initialized");
                }

                // Values pass straight through to the COM object without any validation here.
                return this.execAction.Path;
            }
            set
            {
                if (this.execAction == null)
                {
                    throw new InvalidOperationException("ExecAction is not initialized");
                }

                // Assigning after Dispose throws rather than silently doing nothing.
                this.execAction.Path = value;
            }
        }

        /// <summary>
        /// Working directory
        /// </summary>
        public string WorkingDirectory
        {
            get
            {
                if (this.execAction == null)
                {
                    throw new InvalidOperationException("ExecAction is not initialized");
                }

                return this.execAction.WorkingDirectory;
            }
            set
            {
                if (this.execAction == null)
                {
                    throw new InvalidOperationException("ExecAction is not initialized");
                }

                this.execAction.WorkingDirectory = value;
            }
        }

        #endregion // Implementation
    }
}
