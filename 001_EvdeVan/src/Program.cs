using System;
using System.Windows.Forms;

namespace EvdeVan
{
    static class Program
    {
        /// <summary>
        /// 守护器入口：参数为 [进程ID, 程序文件名（不含 .exe）]
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new FormMain(args));
        }
    }
}
