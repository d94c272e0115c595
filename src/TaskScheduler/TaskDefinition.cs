/*
 * Wraps a Task Scheduler task definition COM object together with wrappers for its triggers,
 * actions, registration info, principal and settings. The constructor builds all of these up front
 * from the definition's own sub-objects. Callers fill them in through the properties, then pass
 * the definition to TaskFolder.RegisterTaskDefinition, which reads TaskDefinitionObject. Disposing
 * the definition disposes every child wrapper first and then releases the definition itself. The
 * properties hand out the shared child instances, so a child a caller disposes stays disposed, and
 * its members then throw.
 */
using System;
using System.Runtime.InteropServices;

namespace CyneRex.PetiteMonitor.TaskScheduler
{
    internal class TaskDefinition : IDisposable
    {
        private bool disposedValue;
        private ITaskDefinition? taskDefinition;
        /// <summary>
        /// Child wrappers created in the constructor; each is set to null once disposed, which the
        /// getters report as not initialized.
        /// </summary>
        private TriggerCollection? triggerCollection;
        private ActionCollection? actionCollection;
        private RegistrationInfo? registrationInfo;
        private Principal? principal;
        private TaskSettings? settings;

        public TaskDefinition(ITaskDefinition td)
        {
            // Each sub-object is read once here and kept, so every property returns the same
            // wrapper instance on each call.
            taskDefinition = td;
            triggerCollection = new TriggerCollection(td.Triggers);
            actionCollection = new ActionCollection(td.Actions);
            registrationInfo = new RegistrationInfo(td.RegistrationInfo);
            principal = new Principal(td.Principal);
            settings = new TaskSettings(td.Settings);
        }


        /// <summary>
        /// Children are released before the parent definition, and each step nulls its field, so a
        /// repeated call finds nothing left to release. The child Dispose calls are not wrapped in
        /// try here; TriggerCollection, RegistrationInfo and TaskSettings catch their own release
        /// errors.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    if (triggerCollection != null)
                    {
                        triggerCollection.Dispose();
                        triggerCollection = null;
                    }
                    if (actionCollection != null)
                    {
                        actionCollection.Dispose();
                        actionCollection = null;
                    }
                    if (registrationInfo != null)
                    {
                        registrationInfo.Dispose();
                        registrationInfo = null;
                    }
                    if (principal != null)
                    {
                        principal.Dispose();
                        principal = null;
                    }
                    if (settings != null)
                    {
                        settings.Dispose();
                        settings = null;
                    }
                    // Release errors on the definition itself are swallowed so that disposedValue
                    // is still set.
                    try
                    {
                        if (taskDefinition != null)
                        {
                            Marshal.ReleaseComObject(taskDefinition);
                            taskDefinition = null;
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

        /// <summary>In addition to the Description property on the Principal, provides detailed information about the task, such as the description of the task, version number of the task, the author of the task, the registration date and time of the task, and the security descriptor of the task.</summary>
        public RegistrationInfo RegistrationInfo
        {
            get
            {
                // A null field means Dispose has already run, because the constructor always
                // assigns it.
                if (registrationInfo == null)
                {
                    throw new InvalidOperationException("RegistrationInfo is not initialized");
                }
                return registrationInfo;
            }
        }

        /// <summary>Gets the security credentials for a task.</summary>
        public Principal Principal
        {
            get
            {
                if (principal == null)
                {
                    throw new InvalidOperationException("Principal is not initialized");
                }
                return principal;
            }
        }

        /// <summary>Gets the settings for a task.</summary>
        public TaskSettings Settings
        {
            get
            {
                if (settings == null)
                {
                    throw new InvalidOperationException("TaskSettings is not initialized");
                }
                return settings;
            }
        }

        /// <summary>Gets a collection of registered triggers associated with this task.</summary>
        public TriggerCollection Triggers
        {
            get
            {
                if (triggerCollection == null)
                {
                    throw new InvalidOperationException("TriggerCollection is not initialized");
                }
                return triggerCollection;
            }
        }

        /// <summary>Gets a collection of registered actions associated with this task.</summary>
        public ActionCollection Actions
        {
            get
            {
                if (actionCollection == null)
                {
                    throw new InvalidOperationException("ActionCollection is not initialized");
                }
                return actionCollection;
            }
        }

        /// <summary>
        /// Gets the ITaskDefinition COM object that represents the task definition.
        /// </summary>
        public ITaskDefinition TaskDefinitionObject
        {
            get
            {
                // Returns the same COM reference this wrapper holds, not a new one. It stays owned
                // by this wrapper and must not be released by the caller. It is no longer usable
                // once Dispose has run.
                if (taskDefinition == null)
                {
                    throw new InvalidOperationException("TaskDefinition is not initialized");
                }
                return taskDefinition;
            }
        }
    }
}
