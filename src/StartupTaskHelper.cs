/*
 * Manages per-user Windows Task Scheduler tasks that start the program's executable at logon. Each
 * task is named "PetiteMonitor" plus the current user's SID, so users on one machine get separate
 * tasks. Disabling re-registers the same task with Enabled false, while UnregisterAllStartup
 * deletes every root-folder task whose name starts with the shared prefix. With the NoStartupTask
 * command-line option set, the changing calls do nothing and IsStartupRegistered reports true.
 */
using CyneRex.PetiteMonitor.Core;
using CyneRex.PetiteMonitor.TaskScheduler;

namespace CyneRex.PetiteMonitor
{
    public static class StartupTaskHelper
    {
        public static void RegisterStartup(bool AsAdmin) => RegisterStartup(AsAdmin, true);
        public static void RegisterStartup(bool AsAdmin, bool Enabled)
        {
            if (Globals.CommandLineOptions.NoStartupTask)
                return;
            // An elevated process may update an existing task but may not create a new one.
            if (!IsStartupRegistered() && Globals.IsAdministrator)
                throw new InvalidOperationException("Do not register new startup task by administrator.");
            string TASK_NAME = GetTaskName();
            string EXE_PATH = System.Reflection.Assembly.GetExecutingAssembly().Location;
            // Swaps the extension after the last dot, so "C:\app\PetiteMonitor.dll" becomes
            // "C:\app\PetiteMonitor.exe".
            EXE_PATH = EXE_PATH[..EXE_PATH.LastIndexOf('.')] + ".exe";
            string userId = System.Security.Principal.WindowsIdentity.GetCurrent().User?.ToString() ?? "";
            using TaskService ts = new();
            using var td = ts.NewTask();
            using var exeAction = td.Actions.CreateExecAction();
            using var logonTrigger = td.Triggers.CreateLogonTrigger();
            td.RegistrationInfo.Description = $"Schedule to run {TASK_NAME}";
            // Highest starts the program elevated at logon; LUA starts it with the user's limited
            // rights.
            td.Principal.RunLevel = AsAdmin ? RunLevel.Highest : RunLevel.LUA;
            td.Principal.LogonType = TaskLogonType.InteractiveToken;
            logonTrigger.UserId = userId;
            exeAction.Path = EXE_PATH;
            td.Settings.Enabled = Enabled;
            // CreateOrUpdate overwrites any task of the same name, which is how the enabled flag
            // and run level change.
            ts.RootFolder.RegisterTaskDefinition(TASK_NAME, td, TaskCreation.CreateOrUpdate, null, null, TaskLogonType.InteractiveToken, null);
        }
        public static void DisabledStartup() => RegisterStartup(false, false);
        public static bool IsStartupRegistered()
        {
            if (Globals.CommandLineOptions.NoStartupTask)
                return true;
            string TASK_NAME = GetTaskName();
            using TaskService ts = new();
            return ts.RootFolder.TaskExists(TASK_NAME);
        }
        public static void UnregisterAllStartup()
        {
            if (Globals.CommandLineOptions.NoStartupTask)
                return;
            using TaskService ts = new();
            using var tasks = ts.RootFolder.GetTasks(0);
            List<string> toDelete = [];
            string myTaskName = GetTaskName();
            // Keeps everything up to and including the first space, e.g. "PetiteMonitor ". With no
            // space the prefix is empty and would match every task, hence the check below.
            string myTaskPrefix = myTaskName[..(myTaskName.IndexOf(' ') + 1)];
            if (myTaskPrefix.Length == 0)
                throw new InvalidOperationException("Cannot determine task name prefix");
            foreach (var task in tasks)
            {
                if (task.Name.StartsWith(myTaskPrefix))
                    toDelete.Add(task.Name);
                task.Dispose();
            }
            // Names are gathered first and deleted afterwards, once enumeration is done; one
            // failed deletion is logged and the rest still run.
            foreach (var task in toDelete)
            {
                try
                {
                    Globals.LogStream?.Write($"Delete task: {task} ... ");
                    ts.RootFolder.DeleteTask(task, 0);
                    Globals.LogStream?.WriteLine($"OK");
                }
                catch (Exception ex)
                {
                    Globals.LogStream?.WriteLine($"{ex.Message}");
                }
            }
        }
        private static string GetTaskName()
        {
            string userSid = System.Security.Principal.WindowsIdentity.GetCurrent().User?.ToString()
                ?? System.Security.Principal.WellKnownSidType.NullSid.ToString();
            return $"{nameof(PetiteMonitor)} {userSid}";
        }
    }
}
