using System;
using System.Drawing;
using System.Windows.Forms;
using WeiboSafe.com.bellatia.weibosafe.utils;

namespace WeiboSafe.com.bellatia.weibosafe.windows
{
    /// <summary>
    /// The repost-task window: opens ForwardAddTaskWindow and receives the post chosen there.
    /// </summary>
    public class ForwardMyTaskWindow : Form
    {
        private readonly Button addBtn = new Button { Text = "增加转发任务", Dock = DockStyle.Top, Height = 30 };
        private readonly Label chosenLabel = new Label { Dock = DockStyle.Fill };

        public ForwardMyTaskWindow()
        {
            Text = "转发任务";
            ClientSize = new Size(640, 200);
            Controls.Add(chosenLabel);
            Controls.Add(addBtn);
            addBtn.Click += delegate { new ForwardAddTaskWindow(this).Show(this); };
            Load += delegate { SysUtils.checkIntegral(addBtn); };
        }

        public string ChosenId { get; private set; }

        /// <summary>Takes the post confirmed in ForwardAddTaskWindow.</summary>
        public void SetChosenStatus(string id, string text)
        {
            ChosenId = id;
            chosenLabel.Text = text;
        }
    }

    /// <summary>
    /// A non-modal "please wait" window showing a tip text.
    /// </summary>
    internal class ProcessWindow : Form
    {
        private readonly Label tip = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter };

        public ProcessWindow(string text)
        {
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(300, 80);
            Controls.Add(tip);
            tip.Text = text;
        }

        public void showWindow()
        {
            Show();
            Application.DoEvents();
        }

        public void setTipText(string text)
        {
            tip.Text = text;
            Application.DoEvents();
        }

        public void closeWindow()
        {
            Close();
        }
    }

    /// <summary>
    /// A modal window showing two texts.
    /// </summary>
    internal class DebugWindow : Form
    {
        public DebugWindow(string text, string text2)
        {
            ClientSize = new Size(600, 400);
            Controls.Add(new TextBox { Multiline = true, ScrollBars = ScrollBars.Both, Dock = DockStyle.Fill, Text = text2 });
            Controls.Add(new TextBox { Multiline = true, ScrollBars = ScrollBars.Both, Dock = DockStyle.Top, Height = 150, Text = text });
        }
    }
}
