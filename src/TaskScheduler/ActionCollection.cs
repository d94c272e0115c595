using System.Runtime.InteropServices;

namespace CyneRex.PetiteMonitor.TaskScheduler
{
    /// <summary>
    /// Workaround for TaskService
    /// </summary>
    internal class ActionCollection : IDisposable
    {
        #region internal field

        /// <summary>
        /// Dispose flag
        /// </summary>
        private bool disposedValue;  // To detect redundant calls

        /// <summary>
        /// IActionCollection object
        /// </summary>
        private IActionCollection? actionCollection;

        #endregion // internal field


        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="ac">IActionCollection object</param>
        public ActionCollection(IActionCollection ac)
        {
            // The wrapper takes over this COM reference, and Dispose releases it.
            this.actionCollection = ac;
        }

        #endregion // Constructor

        #region Dispose

        /// <summary>
        /// Dispose
        /// </summary>
        /// <param name="disposing">disposing</param>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // Managed object release
                    try
                    {
                        if (this.actionCollection != null)
                        {
                            // Release errors are swallowed so disposal still completes and is
                            // marked done. Afterwards Create throws InvalidOperationException.
                            Marshal.ReleaseComObject(this.actionCollection);
                            this.actionCollection = null;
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
        /// Create an action
        /// </summary>
        /// <param name="type">Action type</param>
        /// <returns>IExecAction</returns>
        /// <exception cref="InvalidOperationException"></exception>
        public IExecAction Create(ActionType type)
        {
            if (this.actionCollection == null)
            {
                throw new InvalidOperationException("ActionCollection is not initialized");
            }

            // The result is cast to IExecAction whatever the type. A type whose action does not
            // implement it throws InvalidCastException.
            return (IExecAction)this.actionCollection.Create(type);
        }

        /// <summary>
        /// Create an ExecAction
        /// </summary>
        /// <returns>ExecAction</returns>
        public ExecAction CreateExecAction()
        {
            // The returned ExecAction holds its own reference and must be disposed separately.
            // Disposing this collection does not release it.
            return new ExecAction(this.Create(ActionType.Execute));
        }

        #endregion // Implementation
    }
}
