/*
 * Opens the Task Scheduler by creating the scheduler COM object, connecting it, and keeping a
 * TaskFolder for the root folder "\\". NewTask and RootFolder are the ways in for creating and
 * registering tasks. Dispose releases the root folder before the scheduler.
 */
using System;
using System.Runtime.InteropServices;

namespace CyneRex.PetiteMonitor.TaskScheduler
{
    internal class TaskService : IDisposable
    {
        private bool disposedValue;
        private TaskSchedulerClass? scheduler;
        private TaskFolder? rootFolder;

        public TaskService()
        {
            scheduler = new TaskSchedulerClass();
            try
            {
                // Four null arguments connect to the local machine as the current user.
                scheduler.Connect(null, null, null, null);
                rootFolder = new TaskFolder(scheduler.GetFolder("\\"));
            }
            catch
            {
                // No instance reaches the caller to dispose, so the scheduler is released here.
                Dispose();
                throw;
            }
        }

        /// <summary>
        /// Follows the same flag-guarded, error-swallowing pattern as the other wrappers. It
        /// therefore also works from the constructor's catch block when rootFolder was never
        /// assigned.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    if (rootFolder != null)
                    {
                        rootFolder.Dispose();
                        rootFolder = null;
                    }
                    try
                    {
                        if (scheduler != null)
                        {
                            Marshal.ReleaseComObject(scheduler);
                            scheduler = null;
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

        public TaskDefinition NewTask()
        {
            if (scheduler == null)
            {
                throw new InvalidOperationException("TaskSchedulerClass is not initialized");
            }
            // The returned definition belongs to the caller, whose Dispose also releases all of
            // the definition's child wrappers.
            return new TaskDefinition(scheduler.NewTask(0));
        }

        public TaskFolder RootFolder
        {
            get
            {
                // Null only after Dispose, because the constructor either assigns rootFolder or
                // throws.
                if (rootFolder == null)
                {
                    throw new InvalidOperationException("TaskFolder is not initialized");
                }
                return rootFolder;
            }
        }
    }
}
