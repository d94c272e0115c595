/*
 * Starts the tray monitor. It turns command-line flags into Globals.CommandLineOptions, decides
 * whether this copy should run at all, and settles settings and startup-task state before it runs
 * MainForm. Main's order matters: flags are parsed first, and a second copy hands off to the
 * running one over the pipe and quits. One-off actions such as uninstalling or unregistering
 * startup return early, and only after that are first-run setup, startup registration and
 * elevation settled. Relaunching goes through the static RestartOptions, which SetRestartRequest
 * fills and RestartProcess reads to build the new copy's arguments. After the form closes,
 * resources are disposed, settings are saved and a requested restart is tried.
 */
using CyneRex.PetiteMonitor.Core;
using CyneRex.PetiteMonitor.FirstSetup;
using CyneRex.Utils;
using System.Reflection;
using System.Security.Principal;
using System.Text.RegularExpressions;

namespace CyneRex.PetiteMonitor
{

    internal static class Program
    {
        #region Restart options

        /// <summary>
        /// How a relaunch should change privilege. RestartProcess acts on Elevate, throws for
        /// DeElevate and leaves the level alone for NoChange.
        /// </summary>
        public enum PrivilegeOption
        {
            NoChange,
            Elevate,
            DeElevate
        }

        /// <summary>
        /// Shared state written by SetRestartRequest and read by RestartProcess, both during
        /// startup and after Application.Run returns. The last values set win.
        /// </summary>
        private static class RestartOptions
        {
            public static bool IsRestartRequired { get; set; }
            public static bool IsRegisterStartupRequired { get; set; }
            public static PrivilegeOption PrivilegeOption { get; set; }
            public static bool IsShowWindowRequired { get; set; }
        }

        #endregion

        #region Main process
        [STAThread]
        private static void Main(string[] args)
        {
            // Runs before any message box can be shown, because the checks below may already
            // report errors through ShowMessage.
            ApplicationConfiguration.Initialize();

            // Check administrator privileges.
            Globals.IsAdministrator = CheckAdministratorPrivileges();

            // Apply command line options.
            var options = ProcessCommandLineArgs(args);
            // Null means an unknown option was found and already reported, so the program exits
            // without doing anything.
            if (options is null)
            {
                return;
            }
            Globals.CommandLineOptions = options;
            // Catch unhandled exceptions.
            if (!Globals.CommandLineOptions.NoExceptionHandling)
            {
                // With CatchException, exceptions on the UI thread go to ThreadException instead
                // of ending the process. Other threads still reach the AppDomain handler.
                System.Windows.Forms.Application.SetUnhandledExceptionMode(System.Windows.Forms.UnhandledExceptionMode.CatchException);
                System.Windows.Forms.Application.ThreadException += OnApplicationThreadException;
                AppDomain.CurrentDomain.UnhandledException += OnCurrentDomainUnhandledException;
            }

            // Double start checking
            if (!Globals.CommandLineOptions.IsElevatedProcess && !Globals.CommandLineOptions.NoDoubleInstanceCheck)
            {
                // The rule above is skipped for elevated copies, and RestartProcess always adds
                // NoDoubleInstanceCheck to a relaunch. Without that, the new copy would see the
                // old process, which is still alive, and exit at once.
                if (IsDoubleInstance())
                {
                    try
                    {
                        // Notice the current instance if possible
                        AppPipeServer.SendCommand(AppCommand.RestoreFromTray);
                    }
                    catch (Exception)
                    {
                    }
                    // The second copy quits whether or not the running copy got the command.
                    return;
                }
            }

            // Special control by command line options
            if (Globals.CommandLineOptions.Uninstall)
            {
                // Uninstall runs before the settings upgrade or any first-run handling, so it
                // works on the settings as they are.
                Uninstall();
                return;
            }

            // Init resets settings to their defaults and deletes the settings file. Unlike
            // uninstall it doesn't return, so startup goes on as a first run if FirstRun defaults
            // to true.
            if (Globals.CommandLineOptions.Init)
            {
                // Mono's Reset restores only the values already loaded, so one is read first.
                _ = Properties.Settings.Default.FirstRun;
                Properties.Settings.Default.Reset();
                Properties.Settings.Default.Save();
                SettingsFileManager.DeleteSettingFile();
            }

            // Upgrade settings.
            UpgradeSettingsIfNeeded();

            // Unregister Task Scheduler's task for app startup.
            if (Globals.CommandLineOptions.UnregisterStartup)
            {
                UnregisterStartupTask();
                return;
            }

            // Check first run status.
            var isFirstRun = Globals.CommandLineOptions.ForceFirstRun;
            // An elevated relaunch never counts as a forced first run, so ForceFirstRun given to
            // the parent doesn't restart setup in the child.
            if (Globals.CommandLineOptions.IsElevatedProcess)
            {
                isFirstRun = false;
            }
            if (isFirstRun)
            {
                Properties.Settings.Default.FirstRun = true;
                Properties.Settings.Default.Save();
            }
            if (Properties.Settings.Default.FirstRun)
            {
                // Globals.IsFirstRun records the state before the setup dialog clears FirstRun
                // below. It is later passed along when requesting elevation.
                Globals.IsFirstRun = true;
            }

            // Check startup status
            var startupRegistered = StartupTaskHelper.IsStartupRegistered();

            // Manage cases in which appliction is started as administrator
            if (Globals.IsAdministrator)
            {
                // Running as administrator is refused while setup hasn't been done, and also when
                // the startup task can't be found.
                if (Properties.Settings.Default.FirstRun)
                {
                    ShowMessage(Resources.MSG_NoAdminAtFirstRun.ProcessEscaping(), Resources.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                if (!startupRegistered)
                {
                    ShowMessage(Resources.MSG_StartupTaskLost.ProcessEscaping(), Resources.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
            }

            // Initialize temporary variables
            var showWindowAtAdminMode = false;
            // RegisterStartup from the command line, or a non-admin AutoStart choice made in first
            // setup, leads to the registration further down.
            var forceRegisterStartup = Globals.CommandLineOptions.RegisterStartup;
            
            // Show first setup dialog
            if (Properties.Settings.Default.FirstRun)
            {
                // Cancelling first setup exits with FirstRun still true, so the dialog appears
                // again on the next start.
                if (ShowInitialSetupDialog() == false)
                {
                    return;
                }
                Properties.Settings.Default.FirstRun = false;
                Properties.Settings.Default.Save();
                // Register startup task
                if (Properties.Settings.Default.AutoStart)
                {
                    // With AdminMode, registration is not forced here. The flag is instead passed
                    // into the elevation request below.
                    if (Properties.Settings.Default.AdminMode)
                    {
                        showWindowAtAdminMode = true;
                    }
                    else
                    {
                        forceRegisterStartup = true;
                    }
                }
            }

            // Register startup task if not already done.
            if (!startupRegistered)
            {
                // Runs whenever no startup task was found at the check above.
                StartupTaskHelper.RegisterStartup(false, false);
            }

            // Relaunch as elevated process if needed.
            if (!Globals.CommandLineOptions.IsElevatedProcess && Properties.Settings.Default.AdminMode && !Globals.CommandLineOptions.NoElevate && !Globals.IsAdministrator)
            {
                // The arguments are positional: showWindowAtAdminMode sets
                // IsRegisterStartupRequired and IsFirstRun sets IsShowWindowRequired. If the
                // relaunch starts, this copy ends here. If it fails, RestartProcess has already
                // turned AdminMode off and this copy goes on unelevated.
                SetRestartRequest(true, PrivilegeOption.Elevate, showWindowAtAdminMode, Globals.IsFirstRun);
                if (RestartProcess(args))
                {
                    return;
                }
            }

            // In admin mode the task can only be registered by an administrator. Otherwise the
            // user is told and the program exits before the main form.
            if (forceRegisterStartup)
            {
                if (Properties.Settings.Default.AdminMode)
                {
                    if (Globals.IsAdministrator)
                    {
                        StartupTaskHelper.RegisterStartup(true);
                    }
                    else
                    {
                        ShowMessage(Resources.MSG_CannotRegisterStartupDueToNotAdmin, Resources.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                }
                else
                {
                    StartupTaskHelper.RegisterStartup(false);
                }
            }

            // Initialization
            Globals.InitializeAll();
            // Stored in Globals before Run so other code can reach the form while the message loop
            // runs.
            Globals.MainForm = new MainForm();

            // Run Application
            System.Windows.Forms.Application.Run(Globals.MainForm);

            // Termination
            Globals.DisposeAll();
            // Saved after disposal, so setting changes made while the form ran persist.
            Properties.Settings.Default.Save();

            // Restart as normal user
            if (RestartOptions.IsRestartRequired && RestartProcess(args) == false)
            {
                // Since there is no eloration now in UAC.
                SetRestartRequest(null, PrivilegeOption.NoChange, null, null);
                // The retry only sets the privilege to NoChange and keeps the other restart
                // options. If this second attempt fails too, an ApplicationException ends the
                // process.
                if (RestartProcess(args) == false)
                {
                    // Restart failed.
                    throw new ApplicationException(Resources.MSG_RestartFailed);
                }
            }
        }

        /// <summary>
        /// Set by the first reported error, so later exceptions during shutdown don't show more
        /// dialogs or overwrite the log.
        /// </summary>
        private static bool Aborted = false;
        /// <summary>
        /// These flags are stripped before relaunching so one-off actions don't repeat in the new
        /// copy. RestartProcess re-adds the ones the restart options call for. An argument is
        /// matched in lower case, as ProcessCommandLineArgs reads it.
        /// </summary>
        private static string[] NoInheritFlags = [
            SysConsts.CommandlineOptions.Elevated, SysConsts.CommandlineOptions.RegisterStartup, SysConsts.CommandlineOptions.NoDoubleInstanceCheck,
            SysConsts.CommandlineOptions.UnregisterStartup, SysConsts.CommandlineOptions.UnregisterStartup_short,
            SysConsts.CommandlineOptions.Init, SysConsts.CommandlineOptions.Init_short, SysConsts.CommandlineOptions.Silent];

        #region Handling general application error
        /// <summary>
        /// A non-Exception thrown object is wrapped so the error path always gets an Exception.
        /// </summary>
        private static void OnCurrentDomainUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            ApplicationError(e.ExceptionObject as Exception ?? new Exception("Unknown exception"));
        }

        private static void OnApplicationThreadException(object? sender, ThreadExceptionEventArgs e)
        {
            ApplicationError(e.Exception);
        }

        /// <summary>
        /// Shows an apology and, if the user answers Yes, writes version, OS, CLR and stack trace
        /// to a log on the desktop. In silent mode ShowMessage returns OK rather than Yes, so no
        /// log is written. Disposal errors are swallowed so Application.Exit is still reached.
        /// </summary>
        private static void ApplicationError(Exception exception)
        {
            if (Aborted)
            {
                return;
            }
            Aborted = true;
            if (ShowMessage(string.Format(Resources.MSG_SorryAppTerminated.ProcessEscaping(), Resources.AppName), Resources.AppName, MessageBoxButtons.YesNo, MessageBoxIcon.Error) == DialogResult.Yes)
            {
                using var writer = new StreamWriter(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "PetiteMonitor_ErrorLog.txt"));
                writer.WriteLine(Resources.AppName + " " + AssemblyUtils.GetAssemblyVersion());
                writer.WriteLine("OS: " + Environment.OSVersion.VersionString);
                writer.WriteLine($"CLR: {Environment.Version}");
                writer.WriteLine("Exception: " + exception.Message);
                writer.WriteLine("Stack Trace:");
                var lines = Regex.Split(exception.StackTrace ?? "", "\r\n|\r|\n");
                var r = new Regex(@" in [A-Z]:.+\\([^.]+?\.cs):");
                foreach (var line in lines)
                {
                    writer.WriteLine(r.Replace(line, " in $1:"));
                }
            }
            try
            {
                Globals.DisposeAll();
            }
            catch { }
            System.Windows.Forms.Application.Exit();
        }
        #endregion

        #region Helper functions for restarting

        private static bool CheckAdministratorPrivileges()
        {
            // The WindowsPrincipal policy makes Thread.CurrentPrincipal the current Windows user,
            // whose role is then checked. Without the policy the principal would not be a
            // WindowsPrincipal and the result would be false.
            Thread.GetDomain().SetPrincipalPolicy(PrincipalPolicy.WindowsPrincipal);
            return Thread.CurrentPrincipal is WindowsPrincipal p && p.IsInRole(WindowsBuiltInRole.Administrator);
        }

        /// <summary>
        /// Each null argument leaves its option unchanged, so callers can change one setting and
        /// keep the rest.
        /// </summary>
        public static void SetRestartRequest(bool? requestRestart = null, PrivilegeOption? privilege = null, bool? withRegisterStartup = null, bool? showWindow = null)
        {
            if (requestRestart is not null)
            {
                RestartOptions.IsRestartRequired = requestRestart.Value;
            }

            if (withRegisterStartup is not null)
            {
                RestartOptions.IsRegisterStartupRequired = withRegisterStartup.Value;
            }

            if (privilege is not null)
            {
                RestartOptions.PrivilegeOption = privilege.Value;
            }

            if (showWindow is not null)
            {
                RestartOptions.IsShowWindowRequired = showWindow.Value;
            }
        }

        /// <summary>
        /// Returns true once the new process has started. It does not wait for it or check that it
        /// keeps running. On failure it reports the error and returns false, and a failed elevation
        /// also switches AdminMode off and saves it.
        /// </summary>
        private static bool RestartProcess(string[] args)
        {
            if (RestartOptions.PrivilegeOption == PrivilegeOption.DeElevate)
            {
                throw new NotImplementedException("DeElevate is not implemented.");
            }

            // Start new process
            var processStartInfo = new System.Diagnostics.ProcessStartInfo()
            {
                UseShellExecute = true,
                WorkingDirectory = Environment.CurrentDirectory,
            };

            // The entry assembly's path is moved to the .exe extension, so a path ending in .dll
            // still launches the executable.
            var filename = Assembly.GetEntryAssembly()?.Location ?? "";
            filename = Path.ChangeExtension(filename, ".exe");
            processStartInfo.FileName = filename;

            var argsList = GetArgsToInherit(args);

            // Elevation is requested only while AdminMode is still set. The "runas" verb prompts
            // UAC and needs UseShellExecute, which is set above.
            if (RestartOptions.PrivilegeOption == PrivilegeOption.Elevate && Properties.Settings.Default.AdminMode)
            {
                processStartInfo.Verb = "runas";
                argsList.Add(SysConsts.CommandlineOptions.Elevated);
            }

            if (RestartOptions.IsShowWindowRequired)
            {
                argsList.Add(SysConsts.CommandlineOptions.ShowWindow);
            }

            // Always added, because this process is still running when the new copy performs its
            // own double-start check.
            argsList.Add(SysConsts.CommandlineOptions.NoDoubleInstanceCheck);

            if (RestartOptions.IsRegisterStartupRequired)
            {
                argsList.Add(SysConsts.CommandlineOptions.RegisterStartup);
            }

            processStartInfo.Arguments = string.Join(" ", argsList);
            try
            {
                System.Diagnostics.Process.Start(processStartInfo);
                return true;
            }
            catch
            {
                // Process.Start throws when the UAC prompt is declined. Turning AdminMode off
                // stops later starts from asking again.
                if (RestartOptions.PrivilegeOption == PrivilegeOption.Elevate)
                {
                    ShowMessage(Resources.MSG_FailedToElevateToAdmin.ProcessEscaping(), Resources.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    Properties.Settings.Default.AdminMode = false;
                    Properties.Settings.Default.Save();
                }
                else
                {
                    ShowMessage(Resources.MSG_RestartFailed, Resources.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                return false;
            }
        }

        /// <summary>
        /// Comparison is in lower case, but inherited arguments keep their original spelling.
        /// </summary>
        private static List<string> GetArgsToInherit(string[] args)
            => args.Where(x => NoInheritFlags.Contains(x.ToLower()) == false).ToList();

        #endregion

        /// <summary>
        /// AutoStart is cleared only after the tasks are removed, so a failure leaves the setting
        /// unchanged and shows the error text.
        /// </summary>
        private static void UnregisterStartupTask()
        {
            try
            {
                StartupTaskHelper.UnregisterAllStartup();
                Properties.Settings.Default.AutoStart = false;
                Properties.Settings.Default.Save();
                ShowMessage(Resources.MSG_StartupTaskUnregistered, Resources.AppName, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                ShowMessage(ex.Message, Resources.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private static bool IsDoubleInstance()
        {
            var myProcessName = System.Diagnostics.Process.GetCurrentProcess().ProcessName;
            // The count includes this process, so more than one means another copy is running.
            return System.Diagnostics.Process.GetProcessesByName(myProcessName).Length > 1 || IsDoubleInstanceUnderMono();
        }

        /// <summary>
        /// Under Mono another copy's process is named after the runtime, so the runtime processes'
        /// command lines (/proc) are searched for this program instead.
        /// </summary>
        private static bool IsDoubleInstanceUnderMono()
        {
            if (Type.GetType("Mono.Runtime") is null)
            {
                return false;
            }
            // This process is excluded by Id, because its own command line names the same program.
            var myId = System.Diagnostics.Process.GetCurrentProcess().Id;
            var myFileName = Path.GetFileName(Assembly.GetEntryAssembly()?.Location ?? "");
            return System.Diagnostics.Process.GetProcesses().Any(p =>
            {
                try
                {
                    // /proc/<id>/cmdline holds NUL-separated arguments, where the first is the
                    // runtime and a later one is the program file. Only file names are compared,
                    // so a copy started from another folder also counts.
                    var args = File.ReadAllText($"/proc/{p.Id}/cmdline").Split('\0');
                    return p.Id != myId && Path.GetFileName(args[0]).StartsWith("mono") && args.Skip(1).Any(a => Path.GetFileName(a) == myFileName);
                }
                catch (Exception)
                {
                    // The process has ended, or its command line can't be read.
                    return false;
                }
            });
        }

        /// <summary>
        /// Only Cancel aborts startup. Any other dialog result counts as completed setup.
        /// </summary>
        private static bool ShowInitialSetupDialog()
        {
            using var dialog = new FormFirstSetup();
            if (dialog.ShowDialog() == DialogResult.Cancel)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Upgrade pulls values from a previous version's saved settings. Setting and saving
        /// Upgraded makes this happen only while the flag reads false, so once per settings store.
        /// </summary>
        private static void UpgradeSettingsIfNeeded()
        {
            if (Properties.Settings.Default.Upgraded == false)
            {
                Properties.Settings.Default.Upgrade();
                Properties.Settings.Default.Upgraded = true;
                Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// In silent mode no box is shown and OK is returned, whatever buttons were asked for.
        /// Callers that test for Yes then take the No path.
        /// </summary>
        private static DialogResult ShowMessage(string message, string title, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            if (Globals.CommandLineOptions.IsSilentMode)
            {
                return DialogResult.OK;
            }
            return MessageBox.Show(message, title, buttons, icon);
        }
        /// <summary>
        /// Each step is wrapped separately so a failure doesn't stop the later ones.
        /// Globals.LogStream lets DeleteSettingFiles log into the temp file and is cleared in
        /// finally, before the writer is disposed at the end of the method.
        /// </summary>
        private static void Uninstall()
        {
            var logFileName = Path.Combine(Path.GetTempPath(), "PetiteMonitor_Uninstall.log");
            using var w = new StreamWriter(logFileName);
            Globals.LogStream = w;

            try
            {
                Globals.LogStream.WriteLine("Uninstall " + AssemblyUtils.GetProductName() + " " + AssemblyUtils.GetAssemblyVersion());
                Globals.LogStream.WriteLine("OS: " + Environment.OSVersion.VersionString);
                Globals.LogStream.WriteLine($"CLR: {Environment.Version}");

                if (IsDoubleInstance())
                {
                    try
                    {
                        // Try to kill main process
                        AppPipeServer.SendCommand(AppCommand.Exit);
                        // Gives the running copy a second to exit before its startup tasks and
                        // setting files are removed.
                        System.Threading.Thread.Sleep(1000);
                    }
                    catch (Exception)
                    {
                    }
                }
                // Unregister startup process
                try
                {
                    StartupTaskHelper.UnregisterAllStartup();
                }
                catch (Exception)
                {
                }

                // Delete all data files
                try
                {
                    DeleteSettingFiles();
                }
                catch (Exception)
                {
                }
            }
            finally
            {
                Globals.LogStream = null;
            }
        }

        /// <summary>
        /// Deletes per-version settings folders and then the separate settings file. The last step
        /// runs even if locating or deleting the folders failed.
        /// </summary>
        private static void DeleteSettingFiles()
        {
            // Find source path
            try
            {
                var cfg = System.Configuration.ConfigurationManager.OpenExeConfiguration(System.Configuration.ConfigurationUserLevel.PerUserRoamingAndLocal);
                var configpath = cfg.FilePath;
                Globals.LogStream?.WriteLine("Config File: " + configpath);
                // 3 levels of parent folders: product folder, company folder, user data folder
                var path = Path.GetDirectoryName(configpath);
                path = Path.GetDirectoryName(path);
                path = Path.GetDirectoryName(path);
                if (path is null || Path.GetFileName(path) != AssemblyUtils.GetCompanyName())
                {
                    throw new InvalidOperationException("Invalid folder name");
                }
                var productname = AssemblyUtils.GetProductName();

                // Delete directories in the folder
                foreach (var dir in Directory.GetDirectories(path))
                {
                    // Every folder whose name starts with the product name is removed recursively,
                    // covering settings of all versions and install locations. A failure on one
                    // folder is logged and the rest are still tried.
                    if (Path.GetFileName(dir).StartsWith(productname))
                    {
                        try
                        {
                            Globals.LogStream?.Write("Delete: " + dir + " ... ");
                            Directory.Delete(dir, true);
                            Globals.LogStream?.WriteLine("OK");
                        }
                        catch (Exception ex)
                        {
                            Globals.LogStream?.WriteLine(ex.Message);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Globals.LogStream?.WriteLine("Error: " + ex.Message);
            }

            // Delete setting file
            SettingsFileManager.DeleteSettingFile();
        }
        /// <summary>
        /// Each argument is lowered before matching, so option constants must be lower case to ever
        /// match. Repeated flags are harmless. The first unknown argument shows a message and makes
        /// the method return null.
        /// </summary>
        public static Globals.CommandLineOptionsCollection? ProcessCommandLineArgs(string[] args)
        {
            var show = false;
            var noElevate = false;
            var exitWhenClosed = false;
            var useDummyHwm = false;
            var noStartup = false;
            var forceFirstRun = false;
            var elevated = false;
            var registerStartup = false;
            var noDoubleInstanceCheck = false;
            var unregisterStartup = false;
            var silentMode = false;
            var init = false;
            var uninstall = false;
            var noExceptionHandling = false;
            var test = false;

            foreach (var arg in args)
            {
                switch (arg.ToLower())
                {
                    case SysConsts.CommandlineOptions.ShowWindow:
                        show = true;
                        break;
                    case SysConsts.CommandlineOptions.NoElevate:
                        noElevate = true;
                        break;
                    case SysConsts.CommandlineOptions.ExitWhenClosed:
                        exitWhenClosed = true;
                        break;
                    case SysConsts.CommandlineOptions.UseDummyHardwareMonitor:
                        useDummyHwm = true;
                        break;
                    case SysConsts.CommandlineOptions.ForceFirstRun:
                        forceFirstRun = true;
                        break;
                    case SysConsts.CommandlineOptions.NoStartupTask:
                        noStartup = true;
                        break;
                    case SysConsts.CommandlineOptions.RegisterStartup:
                        registerStartup = true;
                        break;
                    case SysConsts.CommandlineOptions.Elevated:
                        elevated = true;
                        break;
                    case SysConsts.CommandlineOptions.NoDoubleInstanceCheck:
                        noDoubleInstanceCheck = true;
                        break;
                    case SysConsts.CommandlineOptions.UnregisterStartup:
                    case SysConsts.CommandlineOptions.UnregisterStartup_short:
                        unregisterStartup = true;
                        break;
                    case SysConsts.CommandlineOptions.Init_short:
                    case SysConsts.CommandlineOptions.Init:
                        init = true;
                        break;
                    case SysConsts.CommandlineOptions.Silent:
                        silentMode = true;
                        break;
                    case SysConsts.CommandlineOptions.Uninstall:
                        uninstall = true;
                        break;
                    case SysConsts.CommandlineOptions.NoExceptionHandling:
                        noExceptionHandling = true;
                        break;
                    case SysConsts.CommandlineOptions.TestMode:
                        test = true;
                        break;
                    default:
                        // ShowMessage reads Globals.CommandLineOptions, which Main assigns only
                        // after this returns. A silent flag in the same arguments therefore
                        // doesn't hide this message.
                        ShowMessage(string.Format(Resources.MSG_UnknownOption, arg), Resources.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return null;
                }
            }
            // Test mode turns on five flags on top of any given. Elevated, startup and first-run
            // flags are left as they were parsed.
            if (test == true)
            {
                // Enable almoast all test flags
                noElevate = true;
                noStartup = true;
                useDummyHwm = true;
                show = true;
                exitWhenClosed = true;
            }
            // Generate command line option values from command line args
            return new Globals.CommandLineOptionsCollection(
                // Flags
                show,
                noElevate,
                exitWhenClosed,
                useDummyHwm,
                noStartup,
                forceFirstRun,
                elevated,
                registerStartup,
                noDoubleInstanceCheck,
                unregisterStartup,
                silentMode,
                init,
                uninstall,
                noExceptionHandling,
                test);
        }

        #endregion
    }
}
