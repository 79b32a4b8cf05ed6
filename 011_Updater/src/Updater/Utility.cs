// Utility: process and drawing helpers called by Program, FormMain and FormBase (missing from the first commit;
// written from its callers).
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Updater
{
    public static class Utility
    {
        /// <summary>
        /// 结束程序目录里的程序进程（目录中每个 exe，更新器自身除外）；clearCache 为 true 时同时清除缓存（目录里遗留的更新包 update.zip）
        /// </summary>
        public static void CloseProcess(bool clearCache)
        {
            int self = Process.GetCurrentProcess().Id;
            string selfName = Path.GetFileNameWithoutExtension(Application.ExecutablePath);
            foreach (string exe in Directory.GetFiles(Application.StartupPath, "*.exe"))
            {
                string name = Path.GetFileNameWithoutExtension(exe);
                if (name.Equals(selfName, StringComparison.OrdinalIgnoreCase)) continue;
                foreach (Process p in Process.GetProcessesByName(name))
                {
                    if (p.Id == self) continue;
                    try { p.Kill(); p.WaitForExit(3000); } catch (Exception) { }
                }
            }

            if (clearCache)
            {
                string zip = Path.Combine(Application.StartupPath, "update.zip");
                if (File.Exists(zip)) File.Delete(zip);
            }
        }

        /// <summary>
        /// 按给定的左、上、右、下宽度绘制控件边框
        /// </summary>
        public static void PaintBorder(Control c, Color color, PaintEventArgs e, int left, int top, int right, int bottom)
        {
            ControlPaint.DrawBorder(e.Graphics, c.ClientRectangle,
                color, left, ButtonBorderStyle.Solid, color, top, ButtonBorderStyle.Solid,
                color, right, ButtonBorderStyle.Solid, color, bottom, ButtonBorderStyle.Solid);
        }
    }
}
