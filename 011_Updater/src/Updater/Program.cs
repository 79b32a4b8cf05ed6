using System;
using System.Windows.Forms;

namespace Updater
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // With no arguments, only OK clears. Cancel or closing the box exits without doing
            // anything.
            if (args.Length == 0)
            {
                if (DialogResult.OK == MessageBox.Show("是否要清除进程和缓存？", "提示", MessageBoxButtons.OKCancel))
                {
                    Utility.CloseProcess(true);
                }
            }
            else if ("clear".Equals(args[0]))
            {
                Utility.CloseProcess(true);
            }
            else
            {
                Application.Run(new FormMain(args));
            }
        }
    }
}
