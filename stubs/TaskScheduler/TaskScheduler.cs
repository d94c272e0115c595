// Stands in for the Windows Task Scheduler COM interfaces, which Mono cannot reach, with a small
// in-memory scheduler: one root folder "\" whose tasks last as long as the process.

namespace CyneRex.PetiteMonitor.TaskScheduler
{
    public enum RunLevel { LUA, Highest }
    public enum TaskLogonType { InteractiveToken }
    public enum TaskCreation { CreateOrUpdate }
    public enum ActionType { Execute }
    public enum TriggerType { Logon }
    public enum TaskState { Unknown, Disabled, Queued, Ready, Running }

    public interface ITaskFolder
    {
        IRegisteredTask RegisterTaskDefinition(string path, ITaskDefinition definition, TaskCreation createType,
            string? userId, string? password, TaskLogonType logonType, string? sddl);
        void DeleteTask(string name, int flags);
        IRegisteredTask GetTask(string name);
        IRegisteredTaskCollection GetTasks(int flags);
    }

    public interface ITaskDefinition
    {
        ITriggerCollection Triggers { get; }
        IActionCollection Actions { get; }
        IRegistrationInfo RegistrationInfo { get; }
        IPrincipal Principal { get; }
        ITaskSettings Settings { get; }
    }

    public interface ITriggerCollection { ITrigger Create(TriggerType type); }
    public interface ITrigger { }
    public interface ILogonTrigger : ITrigger { string UserId { get; set; } }
    // Create returns an IExecAction for ActionType.Execute.
    public interface IActionCollection { object Create(ActionType type); }
    public interface IExecAction { string Path { get; set; } string WorkingDirectory { get; set; } }
    public interface IRegistrationInfo { string Description { get; set; } }
    public interface IPrincipal { RunLevel RunLevel { get; set; } TaskLogonType LogonType { get; set; } }
    public interface ITaskSettings { bool Enabled { get; set; } }
    public interface IRegisteredTask { string Name { get; } string Path { get; } TaskState State { get; } bool Enabled { get; } }
    // The indexer counts from 1, as the COM collection does.
    public interface IRegisteredTaskCollection { int Count { get; } IRegisteredTask this[int index] { get; } }

    /// <summary>A registered task: what RegisterTaskDefinition kept of its definition.</summary>
    public sealed class StoredTask : IRegisteredTask
    {
        internal StoredTask(string name, string actionPath, RunLevel runLevel, bool enabled)
        {
            Name = name;
            ActionPath = actionPath;
            RunLevel = runLevel;
            Enabled = enabled;
        }

        public string Name { get; }
        public string Path => "\\" + Name;
        /// <summary>
        /// Only Ready or Disabled ever appear, since nothing here runs a task; on Windows a task
        /// can also be Queued or Running.
        /// </summary>
        public TaskState State => Enabled ? TaskState.Ready : TaskState.Disabled;
        public bool Enabled { get; }
        /// <summary>Path of the task's first action, or "" when it has none.</summary>
        public string ActionPath { get; }
        public RunLevel RunLevel { get; }
    }

    public sealed class TaskSchedulerClass
    {
        // Task names compare without case, as on Windows.
        private static readonly SortedDictionary<string, StoredTask> tasks = new(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Connect ignores every argument and never fails, and every TaskSchedulerClass shares the
        /// one static task list, whereas the COM scheduler connects to the given machine and
        /// account.
        /// </summary>
        public void Connect(string? serverName, string? user, string? domain, string? password) { }

        public ITaskFolder GetFolder(string path) =>
            path == "\\" ? new RootFolder() : throw new FileNotFoundException("No such task folder: " + path);

        public ITaskDefinition NewTask(int flags) => new Definition();

        private sealed class RootFolder : ITaskFolder
        {
            public IRegisteredTask RegisterTaskDefinition(string path, ITaskDefinition definition, TaskCreation createType,
                string? userId, string? password, TaskLogonType logonType, string? sddl)
            {
                var actions = ((ActionList)definition.Actions).Items;
                // Keeps only the name, the first action's Path, the run level and Enabled.
                // Triggers, description, working directory, user, password, logon type and sddl
                // are dropped, while Windows stores the whole definition. All leading backslashes
                // are cut, so \Name and Name register the same task.
                var task = new StoredTask(path.TrimStart('\\'), actions.Count > 0 ? actions[0].Path : "",
                    definition.Principal.RunLevel, definition.Settings.Enabled);
                lock (tasks) tasks[task.Name] = task;
                return task;
            }

            public void DeleteTask(string name, int flags)
            {
                lock (tasks)
                {
                    if (!tasks.Remove(name))
                        throw new FileNotFoundException("No such task: " + name);
                }
            }

            public IRegisteredTask GetTask(string name)
            {
                lock (tasks)
                {
                    return tasks.TryGetValue(name, out var task) ? task : throw new FileNotFoundException("No such task: " + name);
                }
            }

            public IRegisteredTaskCollection GetTasks(int flags)
            {
                lock (tasks) return new TaskList(new List<IRegisteredTask>(tasks.Values));
            }
        }

        private sealed class TaskList : IRegisteredTaskCollection
        {
            private readonly List<IRegisteredTask> items;
            public TaskList(List<IRegisteredTask> items) => this.items = items;
            public int Count => items.Count;
            public IRegisteredTask this[int index] => items[index - 1];
        }

        private sealed class Definition : ITaskDefinition
        {
            public ITriggerCollection Triggers { get; } = new TriggerList();
            public IActionCollection Actions { get; } = new ActionList();
            public IRegistrationInfo RegistrationInfo { get; } = new RegistrationData();
            public IPrincipal Principal { get; } = new PrincipalData();
            public ITaskSettings Settings { get; } = new SettingsData();
        }

        // Triggers are not kept: every stored task runs at logon.
        private sealed class TriggerList : ITriggerCollection
        {
            public ITrigger Create(TriggerType type) => new LogonTriggerData();
        }

        private sealed class ActionList : IActionCollection
        {
            public readonly List<IExecAction> Items = new();
            public object Create(ActionType type)
            {
                var action = new ExecActionData();
                Items.Add(action);
                return action;
            }
        }

        private sealed class LogonTriggerData : ILogonTrigger { public string UserId { get; set; } = ""; }
        private sealed class ExecActionData : IExecAction { public string Path { get; set; } = ""; public string WorkingDirectory { get; set; } = ""; }
        private sealed class RegistrationData : IRegistrationInfo { public string Description { get; set; } = ""; }
        private sealed class PrincipalData : IPrincipal { public RunLevel RunLevel { get; set; } public TaskLogonType LogonType { get; set; } }
        private sealed class SettingsData : ITaskSettings { public bool Enabled { get; set; } = true; }
    }
}
