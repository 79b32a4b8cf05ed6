using Base.Forms;

using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;

using EvdeVan.Properties;

using Quabetra.Pdd.Utils;

namespace EvdeVan
{
    /// <summary>
    /// 主窗口
    /// </summary>
    public partial class FormMain : FormBase
    {
        /// <summary>
        /// 进程ID
        /// </summary>
        private int mPid;

        /// <summary>
        /// 文件名
        /// </summary>
        private string mFileName;

        /// <summary>
        /// 是否可以关闭
        /// </summary>
        private bool CanClose;

        /// <summary>
        /// 托盘菜单
        /// </summary>
        private ContextMenu mNotifyIconMenu;

        /// <param name="args"></param>
        public FormMain(string[] args)
        {
            InitializeComponent();

            this.CanChangeWindowSize = false;

            // Exactly two arguments are expected: the process id, and the program's file name
            // without ".exe". Restart appends the extension. Any other count leaves both fields
            // unset.
            if (args != null && args.Length == 2)
            {
                int pid;
                // An unparsable id leaves mPid at 0. Load treats that as having no process and
                // never starts the monitoring loop.
                if (int.TryParse(args[0], out pid))
                {
                    this.mPid = pid;
                }

                this.mFileName = args[1];
            }
        }

        /// <summary>
        /// 初始化时
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FormMain_Load(object sender, EventArgs e)
        {
            // The monitoring loop reads Settings.Default.Open on every pass, so this checkbox and
            // the saved setting control whether processes are checked.
            this.CbOpen.Checked = Settings.Default.Open;

            this.InitializeNotifyIcon();

            // Both the id and the file name are needed, because the loop checks the id and Restart
            // uses the name.
            if (this.mPid != 0 && !string.IsNullOrEmpty(this.mFileName))
            {
                System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    DateTime start = DateTime.Now;

                    while (true)
                    {
                        TimeSpan ts = DateTime.Now - start;
                        // This is built before the try so the catch branch can still show how long
                        // monitoring has run. For example, 1 day 2 h 3 min 4 s gives "1天2小时3分4秒".
                        string time = ts.Days.ToString() + "天" + ts.Hours.ToString() + "小时" + ts.Minutes.ToString() + "分" + ts.Seconds.ToString() + "秒";
                        try
                        {
                            if (Settings.Default.Open)
                            {
                                // Process.GetProcessById throws when no process has this id, and a
                                // process that has exited counts as not running and throws too. That
                                // exception is what sends the loop into the catch branch, which
                                // waits and then restarts the program.
                                Process proc = Process.GetProcessById(this.mPid);
                                if (proc.HasExited) throw new Exception("检测到软件未运行，尝试重新打开软件");

                                // Invoke needs a live window handle. These checks skip the UI
                                // update, and in the catch branch the restart as well, once the
                                // form is disposed or not yet created.
                                if (!this.IsDisposed && this.IsHandleCreated)
                                {
                                    Invoke(new Action(() =>
                                    {
                                        this.LblMonitorTime.Text = "已监控：" + time;

                                        if (proc != null)
                                        {
                                            this.LblStatus.Text = "软件运行正常";
                                            this.LblStatus.ForeColor = Color.Green;
                                        }
                                        else
                                        {
                                            throw new Exception("检测到软件未运行，尝试重新打开软件");
                                        }
                                    }));
                                }
                            }
                            else
                            {
                                Thread.Sleep(1000);

                                // Resetting start while monitoring is off makes the elapsed time
                                // count from when it is switched back on. With the finally sleep,
                                // each pass while off takes about 2 s.
                                start = DateTime.Now;

                                if (!this.IsDisposed && this.IsHandleCreated)
                                {
                                    Invoke(new Action(() =>
                                    {
                                        this.LblMonitorTime.Text = "";
                                        this.LblStatus.Text = "监控已关闭";
                                        this.LblStatus.ForeColor = Color.Red;
                                    }));
                                }
                            }
                        }
                        catch
                        {
                            if (!this.IsDisposed && this.IsHandleCreated)
                            {
                                Invoke(new Action(() =>
                                {
                                    this.LblMonitorTime.Text = "已监控：" + time;
                                    this.LblStatus.Text = "检测到软件未运行，5秒后尝试重新打开软件";
                                    this.LblStatus.ForeColor = Color.Red;
                                }));
                            }

                            // This waits 5 s after reporting the missing program, matching the
                            // status text. With the finally sleep, a failed check costs about 6 s
                            // before the next pass.
                            Thread.Sleep(5000);

                            if (!this.IsDisposed && this.IsHandleCreated)
                            {
                                Invoke(new Action(() =>
                                {
                                    // Restart runs on the UI thread and replaces mPid. The next
                                    // pass of this loop therefore checks the newly started
                                    // process, not the one that exited.
                                    this.Restart();
                                }));
                            }
                        }
                        finally
                        {
                            // A pass where the program is found takes about 1 s because of this
                            // sleep.
                            Thread.Sleep(1000);
                        }
                    }
                });
            }
            else
            {
                this.LblStatus.Text = "没有获取到软件进程ID";
                this.LblStatus.ForeColor = Color.Red;
            }

            // This loop polls every 100 ms. The try wraps the whole while loop, so the first
            // exception ends the polling for the rest of the run, with nothing shown.
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                try
                {
                    // Only the first title that matches is handled on each pass. The error-dialog
                    // titles after this chain are each checked on every pass, whether or not a
                    // main window was found.
                    while (true)
                    {
                        // 查找窗口句柄
                        IntPtr hWide = WindowUtil.FindWindow(null, "拼兔助手");

                        if (hWide == IntPtr.Zero)
                        {
                            hWide = WindowUtil.FindWindow(null, "兔子助手");
                        }

                        if (hWide == IntPtr.Zero)
                        {
                            hWide = WindowUtil.FindWindow(null, "拼兔掌柜卫士");
                        }

                        if (hWide == IntPtr.Zero)
                        {
                            hWide = WindowUtil.FindWindow(null, "Quabetra.exe");
                        }

                        if (hWide == IntPtr.Zero)
                        {
                            hWide = WindowUtil.FindWindow(null, "Quabetra64.exe");
                        }

                        if (hWide == IntPtr.Zero)
                        {
                            hWide = WindowUtil.FindWindow(null, "客服助手.exe");
                        }

                        if (hWide == IntPtr.Zero)
                        {
                            hWide = WindowUtil.FindWindow(null, "客服助手64.exe");
                        }

                        if (hWide == IntPtr.Zero)
                        {
                            hWide = WindowUtil.FindWindow(null, "店拍拍.exe");
                        }

                        if (hWide == IntPtr.Zero)
                        {
                            hWide = WindowUtil.FindWindow(null, "店拍拍64.exe");
                        }

                        // 如果存在窗口句柄
                        if (hWide != IntPtr.Zero)
                        {
                            // All handles below are found by child position (1, 7, 8, 10). Each is
                            // used only when non-zero, so a missing window is skipped rather than
                            // clicked.
                            IntPtr hWinForm = WindowUtil.FindWindowByIndex(hWide, 1);

                            IntPtr Tab_Helper = WindowUtil.FindWindowByIndex(hWinForm, 7);
                            IntPtr Tab_Program = WindowUtil.FindWindowByIndex(hWinForm, 8);
                            IntPtr Tab_Rank = WindowUtil.FindWindowByIndex(hWinForm, 10);

                            if (Tab_Rank != IntPtr.Zero)
                            {
                                IntPtr Btn_Rank_PriceConfirm = WindowUtil.FindWindowByIndex(Tab_Rank, 1);
                                if (Btn_Rank_PriceConfirm != IntPtr.Zero)
                                {
                                    // 245 is the Win32 BM_CLICK message, so this presses the
                                    // button as if it were clicked. The same value is sent to
                                    // every dialog below.
                                    WindowUtil.SendMessage(Btn_Rank_PriceConfirm, 245, IntPtr.Zero, null);
                                }
                            }

                            if (Tab_Program != IntPtr.Zero)
                            {
                                var Btn_Program_Confirm = WindowUtil.FindWindowByIndex(Tab_Program, 1);
                                if (Btn_Program_Confirm != IntPtr.Zero)
                                {
                                    WindowUtil.SendMessage(Btn_Program_Confirm, 245, IntPtr.Zero, null);
                                }
                            }

                            if (Tab_Helper != IntPtr.Zero)
                            {
                                var Btn_Helper_Confirm = WindowUtil.FindWindowByIndex(Tab_Helper, 1);
                                if (Btn_Helper_Confirm != IntPtr.Zero)
                                {
                                    WindowUtil.SendMessage(Btn_Helper_Confirm, 245, IntPtr.Zero, null);
                                }
                            }
                        }

                        hWide = WindowUtil.FindWindow(null, "Quabetra.exe - 应用程序错误");
                        if (hWide != IntPtr.Zero)
                        {
                            IntPtr hWinForm = WindowUtil.FindWindowByIndex(hWide, 1);
                            if (hWinForm != IntPtr.Zero)
                            {
                                WindowUtil.SendMessage(hWinForm, 245, IntPtr.Zero, null);
                            }
                        }

                        hWide = WindowUtil.FindWindow(null, "Quabetra.exe - 异常");
                        if (hWide != IntPtr.Zero)
                        {
                            IntPtr hWinForm = WindowUtil.FindWindowByIndex(hWide, 1);
                            if (hWinForm != IntPtr.Zero)
                            {
                                WindowUtil.SendMessage(hWinForm, 245, IntPtr.Zero, null);
                            }
                        }

                        hWide = WindowUtil.FindWindow(null, "Quabetra.exe - 错误");
                        if (hWide != IntPtr.Zero)
                        {
                            IntPtr hWinForm = WindowUtil.FindWindowByIndex(hWide, 1);
                            if (hWinForm != IntPtr.Zero)
                            {
                                WindowUtil.SendMessage(hWinForm, 245, IntPtr.Zero, null);
                            }
                        }

                        hWide = WindowUtil.FindWindow(null, "Quabetra64.exe - 应用程序错误");
                        if (hWide != IntPtr.Zero)
                        {
                            IntPtr hWinForm = WindowUtil.FindWindowByIndex(hWide, 1);
                            if (hWinForm != IntPtr.Zero)
                            {
                                WindowUtil.SendMessage(hWinForm, 245, IntPtr.Zero, null);
                            }
                        }

                        hWide = WindowUtil.FindWindow(null, "Quabetra64.exe - 异常");
                        if (hWide != IntPtr.Zero)
                        {
                            IntPtr hWinForm = WindowUtil.FindWindowByIndex(hWide, 1);
                            if (hWinForm != IntPtr.Zero)
                            {
                                WindowUtil.SendMessage(hWinForm, 245, IntPtr.Zero, null);
                            }
                        }

                        hWide = WindowUtil.FindWindow(null, "Quabetra64.exe - 错误");
                        if (hWide != IntPtr.Zero)
                        {
                            IntPtr hWinForm = WindowUtil.FindWindowByIndex(hWide, 1);
                            if (hWinForm != IntPtr.Zero)
                            {
                                WindowUtil.SendMessage(hWinForm, 245, IntPtr.Zero, null);
                            }
                        }

                        hWide = WindowUtil.FindWindow(null, "客服助手.exe - 应用程序错误");
                        if (hWide != IntPtr.Zero)
                        {
                            IntPtr hWinForm = WindowUtil.FindWindowByIndex(hWide, 1);
                            if (hWinForm != IntPtr.Zero)
                            {
                                WindowUtil.SendMessage(hWinForm, 245, IntPtr.Zero, null);
                            }
                        }

                        hWide = WindowUtil.FindWindow(null, "客服助手.exe - 异常");
                        if (hWide != IntPtr.Zero)
                        {
                            IntPtr hWinForm = WindowUtil.FindWindowByIndex(hWide, 1);
                            if (hWinForm != IntPtr.Zero)
                            {
                                WindowUtil.SendMessage(hWinForm, 245, IntPtr.Zero, null);
                            }
                        }

                        hWide = WindowUtil.FindWindow(null, "客服助手.exe - 错误");
                        if (hWide != IntPtr.Zero)
                        {
                            IntPtr hWinForm = WindowUtil.FindWindowByIndex(hWide, 1);
                            if (hWinForm != IntPtr.Zero)
                            {
                                WindowUtil.SendMessage(hWinForm, 245, IntPtr.Zero, null);
                            }
                        }

                        hWide = WindowUtil.FindWindow(null, "客服助手64.exe - 应用程序错误");
                        if (hWide != IntPtr.Zero)
                        {
                            IntPtr hWinForm = WindowUtil.FindWindowByIndex(hWide, 1);
                            if (hWinForm != IntPtr.Zero)
                            {
                                WindowUtil.SendMessage(hWinForm, 245, IntPtr.Zero, null);
                            }
                        }

                        hWide = WindowUtil.FindWindow(null, "客服助手64.exe - 异常");
                        if (hWide != IntPtr.Zero)
                        {
                            IntPtr hWinForm = WindowUtil.FindWindowByIndex(hWide, 1);
                            if (hWinForm != IntPtr.Zero)
                            {
                                WindowUtil.SendMessage(hWinForm, 245, IntPtr.Zero, null);
                            }
                        }

                        hWide = WindowUtil.FindWindow(null, "客服助手64.exe - 错误");
                        if (hWide != IntPtr.Zero)
                        {
                            IntPtr hWinForm = WindowUtil.FindWindowByIndex(hWide, 1);
                            if (hWinForm != IntPtr.Zero)
                            {
                                WindowUtil.SendMessage(hWinForm, 245, IntPtr.Zero, null);
                            }
                        }

                        hWide = WindowUtil.FindWindow(null, "店拍拍.exe - 应用程序错误");
                        if (hWide != IntPtr.Zero)
                        {
                            IntPtr hWinForm = WindowUtil.FindWindowByIndex(hWide, 1);
                            if (hWinForm != IntPtr.Zero)
                            {
                                WindowUtil.SendMessage(hWinForm, 245, IntPtr.Zero, null);
                            }
                        }

                        hWide = WindowUtil.FindWindow(null, "店拍拍.exe - 异常");
                        if (hWide != IntPtr.Zero)
                        {
                            IntPtr hWinForm = WindowUtil.FindWindowByIndex(hWide, 1);
                            if (hWinForm != IntPtr.Zero)
                            {
                                WindowUtil.SendMessage(hWinForm, 245, IntPtr.Zero, null);
                            }
                        }

                        hWide = WindowUtil.FindWindow(null, "店拍拍.exe - 错误");
                        if (hWide != IntPtr.Zero)
                        {
                            IntPtr hWinForm = WindowUtil.FindWindowByIndex(hWide, 1);
                            if (hWinForm != IntPtr.Zero)
                            {
                                WindowUtil.SendMessage(hWinForm, 245, IntPtr.Zero, null);
                            }
                        }

                        hWide = WindowUtil.FindWindow(null, "店拍拍64.exe - 应用程序错误");
                        if (hWide != IntPtr.Zero)
                        {
                            IntPtr hWinForm = WindowUtil.FindWindowByIndex(hWide, 1);
                            if (hWinForm != IntPtr.Zero)
                            {
                                WindowUtil.SendMessage(hWinForm, 245, IntPtr.Zero, null);
                            }
                        }

                        hWide = WindowUtil.FindWindow(null, "店拍拍64.exe - 异常");
                        if (hWide != IntPtr.Zero)
                        {
                            IntPtr hWinForm = WindowUtil.FindWindowByIndex(hWide, 1);
                            if (hWinForm != IntPtr.Zero)
                            {
                                WindowUtil.SendMessage(hWinForm, 245, IntPtr.Zero, null);
                            }
                        }

                        hWide = WindowUtil.FindWindow(null, "店拍拍64.exe - 错误");
                        if (hWide != IntPtr.Zero)
                        {
                            IntPtr hWinForm = WindowUtil.FindWindowByIndex(hWide, 1);
                            if (hWinForm != IntPtr.Zero)
                            {
                                WindowUtil.SendMessage(hWinForm, 245, IntPtr.Zero, null);
                            }
                        }

                        hWide = WindowUtil.FindWindow(null, "发现错误");
                        if (hWide != IntPtr.Zero)
                        {
                            IntPtr hWinForm = WindowUtil.FindWindowByIndex(hWide, 1);
                            if (hWinForm != IntPtr.Zero)
                            {
                                WindowUtil.SendMessage(hWinForm, 245, IntPtr.Zero, null);
                            }
                        }

                        hWide = WindowUtil.FindWindow(null, ".Net Runtime Error");
                        if (hWide != IntPtr.Zero)
                        {
                            IntPtr hWinForm = WindowUtil.FindWindowByIndex(hWide, 1);
                            if (hWinForm != IntPtr.Zero)
                            {
                                WindowUtil.SendMessage(hWinForm, 245, IntPtr.Zero, null);
                            }
                        }

                        Thread.Sleep(100);
                    }
                }
                catch
                {
                }
            });
        }

        /// <summary>
        /// 重启
        /// </summary>
        private void Restart()
        {
            // The program is looked up next to this watchdog's own executable (the path is passed
            // apart from the arguments, so spaces need no quotes). "restart" is passed as the only
            // argument.
            Process proc = Process.Start(Path.Combine(Application.StartupPath, this.mFileName + ".exe"), "restart");
            // Storing the new id here lets the monitoring loop follow the restarted process.
            this.mPid = proc.Id;
        }

        /// <summary>
        /// 初始化托盘
        /// </summary>
        private void InitializeNotifyIcon()
        {
            this.mNotifyIconMenu = new ContextMenu(new MenuItem[]
            {
                new MenuItem() {Text="打开守护器"},
                new MenuItem("-"),
                new MenuItem(){ Text="退出" }
            });

            // Items are wired by index: 0 opens the window, 1 is the separator, 2 exits.
            // Reordering the array above changes which item does what.
            this.mNotifyIconMenu.MenuItems[0].Click += (object o, EventArgs e) =>
            {
                Show();
            };

            this.mNotifyIconMenu.MenuItems[2].Click += (object o, EventArgs e) =>
            {
                // Hiding the tray icon first keeps a stale icon from staying in the notification
                // area after exit.
                this.NiMain.Visible = false;
                // CanClose must be set before Close, otherwise FormClosing cancels the close and
                // only hides the window.
                this.CanClose = true;
                this.Close();
                this.Dispose(true);
            };

            this.mNotifyIconMenu.MenuItems[2].DefaultItem = true;

            this.NiMain.Visible = true;
            this.NiMain.Text = this.Text;
            this.NiMain.ContextMenu = this.mNotifyIconMenu;
        }

        /// <summary>
        /// 重启软件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnRestart_Click(object sender, EventArgs e)
        {
            this.Restart();
        }

        /// <summary>
        /// 打开或关闭监控
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CbOpen_CheckedChanged(object sender, EventArgs e)
        {
            // Saving right away keeps the on/off choice across runs. The monitoring loop sees the
            // change on its next pass, within about 1 to 2 s.
            Settings.Default.Open = this.CbOpen.Checked;

            Settings.Default.Save();
        }

        /// <summary>
        /// 关闭软件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnKill_Click(object sender, EventArgs e)
        {
            // This closes processes by name. If monitoring is on, the loop then finds the id gone
            // and restarts the program about 5 s later.
            Utility.CloseProcess("Quabetra");
        }

        /// <summary>
        /// 关闭窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FormMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only the tray's exit item sets CanClose. Any other close, such as the title-bar
            // button, hides the window to the tray and keeps both background loops running.
            if (CanClose)
            {
                this.IsClosed = true;
                this.NiMain.Visible = false;
            }
            else
            {
                // The close is cancelled and the form stays alive, so its handle still exists and
                // the loops keep updating the labels.
                this.Hide();
                e.Cancel = true;
            }
        }

        /// <summary>
        /// 单击托盘
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NiMain_MouseClick(object sender, MouseEventArgs e)
        {
            Show();
        }

        /// <summary>
        /// 窗口显示完毕
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FormMain_Shown(object sender, EventArgs e)
        {
            // The window hides as soon as it is first shown, so the program starts in the tray. It
            // is reopened from the tray icon or the first menu item.
            this.Hide();
        }

    }
}
