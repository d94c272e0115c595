/*
 * Static application-wide state: the device list, settings per profile, command-line options and
 * one-shot slots for the main form, device watcher, data collector, pipe server and shared memory.
 * InitializeAll must run once before any slot getter is read. Each getter throws while its field
 * is null, and each setter throws if the field is already set. DisposeAll disposes the objects and
 * nulls those fields, after which their getters throw again. MainForm is assigned by the caller
 * rather than by InitializeAll, and DisposeAll never clears it.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;


namespace CyneRex.PetiteMonitor.Core;

/// <summary>
/// アプリケーション全体で使われるグローバルオブジェクト。
/// </summary>
public class Globals
{
    public static bool Initialized { get; private set; } = false;
    public static bool IsAdministrator { get; set; } = false;
    public static bool IsFirstRun { get; set; } = false;
    public static DeviceList Devices { get; private set; } = new();
    /// <summary>
    /// The dictionary uses the default comparer, so lookups depend on how DeviceProfile defines
    /// equality.
    /// </summary>
    public static Dictionary<DeviceProfile, DeviceSetting> Settings { get; private set; } = new();
    public static CommandLineOptionsCollection CommandLineOptions { get; set; } = new();
    /// <summary>
    /// A null field means "not initialized"; the matching property turns that into an
    /// InvalidOperationException.
    /// </summary>
    private static MainForm? _MainForm = null;
    private static DeviceWatcher? _DeviceWatcher = null;
    private static DataCollector? _DataCollector = null;
    private static AppPipeServer? _AppPipeServer = null;
    private static UserExtensionSharedMemory? _UserExtensionSharedMemory = null;

    /// <summary>
    /// すべてのグローバルオブジェクトを初期状態で初期化する。このメソッドは、アプリケーションの起動時にのみ呼び出す。
    /// </summary>
    public static void InitializeAll()
    {
        if (Initialized)
        {
            throw new InvalidOperationException("Global objects are already initialized.");
        }

        // This replaces the instance created by the field initializer, so a list from before
        // initialization is dropped.
        Devices = new();
        // The private setters accept these assignments only because the fields start null or were
        // nulled by DisposeAll.
        DeviceWatcher = new();
        DataCollector = new();
        AppPipeServer = new();
        UserExtensionSharedMemory = new();

        // The shared memory object is always created, but Initialize runs only when the user
        // sensor setting is on.
        if (Properties.Settings.Default.EnableUserSensor)
        {
            UserExtensionSharedMemory.Initialize();
        }

        // The flag is set only after every step succeeds. If a constructor throws midway, the flag
        // stays false while earlier fields remain set, and a repeat call would then fail in those
        // setters.
        Initialized = true;
    }

    /// <summary>
    /// すべてのグローバルオブジェクトを破棄する。このメソッドは、アプリケーションの終了時にのみ呼び出す。
    /// </summary>
    public static void DisposeAll()
    {
        if (!Initialized)
        {
            throw new InvalidOperationException("Global objects are not initialized.");
        }
        // The flag is cleared before teardown, so a second DisposeAll throws even if one of the
        // Dispose calls below throws.
        Initialized = false;
        // Each field is nulled after disposal so its getter reports "not initialized" and a later
        // InitializeAll can assign it again.
        if (_AppPipeServer is not null)
        {
            _AppPipeServer.Dispose();
            _AppPipeServer = null;
        }
        if (_DeviceWatcher is not null)
        {
            _DeviceWatcher.Dispose();
            _DeviceWatcher = null;
        }
        if (_DataCollector is not null)
        {
            _DataCollector.Dispose();
            _DataCollector = null;
        }
        // The devices are disposed but the list object stays; InitializeAll replaces it with a new
        // one.
        Devices.DisposeAll();
        if (_UserExtensionSharedMemory is not null)
        {
            _UserExtensionSharedMemory.Dispose();
            _UserExtensionSharedMemory = null;
        }
    }

    /// <summary>
    /// メインフォーム。
    /// </summary>
    public static MainForm MainForm
    {
        get
        {
            if (_MainForm is null)
            {
                throw new InvalidOperationException("MainForm is not initialized.");
            }
            return _MainForm;
        }
        // Assignable once per process, since DisposeAll does not reset it. Assigning null while
        // unset leaves the form unset, so the getter keeps throwing.
        set
        {
            if (_MainForm is not null)
            {
                throw new InvalidOperationException("MainForm is already initialized.");
            }
            _MainForm = value;
        }
    }

    /// <summary>
    /// デバイスの接続を監視するオブジェクト。
    /// </summary>
    public static DeviceWatcher DeviceWatcher
    {
        get
        {
            if (_DeviceWatcher is null)
            {
                throw new InvalidOperationException("DeviceWatcher is not initialized.");
            }
            return _DeviceWatcher;
        }
        private set
        {
            if (_DeviceWatcher is not null)
            {
                throw new InvalidOperationException("DeviceWatcher is already initialized.");
            }
            _DeviceWatcher = value;
        }
    }

    /// <summary>
    /// コンピューターのセンサ値を取得するオブジェクト。
    /// </summary>
    public static DataCollector DataCollector
    {
        get
        {
            if (_DataCollector is null)
            {
                throw new InvalidOperationException("DataCollector is not initialized.");
            }
            return _DataCollector;
        }
        private set
        {
            if (_DataCollector is not null)
            {
                throw new InvalidOperationException("DataCollector is already initialized.");
            }
            _DataCollector = value;
        }
    }

    /// <summary>
    /// プロセス間通信のためのパイプサーバー。
    /// </summary>
    public static AppPipeServer AppPipeServer
    {
        get
        {
            if (_AppPipeServer is null)
            {
                throw new InvalidOperationException("AppPipeServer is not initialized.");
            }
            return _AppPipeServer;
        }
        private set
        {
            if (_AppPipeServer is not null)
            {
                throw new InvalidOperationException("AppPipeServer is already initialized.");
            }
            _AppPipeServer = value;
        }
    }

    /// <summary>
    /// ユーザー拡張機能のための共有メモリ。
    /// </summary>
    public static UserExtensionSharedMemory UserExtensionSharedMemory
    {
        get
        {
            if (_UserExtensionSharedMemory is null)
            {
                throw new InvalidOperationException("UserExtensionSharedMemory is not initialized.");
            }
            return _UserExtensionSharedMemory;
        }
        private set
        {
            if (_UserExtensionSharedMemory is not null)
            {
                throw new InvalidOperationException("UserExtensionSharedMemory is already initialized.");
            }
            _UserExtensionSharedMemory = value;
        }
    }

    /// <summary>
    /// Stays null until a caller assigns it, so every writer must check it first.
    /// </summary>
    public static StreamWriter? LogStream { get; set; }

    /// <summary>
    /// Read-only set of parsed command-line switches. The default constructor leaves every flag
    /// false, and Globals.CommandLineOptions holds such an instance until replaced.
    /// </summary>
    public class CommandLineOptionsCollection
    {
        public CommandLineOptionsCollection() { }
        /// <summary>
        /// All fifteen parameters are bools matched by position, so swapped arguments compile
        /// silently; the final parameter, test, sets TestMode.
        /// </summary>
        public CommandLineOptionsCollection(bool showWindow, bool noElevate, bool exitWhenClosed, bool useDummyHardwareMonitor, bool noStartupTask, bool forceFirstRun, bool isElevatedProcess, bool registerStartup, bool noDoubleInstanceCheck, bool unregisterStartup, bool isSilentMode, bool init, bool uninstall, bool noExceptionHandling, bool test)
        {
            ShowWindow = showWindow;
            NoElevate = noElevate;
            ExitWhenClosed = exitWhenClosed;
            UseDummyHardwareMonitor = useDummyHardwareMonitor;
            NoStartupTask = noStartupTask;
            ForceFirstRun = forceFirstRun;
            IsElevatedProcess = isElevatedProcess;
            RegisterStartup = registerStartup;
            NoDoubleInstanceCheck = noDoubleInstanceCheck;
            UnregisterStartup = unregisterStartup;
            IsSilentMode = isSilentMode;
            Init = init;
            Uninstall = uninstall;
            NoExceptionHandling = noExceptionHandling;
            TestMode = test;
        }

        public bool ShowWindow { get; private set; }
        public bool NoElevate { get; private set; }
        public bool ExitWhenClosed { get; private set; }
        public bool UseDummyHardwareMonitor { get; private set; }
        public bool NoStartupTask { get; private set; }
        public bool ForceFirstRun { get; private set; }
        public bool IsElevatedProcess { get; private set; }
        public bool RegisterStartup { get; private set; }
        public bool NoDoubleInstanceCheck { get; private set; }
        public bool UnregisterStartup { get; private set; }
        public bool IsSilentMode { get; private set; }
        public bool Init { get; private set; }
        public bool Uninstall { get; private set; }
        public bool NoExceptionHandling { get; private set; }
        public bool TestMode { get; private set; }
    }
}
