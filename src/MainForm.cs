/*
 * Main window that hosts one control panel per connected device and otherwise lives in the system
 * tray. The constructor sets up the invisible start, the saved size and the event wiring. Load
 * then reads settings and starts the data collector, the device watcher, the pipe server, the 500
 * ms timer and the tray icon. Watcher and pipe events arrive on other threads and are passed to
 * the UI thread with Invoke, where panels are added or removed. PageCount decides the layout: a
 * single panel is docked straight onto the form, while two or more are shown as tabs. Closing
 * normally fades out and hides to the tray; the form only really closes after CloseForm or with
 * the ExitWhenClosed option.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using CyneRex.PetiteMonitor.Core;
using CyneRex.PetiteMonitor.Properties;

namespace CyneRex.PetiteMonitor;

public partial class MainForm : Form
{
    /// <summary>
    /// UI timer ticking every 500 ms on the UI thread. It is started at the end of Load and drives
    /// only the no-device check in Timer_Tick.
    /// </summary>
    private System.Windows.Forms.Timer timer;
    /// <summary>
    /// Decides whether the tray guide is shown. It is cleared at the end of every FormClosing, so
    /// the guide appears at most once per run.
    /// </summary>
    private bool EnableFirstGuide;
    /// <summary>
    /// Number of consecutive ticks with zero devices. It is reset when a device is seen or when the
    /// searching picture is removed.
    /// </summary>
    private int NoDeviceCount;
    /// <summary>
    /// Once set, Timer_Tick stops counting until HideSearchingDevicePictureBox clears it again.
    /// </summary>
    private bool NoDeviceWarningShown;
    /// <summary>
    /// Non-null exactly while the searching overlay is on the form.
    /// </summary>
    private SearchingDevicePictureBox? PicSearchingDevice;
    private NotifyIcon NotifyIcon;
    /// <summary>
    /// True while RestoreFromTray changes WindowState and visibility, so MainForm_SizeChanged
    /// neither re-minimizes the window nor records an intermediate size.
    /// </summary>
    private bool RestoringFromNotifyIcon;
    /// <summary>
    /// Created the first time the form hides to the tray with the guide enabled, and disposed in
    /// FormClosed.
    /// </summary>
    private FormTasktrayGuide? formTasktrayGuide;
    /// <summary>
    /// Set only by CloseForm. It tells FormClosing to let the close go ahead instead of hiding to
    /// the tray.
    /// </summary>
    private bool IsFormClosing;
    /// <summary>
    /// Number of device panels shown. 0 means none, 1 means one panel docked directly on the form
    /// with the tab control hidden, and 2 or more means every panel sits in its own tab page.
    /// </summary>
    private int PageCount;
    /// <summary>
    /// True during RemoveControlPanel, so that TabControl1_Selecting cancels the selection changes
    /// caused by removing pages.
    /// </summary>
    private bool RemovingControlPanelPage;

    public MainForm()
    {
        // Must run first, because the lines below read Size and attach handlers to tabControl1.
        InitializeComponent();

        // 管理者権限で起動していなければ、フォームのタイトル末尾に
        // “(一般ユーザ権限で動作中です)”を追加する

        if (!Globals.IsAdministrator)
        {
            // Appends the localized general-user notice to the designer title.
            this.Text += " " + Resources.MSG_GeneralUserMode;
        }

        // ガイドが次に（タスクトレイに最小化した後に）表示されるかを
        // 決める。初回起動時か、/show オプションが付いている時だけ有効。

        EnableFirstGuide = Globals.IsFirstRun || Globals.CommandLineOptions.ShowWindow;

        // フォームは最初、見えない状態で読み込んだ後で再表示する
        // （フワッと表示）

        Opacity = 0.0d;          // 完全に見えない
        // Captured before the saved size is applied, so the window cannot be shrunk below its
        // designed size.
        MinimumSize = this.Size; // 最小サイズはデザイン時のサイズに固定

        // フォームのサイズをsettingsファイルから復元

        if (!Settings.Default.MainWindowSize.IsEmpty)
        {
            // An empty saved size means nothing has been stored yet, and the designer size is
            // kept.
            Size = Settings.Default.MainWindowSize;
        }

        // イベントハンドラを接続

        this.Load += MainForm_Load;
        // Fade-in and preview-mode switching follow every visibility change.
        this.VisibleChanged += MainForm_VisibleChanged;
        // Catches user minimizes so they can be turned into hide-to-tray.
        this.SizeChanged += MainForm_SizeChanged;
        // Handles both a real exit and close-to-tray; see IsFormClosing.
        this.FormClosing += MainForm_FormClosing;
        this.FormClosed += MainForm_FormClosed;
        // Used to block tab switches while RemoveControlPanel is removing pages.
        this.tabControl1.Selecting += TabControl1_Selecting;

        // タスクトレイにアイコンを表示
        NotifyIcon = new NotifyIcon();

        // 初回起動で無い場合（設定ファイルが保存されていた場合）、
        // および /show /test オプションが指定されていない場合
        // はフォームを最小化してタスクトレイに格納
        if (!Globals.IsFirstRun &&
            !Globals.CommandLineOptions.ShowWindow &&
            !Globals.CommandLineOptions.TestMode)
        {
            // Runs before the form is first shown, so a normal start goes straight to the tray.
            // Load repeats it once the window exists.
            MinimizeToTray();
        }

        // モニター表示を定期的に更新するタイマー

        timer = new System.Windows.Forms.Timer();
        // Timer_Tick's "more than two ticks" threshold relies on this interval: 3 × 500 ms is
        // about 1.5 seconds.
        timer.Interval = 500;
        timer.Tick += Timer_Tick;
    }

    // フォームのロード完了時
    private async void MainForm_Load(object sender, EventArgs e)
    {
        // Mono raises Load again when ShowInTaskbar recreates the window handle.
        this.Load -= MainForm_Load;

        // 常にウィンドウを表示するオプション無しで起動した場合は
        // フォームを一旦見えない状態にする

        if (!Globals.CommandLineOptions.ShowWindow)
        {
            // Without /show, the form stays hidden and is reached only through the tray icon or a
            // pipe command.
            this.Hide();
        }

        // Mono raises the Minimized size events before it maps the window, so MainForm_SizeChanged
        // never hides it; hide it again once it is shown. On Windows it is already hidden by then.
        if (WindowState == FormWindowState.Minimized)
        {
            // Posted rather than called directly, so it runs after Load returns and the window has
            // been shown.
            BeginInvoke(new Action(MinimizeToTray));
        }

        // 設定ファイルから設定を復元

        if (!Globals.CommandLineOptions.Init)
        {
            // Runs after the constructor has already read Settings.Default.MainWindowSize.
            SettingsFileManager.LoadFromFile();
        }
        else
        {
            // 初期化オプションが指定されていた場合は初期化する
            SettingsFileManager.ClearSettings();
        }

        // デバイスからのデータ読み取りを開始
        await Task.Run(() =>
            {
                // Runs on the thread pool so the UI thread is not blocked. The await returns to
                // the UI thread before the watcher and pipe subscriptions below.
                Globals.DataCollector.Start();
            });

        // デバイスの検出／切り離しを検知する設定
        Globals.DeviceWatcher.DeviceConnected += Watcher_DeviceConnected;
        // Handlers are attached before Start, so any event raised from Start onward reaches the
        // form.
        Globals.DeviceWatcher.DeviceDisconnected += Watcher_DeviceDisconnected;
        Globals.DeviceWatcher.Start();

        // プチモニが既に起動していた場合に通知される名前付きパイプを使って
        // 自分自身を前面に表示する
        Globals.AppPipeServer.SubscribeCommand(AppCommand.RestoreFromTray, AppPipeServer_RestoreFromTray);

        // 終了する
        Globals.AppPipeServer.SubscribeCommand(AppCommand.Exit, AppPipeServer_Exit);

        // Both commands are subscribed before the server starts listening.
        Globals.AppPipeServer.Start();

        // デバイス監視を定期的に行うタイマー
        timer.Start();

        // タスクトレイにアイコン表示、コンテキストメニュー、クリックイベント
        NotifyIcon.Icon = Resources.AppIcon;
        // Tooltip shown when hovering over the tray icon.
        NotifyIcon.Text = Resources.AppName;
        // Right-click shows the designer menu, whose Opening handler rebuilds the detail submenu.
        NotifyIcon.ContextMenuStrip = this.contextMenuStripNotifyIcon;
        // Mono raises Click without the mouse button; MouseClick carries it on Windows and Mono.
        NotifyIcon.MouseClick += NotifyIcon_Click;
        // Made visible only after icon, text, menu and click handler are in place.
        NotifyIcon.Visible = true;

        // 起動後、フォームが前面に表示されるようにする
        WinFormsHelper.BringToFront(this);
    }

    /// <summary>
    /// デバイスを検索中であることを示す
    /// </summary>
    private void ShowSearchingDevicePictureBox()
    {
        // Makes the method idempotent. A second call while the overlay exists changes nothing.
        if (PicSearchingDevice is not null)
        {
            return;
        }

        // Stops Timer_Tick from counting further while the overlay is up.
        NoDeviceWarningShown = true;

        SuspendLayout();

        // Docked to Fill and brought to the front, so it covers whatever panels or tabs are
        // already on the form.
        PicSearchingDevice = new SearchingDevicePictureBox();
        PicSearchingDevice.Dock = DockStyle.Fill;
        Controls.Add(PicSearchingDevice);

        ResumeLayout();

        PicSearchingDevice.BringToFront();
    }

    /// <summary>
    /// デバイス検索を終え、通常時の画面を表示する
    /// </summary>
    private void HideSearchingDevicePictureBox()
    {
        if (PicSearchingDevice is null)
        {
            return;
        }

        // The picture is removed and disposed, and the field is set back to null so a later call
        // to ShowSearchingDevicePictureBox can create a new one.
        Controls.Remove(PicSearchingDevice);
        PicSearchingDevice.Dispose();
        PicSearchingDevice = null;

        // デバイス検索中に切り替わった時にカウントと警告フラグを0にする
        NoDeviceCount = 0;
        // Both are reset so that, if all devices disappear again, counting starts over from zero.
        NoDeviceWarningShown = false;
    }

    // Globals.Devices監視タイマーが起動して500ms経過するごとに呼ばれる処理
    private void Timer_Tick(object? sender, EventArgs e)
    {
        // デバイスが接続されていない状態が続く場合にメッセージを表示する
        if (Globals.Devices.Count == 0)
        {
            // After the overlay is shown, ticks with zero devices are no longer counted.
            if (!NoDeviceWarningShown)
            {
                // Worked example: with no devices, ticks 1 and 2 give counts 1 and 2; tick 3 gives
                // 3, which is greater than 2, so the overlay appears after about 1.5 seconds.
                NoDeviceCount++;

                // 1.5秒間 (500ms * 3)デバイスが検出できなければプチモニ画面を非表示にして
                // 代わりにメッセージ画像を表示する。
                //
                // デバイスが再接続された時は非表示に戻す。
                if (NoDeviceCount > 2)
                {
                    ShowSearchingDevicePictureBox();
                    return;
                }
            }

            return;
        }
        else
        {
            // Any tick with a device resets the count, so gaps shorter than three ticks never show
            // the overlay. The overlay itself is removed only in Watcher_DeviceConnected.
            NoDeviceCount = 0;
        }
    }

    // プチモニのコマンドを受け取るパイプで通知があった時の処理は別スレッドで
    // 渡って来るので、パイプサーバのイベントハンドラ内の処理は
    // このメソッドからフォーム側にInvokeで処理を渡して実行する
    private void AppPipeServer_RestoreFromTray()
    {
        // Invoke blocks the pipe thread until RestoreFromTray has finished on the UI thread.
        this.Invoke(new Action(() =>
        {
            RestoreFromTray();
        }));
    }

    // 上と同様の処理
    private void AppPipeServer_Exit()
    {
        this.Invoke(new Action(() =>
        {
            // Goes through CloseForm, so FormClosing treats this as a real exit rather than hiding
            // to the tray.
            CloseForm();
        }));
    }

    // 画面を非表示にして、タスクバーからも削除する
    private void MinimizeToTray()
    {
        // ShowInTaskbar recreates the handle. It comes first, while the window is still shown
        // normally: Mono raises no VisibleChanged when a recreated or minimized window is hidden.
        ShowInTaskbar = false;

        // The check also ends re-entry. Setting Minimized raises SizeChanged, which calls this
        // method again; that inner call sees Minimized and skips this step.
        if (WindowState != FormWindowState.Minimized)
        {
            WindowState = FormWindowState.Minimized;
        }

        // Hiding raises VisibleChanged, which takes the devices out of preview mode.
        Visible = false;
    }

    // タスクトレイから画面を復元する
    private void RestoreFromTray()
    {
        // If the form is already visible, only the Activate below is needed.
        if (!Visible)
        {
            // Keeps MainForm_SizeChanged from acting on the state changes below.
            RestoringFromNotifyIcon = true;
            // Mono raises no VisibleChanged when a hidden form is shown while still Minimized.
            WindowState = FormWindowState.Normal;
            // Showing the form raises VisibleChanged, which starts the fade-in and puts devices
            // into preview mode.
            Visible = true;
            // Restores the taskbar button. WindowState is set to Normal again afterwards, in case
            // this change reset it.
            ShowInTaskbar = true;
            WindowState = FormWindowState.Normal;
            RestoringFromNotifyIcon = false;
        }

        // Runs in every case, so a visible but covered window is also brought forward.
        Activate();
    }

    private async void MainForm_VisibleChanged(object? sender, EventArgs e)
    {
        // 表示された時に徐々に画面を表示する（フワッと表示）
        if (Visible)
        {
            // The fade takes about 320 ms, and Visible is checked again after it because the form
            // may have been hidden during the await.
            await PerformFadeInAnimationAsync();
        }

        // プレビューモードにしているデバイスの切り替え
        if (Visible)
        {
            Globals.Devices.EnterPreviewMode();
        }
        else
        {
            Globals.Devices.LeavePreviewMode();
        }
    }

    // 徐々に見えるようにする処理
    private async Task PerformFadeInAnimationAsync()
    {
        // 完全に見えない状態から始める
        Opacity = 0.0d;

        // 表示タイミングの都合で少し待つ
        await Task.Delay(100);

        // 見えない状態から完全に見える状態になるまでの時間配分が
        // 心地よいタイミングになるまでOpacityプロパティを手動調整
        for (int i = 0; i <= 10; i++)
        {
            // Eleven steps from 0.0 to 1.0 with 20 ms each; together with the 100 ms wait at the
            // start, the fade takes about 320 ms.
            Opacity = 0.1d * i;
            await Task.Delay(20);
        }

        // 最後は100%映るようにしておく
        Opacity = 1.0d;
    }

    // 徐々に消えるようにする処理
    private async Task PerformFadeOutAnimationAsync()
    {
        // 見えた状態から消えるまでの時間配分が
        // 心地よいタイミングになるまでOpacityプロパティを手動調整
        for (int i = 10; i >= 0; i--)
        {
            // Runs from 1.0 down to 0.0 in eleven 20 ms steps, about 220 ms in total.
            Opacity = 0.1d * i;
            await Task.Delay(20);
        }

        // 最後は見えなくしておく
        Opacity = 0.0d;

    }

    // ウィンドウのサイズが変更された時
    private void MainForm_SizeChanged(object? sender, EventArgs e)
    {
        // RestoreFromTrayから通知された時は最小化/最小化から戻す処理は行わない
        if (RestoringFromNotifyIcon)
        {
            // Ignores size events that RestoreFromTray causes while it switches state.
            return;
        }

        // 最小化ボタンで通常最小化された時はタスクトレイに格納する
        if (WindowState == FormWindowState.Minimized)
        {
            // A minimize button press ends up hidden in the tray instead of on the taskbar.
            MinimizeToTray();
            return;
        }

        // 通常状態の画面の大きさを記録
        if (WindowState == FormWindowState.Normal)
        {
            // Only the Normal size is recorded, so maximized or minimized sizes are never restored
            // at startup.
            Settings.Default.MainWindowSize = this.Size;
        }
    }

    // タスクトレイに格納した時にアイコンをクリックすると画面を表示する
    private void NotifyIcon_Click(object? sender, EventArgs e)
    {
        // Attached to MouseClick in Load, so the arguments carry the button; anything else is
        // ignored.
        if (e is not MouseEventArgs arg)
        {
            return;
        }

        // Right clicks are left to the context menu.
        if (arg.Button != MouseButtons.Left)
        {
            return;
        }

        RestoreFromTray();
    }

    // トレイメニューのコントロールパネルを開く処理
    private void toolStripMenuItemOpenControlPanel_Click(object? sender, EventArgs e)
    {
        RestoreFromTray();
    }

    // トレイメニューのプチモニを終了する処理
    private void toolStripMenuItemClose_Click(object? sender, EventArgs e)
    {
        CloseForm();
    }

    // プチモニを終了する
    private void CloseForm()
    {
        // Must be set before Close, because FormClosing reads it synchronously.
        IsFormClosing = true;   // closingイベントで終了として扱うためのフラグ

        Close();
    }

    // About Boxを表示
    private void toolStripMenuItemAbout_Click(object? sender, EventArgs e)
    {
        // The dialog is modal and is disposed when it closes.
        using (var frm = new FormAbout())
        {
            frm.ShowDialog();
        }
    }

    // 設定画面を表示してその結果により再起動やタスクスケジューラの登録を実行
    private void toolStripMenuItemSetup_Click(object? sender, EventArgs e)
    {
        // 設定前の一覧
        var beforeAdmin = Settings.Default.AdminMode;
        // Values are taken before the dialog opens, so the changes can be detected afterwards.
        var beforeAuto = Settings.Default.AutoStart;
        var beforeUserSensor = Settings.Default.EnableUserSensor;

        // 設定を表示
        using (var frm = new FormSetup())
        {
            // The dialog's result is not checked; only before/after setting values decide what
            // happens.
            frm.ShowDialog();
        }

        // restart requests a restart and closes; register makes the restart elevated; chgTask asks
        // the restarted process to create the startup task; disabled closes without a restart
        // after telling the user to start as a general user.
        bool restart = false;
        bool register = false;
        bool chgTask = false;
        bool disabled = false;

        // 自動起動と管理者権限の設定変更に応じて実施する項目を整理
        if (!beforeAuto && Settings.Default.AutoStart)
        {
            // 自動起動を有効化、一般 -> 管理者
            if (!beforeAdmin && Settings.Default.AdminMode)
            {
                // Going from general to admin, task creation is left to the elevated restart
                // instead of being done now.
                chgTask = true; // 起動時にタスク作成
                register = true; // 管理者権限で再起動
                restart = true;
            }
            // 自動起動を有効化、管理者 -> 一般
            else if (beforeAdmin && !Settings.Default.AdminMode)
            {
                // The startup entry is registered in non-admin form immediately, and then the app
                // closes.
                StartupTaskHelper.RegisterStartup(false);
                disabled = true;
                
            }
            else
            {
                // The admin mode did not change, so the entry is registered with the current mode.
                StartupTaskHelper.RegisterStartup(Settings.Default.AdminMode);
            }
        }
        else if (beforeAuto && !Settings.Default.AutoStart)
        {
            // 自動起動を無効化、一般 -> 管理者
            if (!beforeAdmin && Settings.Default.AdminMode){
                // Startup is removed now, and the restart is elevated.
                StartupTaskHelper.DisabledStartup();
                register = true;
                restart = true;
            }
            // 自動起動を無効化、管理者 -> 一般
            else if (beforeAdmin && !Settings.Default.AdminMode){
                StartupTaskHelper.DisabledStartup();
                disabled = true;
            }
            else
            {
                // Only auto start changed, so no restart or close follows.
                StartupTaskHelper.DisabledStartup();
            }
        }
        else if (beforeAuto && Settings.Default.AutoStart)
        {
            // 自動起動のまま、一般 -> 管理者
            if (!beforeAdmin && Settings.Default.AdminMode)
            {
                // Same handling as enabling auto start while going from general to admin.
                chgTask = true; // 起動時にタスク作成
                register = true; // 管理者権限で再起動
                restart = true;
            }
            // 自動起動のまま、管理者 -> 一般
            else if (beforeAdmin && !Settings.Default.AdminMode)
            {
                // Re-registers the existing startup entry in non-admin form.
                StartupTaskHelper.RegisterStartup(false);
                disabled = true;
            }
        }
        else if (!beforeAuto && !Settings.Default.AutoStart)
        {
            // 自動起動なしのまま、一般 -> 管理者
            if (!beforeAdmin && Settings.Default.AdminMode)
            {
                // No startup entry changes; only an elevated restart is requested.
                register = true; // 管理者権限で再起動
                restart = true;
            }
            // 自動起動なしのまま、管理者 -> 一般
            else if(beforeAdmin && !Settings.Default.AdminMode)
            {
                // No startup change; the app just closes so it can be started as a general user.
                disabled = true;
            }
        }

        // A user-sensor change forces a restart even with no privilege change; register stays
        // false, so the generic message is used.
        if (beforeUserSensor != Settings.Default.EnableUserSensor)
        {
            restart = true;
        }

        // 設定項目が再起動処理を必要とするものであれば
        // 再起動要求メッセージを表示
        if (restart)
        {
            string postMessage = "";

            if (register)
            {
                // Requests that the restart be elevated.
                Program.SetRestartRequest(null, Program.PrivilegeOption.Elevate, null, null);

                postMessage = Resources.MSG_RestartToChangeToAdmin;
            }
            else
            {
                postMessage = Resources.MSG_RestartToApplySettings;
            }

            // 再起動後に自動起動タスクを作成するよう指定する
            if (chgTask)
            {
                // chgTask is only ever set together with register, so this only adds to an
                // elevated restart.
                Program.SetRestartRequest(null, null, true, null);
            }
            
            // メッセージにアプリ名を埋め込む
            postMessage = ResourceHelper.ProcessEscaping(postMessage);
            // Fills the message's format placeholders with the app name.
            postMessage = string.Format(postMessage, Resources.AppName);

            MessageBox.Show(
                this,
                postMessage,
                Resources.AppName,
                MessageBoxButtons.OK,
                MessageBoxIcon.Information);

            // The restart is requested only after the user has dismissed the message. CloseForm
            // then performs the real exit.
            Program.SetRestartRequest(true, null, null, null);
            CloseForm();
        }

        // 再起動はしないが一般権限で起動すべきものに変更した場合
        else if (disabled)
        {
            // メッセージにアプリ名を埋め込む
            string postMessage = ResourceHelper.ProcessEscaping(Resources.MSG_RestartToChangeToGeneralUser);
            postMessage = string.Format(postMessage, Resources.AppName);

            MessageBox.Show(
                this,
                postMessage,
                Resources.AppName,
                MessageBoxButtons.OK,
                MessageBoxIcon.Information);

            // Closes for real without any restart request.
            CloseForm();
        }
    }

    // フォームが閉じられようとしている時
    private async void MainForm_FormClosing(object? sender, FormClosingEventArgs e)
    {
        // Real-exit path. The watcher and pipe handlers are detached so later events do not Invoke
        // on a form that is going away.
        if (Globals.CommandLineOptions.ExitWhenClosed || IsFormClosing)
        {
            Globals.DeviceWatcher.DeviceConnected -= Watcher_DeviceConnected;
            Globals.DeviceWatcher.DeviceDisconnected -= Watcher_DeviceDisconnected;
            Globals.AppPipeServer.UnsubscribeCommand(AppCommand.RestoreFromTray, AppPipeServer_RestoreFromTray);
            Globals.AppPipeServer.UnsubscribeCommand(AppCommand.Exit, AppPipeServer_Exit);
        }
        else
        {
            // Must be set before the first await, because the close is decided as soon as this
            // handler returns to its caller.
            e.Cancel = true; // 終了をキャンセル

            // The fade runs on the already-visible window before it is hidden to the tray.
            await PerformFadeOutAnimationAsync();
            MinimizeToTray();

            // EnableFirstGuide is read only after the fade's await.
            if (EnableFirstGuide)
            {
                formTasktrayGuide = new FormTasktrayGuide();
                formTasktrayGuide.ShowGuide();
            }
        }

        // Settings are saved on both paths unless in test mode. Any exception from the save is
        // discarded, so closing or hiding continues.
        if (!Globals.CommandLineOptions.TestMode)
        {
            try
            {
                SettingsFileManager.SaveToFile();
            }
            catch (Exception)
            {
            }
        }

        // Cleared on both paths, so the guide is shown at most once.
        EnableFirstGuide = false;
    }

    // フォームが閉じられた後（終了が確定してから）
    private void MainForm_FormClosed(object? sender, FormClosedEventArgs e)
    {
        // The icon is hidden before it is disposed, so it leaves the tray.
        NotifyIcon.Visible = false;
        NotifyIcon.Dispose();
        // The guide is null if it was never shown.
        formTasktrayGuide?.Dispose();
    }

    // プチモニ/スコアバー/設定TOOLのコントロールパネルの表示切り替え
    // １画面目にプチモニを表示後、
    // ２画面目以降にスコアバー、設定TOOLを表示
    // 
    //             1画面目                  X画面目        
    //   プチモニ接続完了から順次  スコアバー接続: スコアバー
    //                            設定TOOL接続  : 設定TOOL
    //                            スコアバー/設定TOOL存在時： タブで表示

    private void AddControlPanel(DeviceControlPanel panel)
    {
        // First panel: it is docked straight onto the form and the tab control is hidden.
        if (PageCount == 0)
        {
            // デバイスが1つだけ繋がっているときは、タブを使わずに
            // 直接コントロールパネルフォームを貼る
            tabControl1.Visible = false;
            panel.Dock = DockStyle.Fill;
            Controls.Add(panel);
            PageCount++;
        }
        else
        {
            // スコアバー/設定TOOLを表示するにはタブ表示にする
            // プチモニのみ表示されている状態からスコアバー/設定TOOLのパネルが追加されたとき
            // プチモニをタブページに貼ってからスコアバーをタブページに貼る
            TabPage? tabPage = null;
            // Going from one panel to two, the panel already docked on the form is moved into a
            // tab page before the new one is added.
            if (PageCount == 1)
            {
                DeviceControlPanel? oldpanel = null;
                // With PageCount at 1, only one DeviceControlPanel sits directly on the form, so
                // the last match is that panel.
                foreach (var item in Controls)
                {
                    if (item is DeviceControlPanel control)
                    {
                        oldpanel = control;
                    }
                }

                if (oldpanel != null)
                {
                    Controls.Remove(oldpanel);
                    AddControlPanelAsTabPage(oldpanel);
                }
            }
            // Example: a third device arrives with PageCount 2. The move above is skipped, a tab
            // is added, PageCount becomes 3 and the new tab is selected.
            tabPage = AddControlPanelAsTabPage(panel);
            tabControl1.Visible = true;
            PageCount++;

            // PageCount is at least 2 here, so the newly added tab is always selected.
            if (PageCount > 1)
            {
                tabControl1.SelectedTab = tabPage;
            }
        }
    }

    private TabPage AddControlPanelAsTabPage(DeviceControlPanel panel)
    {
        panel.SuspendLayout();

        var device = panel.OwnerDevice;
        // The tab is titled with the device nickname. The Tag holds the USB path, but removal
        // looks panels up through their OwnerDevice instead.
        TabPage newTabPage = new TabPage(device.Settings.DeviceNickname);
        newTabPage.Tag = device?.USB_path;

        // TabPageにDeviceControlPanelを配置
        newTabPage.Controls.Add(panel);
        panel.Dock = DockStyle.Fill;    // パネルのサイズをTabPageにフィットさせる

        // タブページを昇順に並べて追加する
        WinFormsHelper.AddAscendingly(tabControl1.TabPages, newTabPage);

        // Returns the page so AddControlPanel can select it.
        panel.ResumeLayout();
        
        return newTabPage;

    }

    // プチモニ/設定TOOL/スコアバーのコントロールパネルの削除
    // 
    //             1画面目                  X画面目        
    //   プチモニ接続完了から順次  スコアバー接続: スコアバー
    //                            設定TOOL接続  : 設定TOOL
    //                            スコアバー/設定TOOL存在時： タブで表示
    //
    private void RemoveControlPanel(string path)
    {
        // Set before any page is removed, so the Selecting events raised by the removal are
        // cancelled.
        RemovingControlPanelPage = true;

        // Single-panel layout: the panel is found among the form's controls by its device's USB
        // path. If no panel matches, nothing changes.
        if (PageCount == 1)
        {
            var myControlPanel = Controls.OfType<DeviceControlPanel>()
                .FirstOrDefault(p => p.OwnerDevice?.USB_path == path);

            if (myControlPanel is not null)
            {
                Controls.Remove(myControlPanel);
                myControlPanel.Dispose();
                PageCount--;
            }
        }
        else
        {
            // Each tab page's first control is taken to be its DeviceControlPanel, as placed by
            // AddControlPanelAsTabPage.
            var tabPage = tabControl1.TabPages
                .Cast<TabPage>()
                .FirstOrDefault(tp => ((DeviceControlPanel)tp.Controls[0]).OwnerDevice?.USB_path == path);

            if (tabPage is not null)
            {
                var ctrl = (DeviceControlPanel)tabPage.Controls[0];
                if (ctrl is null)
                {
                    throw new InvalidOperationException("Invalid control panel at RemoveControlPanel");
                }

                tabPage.Controls.Remove(ctrl);
                // The panel is detached and disposed before its tab page is removed and disposed.
                ctrl.Dispose();

                tabControl1.TabPages.Remove(tabPage);
                tabPage.Dispose();
                PageCount--;
            }

            // 残りのパネルが1件になったときは、
            // 残ったタブページを削除し、
            // タブ表示ではなく、直接フォームにパネルを表示する

            if (PageCount == 1)
            {
                // When one tab is left, its panel is pulled out so the single-panel layout can be
                // restored.
                var masterPanel = (DeviceControlPanel)tabControl1.TabPages[0].Controls[0];
                if (masterPanel is null)
                {
                    throw new InvalidOperationException("Invalid control panel at RemoveControlPanel");
                }

                tabControl1.Visible = false;
                // The panel is detached before the page is disposed, because disposing a control
                // also disposes its children.
                tabControl1.TabPages[0].Controls.RemoveAt(0);

                var remainTabPage = tabControl1.TabPages[0];
                tabControl1.TabPages.RemoveAt(0);
                remainTabPage.Dispose();

                // Example: with two devices, one is removed, taking PageCount from 2 to 1.
                // Lowering it to 0 here makes AddControlPanel take its direct branch and set it
                // back to 1.
                PageCount--;

                AddControlPanel(masterPanel);
            }
        }

        // Cleared before the selection below, so that selection is not cancelled.
        RemovingControlPanelPage = false;

        if (tabControl1.TabPages.Count > 0)
        {
            // Tab pages exist only in the tabbed layout, and then the first tab is selected.
            tabControl1.SelectedIndex = 0;
        }
    }

    // タブページを切り替えた時に、プチモニ切り離し時のタブページ削除時だけ切り替えをキャンセルする
    private void TabControl1_Selecting(object? sender, TabControlCancelEventArgs e)
    {
        if (RemovingControlPanelPage is false)
        {
            return;
        }

        // Only selection changes caused by page removal are cancelled; the user's own tab clicks
        // pass through.
        e.Cancel = true;
    }

    // デバイスがPCに接続された時
    private void Watcher_DeviceConnected(DeviceConnectedEventArgs arg)
    {
        // 別スレッドでイベントハンドラに渡ってくるので処理はInvokeで任せる
        var device = arg.Device;
        // Invoke blocks the watcher thread until the panel has been added on the UI thread.
        this.Invoke(new Action(() =>
        {
            // 検索中の警告画像を非表示にする
            HideSearchingDevicePictureBox();

            DeviceControlPanel panel = device.CreateControlPanelPage();
            // Attached before the panel is shown, so setting changes update Globals.
            panel.SettingChanged += Panel_SettingChanged;

            if (Visible)
            {
                // Preview mode is entered only while the window is visible, matching what
                // VisibleChanged does for all devices.
                device.EnterPreviewMode();
            }

            AddControlPanel(panel);

            // Called after the panel has been placed in the layout.
            panel.InvokeSettingChanged();

            // A new device brings the window back from the tray. MinimizeToTray leaves the state
            // at Minimized, so this check catches the hidden window.
            if(device.IsNewDevice && this.WindowState == FormWindowState.Minimized)
            {
                RestoreFromTray();
            }
        }));
    }

    // デバイスの接続が解除された時
    private void Watcher_DeviceDisconnected(DeviceDisconnectedEventArgs ea)
    {
        // 別スレッドでイベントハンドラに渡ってくるので処理はInvokeで任せる
        this.Invoke(new Action(() =>
        {
            // Removal is keyed by device path; a path with no matching panel leaves the layout
            // unchanged.
            RemoveControlPanel(ea.DevicePath);
        }));
    }

    // コントロールパネルで設定が変更された時
    //
    // Globalsに対して変更を反映する
    // 変更によってコントロールパネル自体が
    // 状態変更する必要がある場合は呼ぶ側が
    // InvokeSettingChangedメソッドを呼ぶ
    private void Panel_SettingChanged(object? sender, EventArgs e)
    {
        if (sender is not DeviceControlPanel panel)
        {
            throw new InvalidOperationException("Invalid sender");
        }

        var device = panel.OwnerDevice;
        var profile = device.Profile;
        // Stores the device's current settings under its profile.
        Globals.Settings[profile] = device.Settings;

        // Recomputed from every device, so the collector's sources follow the latest settings.
        Globals.DataCollector.RequiredDataSources = Globals.Devices.GetRequiredDataSources();
    }

    // トレイメニューが開いた時
    // デバイスごとの詳細設定を動的にトレイメニューの
    // 親メニューに追加する
    private void contextMenuStripNotifyIcon_Opening(object? sender, CancelEventArgs e)
    {
        // Disposing an item removes it from DropDownItems, so the count falls to zero and the old
        // items and their Click handlers are released.
        while (toolStripMenuItemDetail.DropDownItems.Count > 0)
        {
            toolStripMenuItemDetail.DropDownItems[0].Dispose();
        }

        toolStripMenuItemDetail.DropDownItems.Clear();

        int itemCount = 0;
        // Rebuilt every time the menu opens, sorted by nickname. Devices without a detail dialog
        // class get no entry.
        foreach (var item in Globals.Devices.OrderBy(d => d.Value.Settings.DeviceNickname))
        {
            var device = item.Value;

            if (device.DeviceDetailDialogClass is null)
            {
                continue;
            }

            var node = new ToolStripMenuItem(device.Settings.DeviceNickname + "の詳細設定");
            // The profile is looked up again at click time, so the dialog is bound to the device
            // currently registered under it.
            node.Tag = device.Profile;
            node.Click += DeviceDetail_Click;

            toolStripMenuItemDetail.DropDownItems.Add(node);
            itemCount++;
        }

        // 詳細設定を持つデバイスが1つも無い時は設定項目なしと表示する
        if (itemCount == 0)
        {
            // A disabled placeholder keeps the submenu from being empty.
            var node = new ToolStripMenuItem("設定する項目がありません");
            node.Enabled = false;

            toolStripMenuItemDetail.DropDownItems.Add(node);
        }
    }

    // デバイスの詳細設定ダイアログを表示
    private void DeviceDetail_Click(object? sender, EventArgs e)
    {
        if (sender is not ToolStripMenuItem node)
        {
            throw new InvalidOperationException("Invalid sender at DeviceDetail_Click");
        }

        if (node.Tag is not DeviceProfile profile)
        {
            throw new InvalidOperationException("Invalid tag at DeviceDetail_Click");
        }

        // The device is looked up by the profile kept in the menu item's Tag.
        var device = Globals.Devices[profile];

        using (var frm = device.CreateDeviceDetailDialog())
        {
            // The device is set before ShowDialog, so the dialog can use it from the start.
            frm.Device = device;
            frm.ShowDialog();
        }
    }

    private void toolStripMenuItemSupportInfo_Click(object sender, EventArgs e)
    {
        // Modal dialog, disposed when closed, like the About box.
        using (var frm = new FormSupportInfo())
        {
            frm.ShowDialog();
        }
    }
}
