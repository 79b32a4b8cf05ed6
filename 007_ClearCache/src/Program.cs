using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

namespace ClearCache
{
    class Program
    {
        static void Main(string[] args)
        {
            Thread.Sleep(2000);

            bool isProcessRunning = Process.GetProcessesByName("WebRaptor").Length == 0;
            if (!isProcessRunning)
                return;

            try
            {
                Directory.Delete(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".webraptorCache"), true);
            }
            catch (Exception)
            {
            }
        }
    }
}
