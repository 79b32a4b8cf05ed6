/*
 * Runs the updater dialog. The first argument is Base64 of UTF-8 JSON for AppVersion; an optional
 * second argument names the program to restart. Load shows the version and its notes, or closes
 * when the arguments are missing or decode to null. Start Update downloads update.zip into the
 * startup folder on a background task and marshals progress to the UI with Invoke. It then unzips
 * over the startup folder, deletes the archive, launches the named exe and closes. An
 * AssemblyResolve handler loads dependencies embedded as byte resources.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Newtonsoft.Json;
using Updater.Models.Yun;
using Updater.Utils;

namespace Updater
{
    public class FormMain : Base.Forms.FormBase
    {
        string[] mArgs;
        AppVersion mAppVersion;  //最新版本信息
        /// <summary>
        /// Replaced by the second command-line argument when one is given.
        /// </summary>
        string mProcessName = "Tzzs";   //要重启的进程名称，也是主程序的进程名称

        private IContainer components = null;
        private Label LblNewVersion;
        private ProgressBar PbUpdate;
        private Label label1;
        private UserControls.XRichTextBox TbVersionRemark;
        private Base.Controls.XButton BtnStartUpdate;
        private Base.Controls.XButton BtnCancel;
        private Label label2;
        private Label LblUpdate;

        public FormMain(string[] args)
        {
            //解决exe 运行时找不到依赖程序集
            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;

            InitializeComponent();

            // Turns off FormBase's edge resizing for this fixed-size dialog.
            CanChangeWindowSize = false;
            mArgs = args;
        }

        private void FormMain_Load(object sender, EventArgs e)
        {
            //程序启动带了参数
            if (mArgs != null && mArgs.Length > 0)
            {
                if (mArgs.Length > 1)
                {
                    mProcessName = mArgs[1];
                }

                //解析出最新版本信息
                byte[] bytes = Convert.FromBase64String(mArgs[0]);
                string str = System.Text.Encoding.UTF8.GetString(bytes);
                mAppVersion = JsonConvert.DeserializeObject<AppVersion>(str);

                if (mAppVersion == null)
                {
                    MessageBox.Show("自动更新检查失败", "提示");

                    Close();
                    return;
                }

                LblNewVersion.Text = " V" + mAppVersion.Version;
                TbVersionRemark.Text = mAppVersion.VersionRemark;
            }
            else
            {
                MessageBox.Show("请启动主程序检查更新", "提示");

                Close();
                return;
            }
        }

        private void BtnStartUpdate_Click(object sender, EventArgs e)
        {
            Utility.CloseProcess(false);

            if (mAppVersion == null)
            {
                return;
            }


            // Disabling the button keeps a second click from starting another download.
            PbUpdate.Visible = true;
            BtnStartUpdate.Text = "下载中";
            BtnStartUpdate.Enabled = false;

            Task.Factory.StartNew(() =>
            {
                // A leftover archive is removed so the download starts from an empty file.
                if (System.IO.File.Exists(Path.Combine(Application.StartupPath, "update.zip")))
                {
                    System.IO.File.Delete(Path.Combine(Application.StartupPath, "update.zip"));
                }

                // The first lambda reports progress as val of max; the second runs the unzip,
                // cleanup and restart after the download.
                Utils.HttpUtil.DownloadFile(mAppVersion.VersionUrl, "update.zip", (val, max) =>
                {
                    this.Invoke(new Action(() =>
                    {
                        // Example: val 512000 of max 2048000 gives a bar at a quarter and the
                        // label "25.0%".
                        PbUpdate.Maximum = (int)max;
                        PbUpdate.Value = (int)val;
                        LblUpdate.Text = (((float)val / (float)max) * 100).ToString("0.0") + "%";
                        LblUpdate.Visible = true;
                    }));
                },
                () =>
                {
                    this.Invoke(new Action(() =>
                    {
                        BtnStartUpdate.Text = "解压中";
                    }));

                    try
                    {
                        ZipHelper zipHelper = new ZipHelper();
                        zipHelper.UnZip(Path.Combine(Application.StartupPath, "update.zip"), Application.StartupPath);

                    }
                    catch (Exception ex)
                    {
                        // An exception message containing 无法访问 is shown as a request to exit the
                        // main program before updating; any other message is shown as is.
                        if (ex.Message.Contains("无法访问"))
                        {
                            MessageBox.Show("更新前请先退出主程序", "提示");
                        }
                        else
                        {
                            MessageBox.Show(ex.Message, "提示");
                        }

                        // Closing goes through Invoke because this code is not on the UI thread;
                        // the archive is left in place.
                        this.Invoke(new Action(Close));
                        return;
                    }

                    //删除压缩包
                    System.IO.File.Delete(Path.Combine(Application.StartupPath, "update.zip"));

                    //解压后自动启动软件
                    Process.Start(Path.Combine(Application.StartupPath, mProcessName + ".exe"));
                    // Reached only after a successful unzip, archive deletion and restart.
                    this.Invoke(new Action(Close));
                });
            }).ContinueWith(t =>
            {
                // Runs only when the task faults, showing each flattened inner exception's
                // message.
                foreach (Exception ex in t.Exception.Flatten().InnerExceptions)
                {
                    MessageBox.Show(ex.Message);
                }

            }, TaskContinuationOptions.OnlyOnFaulted);

        }

        System.Reflection.Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            // Takes the simple name and replaces dots with underscores to match resource keys,
            // e.g. "Newtonsoft.Json, Culture=neutral" becomes "Newtonsoft_Json".
            string dllName = args.Name.Contains(",") ? args.Name.Substring(0, args.Name.IndexOf(',')) : args.Name.Replace(".dll", "");
            dllName = dllName.Replace(".", "_");

            // Returns null for satellite resource requests, so those are not looked up among the
            // embedded bytes.
            if (dllName.EndsWith("_resources")) return null;
            // Looks up a byte[] resource of that key in Properties.Resources; a missing key
            // returns null and the runtime's normal load failure follows.
            System.Resources.ResourceManager rm = new System.Resources.ResourceManager(GetType().Namespace + ".Properties.Resources", System.Reflection.Assembly.GetExecutingAssembly());
            byte[] assemblyBytes = rm.GetObject(dllName) as byte[];
            if (assemblyBytes == null) return null;
            return System.Reflection.Assembly.Load(assemblyBytes);
        }

        private void BtnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Each SetChildIndex(…, 0) brings a control to the front, placing all of them above the
        /// title panel inherited from FormBase. ClientSize 415x286 replaces the base form's
        /// 900x600.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FormMain));
            this.LblNewVersion = new Label();
            this.PbUpdate = new ProgressBar();
            this.label1 = new Label();
            this.TbVersionRemark = new UserControls.XRichTextBox();
            this.BtnStartUpdate = new Base.Controls.XButton();
            this.BtnCancel = new Base.Controls.XButton();
            this.label2 = new Label();
            this.LblUpdate = new Label();
            this.SuspendLayout();
            // 
            // LblNewVersion
            // 
            this.LblNewVersion.AutoSize = true;
            this.LblNewVersion.Font = new Font("微软雅黑", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.LblNewVersion.Location = new Point(102, 58);
            this.LblNewVersion.Name = "LblNewVersion";
            this.LblNewVersion.Size = new Size(0, 17);
            this.LblNewVersion.TabIndex = 2;
            // 
            // PbUpdate
            // 
            this.PbUpdate.Location = new Point(31, 212);
            this.PbUpdate.Name = "PbUpdate";
            this.PbUpdate.Size = new Size(317, 8);
            this.PbUpdate.TabIndex = 3;
            this.PbUpdate.Visible = false;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new Font("微软雅黑", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.label1.Location = new Point(40, 97);
            this.label1.Name = "label1";
            this.label1.Size = new Size(56, 17);
            this.label1.TabIndex = 4;
            this.label1.Text = "版本说明";
            // 
            // TbVersionRemark
            // 
            this.TbVersionRemark.BackColor = Color.White;
            this.TbVersionRemark.BorderStyle = BorderStyle.None;
            this.TbVersionRemark.Font = new Font("微软雅黑", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.TbVersionRemark.Location = new Point(107, 94);
            this.TbVersionRemark.Name = "TbVersionRemark";
            this.TbVersionRemark.ReadOnly = true;
            this.TbVersionRemark.Size = new Size(275, 101);
            this.TbVersionRemark.TabIndex = 5;
            this.TbVersionRemark.Text = "";
            // 
            // BtnStartUpdate
            // 
            this.BtnStartUpdate.BackColor = Color.FromArgb(60, 180, 120);
            this.BtnStartUpdate.BackgroundImageLayout = ImageLayout.Center;
            this.BtnStartUpdate.FlatAppearance.BorderColor = Color.FromArgb(60, 180, 120);
            this.BtnStartUpdate.FlatAppearance.BorderSize = 0;
            this.BtnStartUpdate.FlatStyle = FlatStyle.Flat;
            this.BtnStartUpdate.ForeColor = Color.White;
            this.BtnStartUpdate.HoverColor = Color.FromArgb(60, 160, 120);
            this.BtnStartUpdate.Location = new Point(118, 239);
            this.BtnStartUpdate.Name = "BtnStartUpdate";
            this.BtnStartUpdate.NormalColor = Color.FromArgb(60, 180, 120);
            this.BtnStartUpdate.PressColor = Color.FromArgb(60, 140, 120);
            this.BtnStartUpdate.Selected = false;
            this.BtnStartUpdate.Size = new Size(72, 27);
            this.BtnStartUpdate.TabIndex = 6;
            this.BtnStartUpdate.Text = "开始更新";
            this.BtnStartUpdate.UseVisualStyleBackColor = false;
            this.BtnStartUpdate.Click += new EventHandler(this.BtnStartUpdate_Click);
            // 
            // BtnCancel
            // 
            this.BtnCancel.BackColor = Color.FromArgb(180, 180, 180);
            this.BtnCancel.BackgroundImageLayout = ImageLayout.Center;
            this.BtnCancel.FlatAppearance.BorderColor = Color.FromArgb(180, 180, 180);
            this.BtnCancel.FlatAppearance.BorderSize = 0;
            this.BtnCancel.FlatStyle = FlatStyle.Flat;
            this.BtnCancel.ForeColor = Color.White;
            this.BtnCancel.HoverColor = Color.FromArgb(160, 160, 160);
            this.BtnCancel.Location = new Point(225, 239);
            this.BtnCancel.Name = "BtnCancel";
            this.BtnCancel.NormalColor = Color.FromArgb(180, 180, 180);
            this.BtnCancel.PressColor = Color.FromArgb(140, 140, 140);
            this.BtnCancel.Selected = false;
            this.BtnCancel.Size = new Size(72, 27);
            this.BtnCancel.TabIndex = 7;
            this.BtnCancel.Text = "取消";
            this.BtnCancel.UseVisualStyleBackColor = false;
            this.BtnCancel.Click += new EventHandler(this.BtnCancel_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new Font("微软雅黑", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.label2.Location = new Point(28, 58);
            this.label2.Name = "label2";
            this.label2.Size = new Size(68, 17);
            this.label2.TabIndex = 8;
            this.label2.Text = "发现新版本";
            // 
            // LblUpdate
            // 
            this.LblUpdate.AutoSize = true;
            this.LblUpdate.Location = new Point(354, 207);
            this.LblUpdate.Name = "LblUpdate";
            this.LblUpdate.Size = new Size(26, 17);
            this.LblUpdate.TabIndex = 9;
            this.LblUpdate.Text = "0%";
            this.LblUpdate.Visible = false;
            // 
            // FormMain
            // 
            this.AutoScaleDimensions = new SizeF(7F, 17F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(415, 286);
            this.Controls.Add(this.LblUpdate);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.BtnCancel);
            this.Controls.Add(this.BtnStartUpdate);
            this.Controls.Add(this.TbVersionRemark);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.PbUpdate);
            this.Controls.Add(this.LblNewVersion);
            this.DoubleBuffered = true;
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.Name = "FormMain";
            this.ShowInTaskbar = true;
            this.Text = "更新器";
            this.Load += new EventHandler(this.FormMain_Load);
            this.Controls.SetChildIndex(this.LblNewVersion, 0);
            this.Controls.SetChildIndex(this.PbUpdate, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.TbVersionRemark, 0);
            this.Controls.SetChildIndex(this.BtnStartUpdate, 0);
            this.Controls.SetChildIndex(this.BtnCancel, 0);
            this.Controls.SetChildIndex(this.label2, 0);
            this.Controls.SetChildIndex(this.LblUpdate, 0);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
