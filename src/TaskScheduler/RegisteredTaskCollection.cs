/*
 * Wraps a Task Scheduler registered-task collection COM object and exposes it as an enumerable of
 * RegisteredTask wrappers; TaskFolder.GetTasks returns a folder's tasks this way. Indexing and
 * enumeration each build a fresh RegisteredTask around the element, so the caller owns every
 * wrapper it receives and must dispose it. Disposing the collection releases only the collection's
 * own COM reference.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace CyneRex.PetiteMonitor.TaskScheduler
{
    internal class RegisteredTaskCollection : IDisposable, IEnumerable<RegisteredTask>
    {
        private IRegisteredTaskCollection? registeredTaskCollection;
        private bool disposedValue;

        public RegisteredTaskCollection(IRegisteredTaskCollection rtc)
        {
            registeredTaskCollection = rtc;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // Release errors are swallowed so Dispose never throws and disposedValue is
                    // still set.
                    try
                    {
                        if (registeredTaskCollection != null)
                        {
                            Marshal.ReleaseComObject(registeredTaskCollection);
                            registeredTaskCollection = null;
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

        /// <summary>
        /// Gets a RegisteredTask object at the specified index in the collection.
        /// </summary>
        /// <param name="index">The one-based index of the RegisteredTask to retrieve.</param>
        /// <returns>A RegisteredTask object at the specified index.</returns>
        public RegisteredTask this[int index]
        {
            get
            {
                if (registeredTaskCollection == null)
                {
                    throw new InvalidOperationException("RegisteredTaskCollection is not initialized");
                }
                // Each call builds a new wrapper, so reading the same index twice gives two
                // objects that must each be disposed.
                return new RegisteredTask(registeredTaskCollection[index]);
            }
        }

        /// <summary>
        /// Gets the number of RegisteredTask objects in the collection.
        /// </summary>
        public int Count
        {
            get
            {
                if (registeredTaskCollection == null)
                {
                    throw new InvalidOperationException("RegisteredTaskCollection is not initialized");
                }
                return registeredTaskCollection.Count;
            }
        }

        public IEnumerator<RegisteredTask> GetEnumerator()
        {
            // Because this is an iterator, the null check runs on the first MoveNext, not when
            // GetEnumerator is called.
            if (registeredTaskCollection == null)
            {
                throw new InvalidOperationException("RegisteredTaskCollection is not initialized");
            }
            // Indices run from 1 to Count inclusive to match the one-based indexer, so a Count of
            // 3 yields elements 1, 2 and 3. Count is re-read on every pass, and a Count of 0
            // yields nothing.
            for (int i = 1; i <= registeredTaskCollection.Count; i++)
            {
                yield return new RegisteredTask(registeredTaskCollection[i]);
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
