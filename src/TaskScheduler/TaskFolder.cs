/*
 * Wraps a Task Scheduler folder COM object and provides the folder operations the program uses:
 * registering a task definition under a path, deleting a task, testing whether a task exists, and
 * listing tasks. TaskService creates and disposes the root-folder instance. Every method throws
 * InvalidOperationException once the folder reference has been released.
 */
using System;
using System.Runtime.InteropServices;

namespace CyneRex.PetiteMonitor.TaskScheduler
{
    internal class TaskFolder : IDisposable
    {
        private ITaskFolder? taskFolder;
        private bool disposedValue;

        public TaskFolder(ITaskFolder tf)
        {
            taskFolder = tf;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    try
                    {
                        if (taskFolder != null)
                        {
                            Marshal.ReleaseComObject(taskFolder);
                            taskFolder = null;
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

        public void RegisterTaskDefinition(string path, TaskDefinition definition, TaskCreation createType, string userId, string password, TaskLogonType logonType, string sddl)
        {
            if (taskFolder == null)
            {
                throw new InvalidOperationException("TaskFolder is not initialized");
            }
            // Passes the definition's raw COM object. The registered task it returns is not used
            // here, so it is released at once; a stand-in that is no COM object (Mono) throws.
            var registeredTask = taskFolder.RegisterTaskDefinition(path, definition.TaskDefinitionObject, createType, userId, password, logonType, sddl);
            try
            {
                Marshal.ReleaseComObject(registeredTask);
            }
            catch { }
        }

        /// <summary>
        /// The flags value goes unchanged to the COM DeleteTask. Nothing is caught, so errors such
        /// as an unknown task name reach the caller.
        /// </summary>
        public void DeleteTask(string Name, int flags)
        {
            if (taskFolder == null)
            {
                throw new InvalidOperationException("TaskFolder is not initialized");
            }
            taskFolder.DeleteTask(Name, flags);
        }

        /// <summary>
        /// Existence is tested by fetching the task. A successful lookup returns true and releases
        /// the fetched reference at once. Any exception returns false, including errors other than
        /// not-found and a failure of the release itself.
        /// </summary>
        public bool TaskExists(string Name)
        {
            if (taskFolder == null)
            {
                throw new InvalidOperationException("TaskFolder is not initialized");
            }
            try
            {
                Marshal.ReleaseComObject(taskFolder.GetTask(Name));
                return true;
            }
            catch { return false; }
        }

        /// <summary>
        /// The new collection wrapper owns the COM collection it receives, so the caller must
        /// dispose it; flags pass to the COM GetTasks unchanged.
        /// </summary>
        public RegisteredTaskCollection GetTasks(int flags)
        {
            if (taskFolder == null)
            {
                throw new InvalidOperationException("TaskFolder is not initialized");
            }
            return new RegisteredTaskCollection(taskFolder.GetTasks(flags));
        }
    }
}
