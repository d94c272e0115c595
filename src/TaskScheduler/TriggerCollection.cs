/*
 * Wraps a task definition's trigger collection COM object so new triggers can be added to it, and
 * releases the collection on Dispose.
 */
using System;
using System.Runtime.InteropServices;

namespace CyneRex.PetiteMonitor.TaskScheduler
{
    internal class TriggerCollection : IDisposable
    {
        private ITriggerCollection? triggerCollection;
        private bool disposedValue;

        public TriggerCollection(ITriggerCollection tc)
        {
            triggerCollection = tc;
        }

        /// <summary>
        /// Creates the trigger inside the collection and returns the raw COM trigger. Nothing in
        /// this class releases that reference.
        /// </summary>
        public ITrigger Create(TriggerType type)
        {
            if (triggerCollection == null)
            {
                throw new InvalidOperationException("TriggerCollection is not initialized");
            }
            return triggerCollection.Create(type);
        }

        public LogonTrigger CreateLogonTrigger()
        {
            // Wraps the new logon trigger, which has already been added to the collection by
            // Create.
            return new LogonTrigger(Create(TriggerType.Logon));
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    try
                    {
                        if (triggerCollection != null)
                        {
                            Marshal.ReleaseComObject(triggerCollection);
                            triggerCollection = null;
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
    }
}
