/*
 * Exercises the task scheduler wrapper. It registers a disabled logon task twice under one name
 * with CreateOrUpdate, checks that exactly one disabled task of that name exists, then deletes it
 * and checks that it is gone.
 */
using CyneRex.PetiteMonitor.TaskScheduler;

namespace PetiteMonitor.Tests;

public class TaskSchedulerTests
{
    [Fact]
    public void LogonTaskIsRegisteredReplacedAndDeleted()
    {
        // The task name carries the same SID-style id that the logon trigger uses.
        const string name = "PetiteMonitor S-1-5-21-test";
        using var ts = new TaskService();

        // Registering twice checks that the second call replaces the task instead of adding
        // another one. Assert.Single below would fail on a duplicate.
        for (int i = 0; i < 2; i++)
        {
            using var td = ts.NewTask();
            using var exeAction = td.Actions.CreateExecAction();
            using var logonTrigger = td.Triggers.CreateLogonTrigger();
            td.Principal.RunLevel = RunLevel.Highest;
            td.Principal.LogonType = TaskLogonType.InteractiveToken;
            logonTrigger.UserId = "S-1-5-21-test";
            exeAction.Path = "/opt/PetiteMonitor.exe";
            td.Settings.Enabled = false;
            // User, password and security descriptor are passed as null.
            ts.RootFolder.RegisterTaskDefinition(name, td, TaskCreation.CreateOrUpdate, null!, null!, TaskLogonType.InteractiveToken, null!);
        }

        // RegisteredTask.Dispose releases a COM object, which these stand-ins are not.
        using (var tasks = ts.RootFolder.GetTasks(0))
        {
            var task = Assert.Single(tasks, t => t.Name == name);
            Assert.False(task.Enabled);
            // State is compared as text, so a disabled task must report "Disabled".
            Assert.Equal("Disabled", task.State);
        }
        ts.RootFolder.DeleteTask(name, 0);
        using (var tasks = ts.RootFolder.GetTasks(0))
        {
            Assert.DoesNotContain(tasks, t => t.Name == name);
        }
    }
}
