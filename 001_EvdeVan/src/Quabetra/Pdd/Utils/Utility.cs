// Utility: process helper for the watchdog's kill button (missing from the first commit; written from its caller).
using System;
using System.Diagnostics;

namespace Quabetra.Pdd.Utils
{
    public static class Utility
    {
        /// <summary>
        /// 结束所有该名称的进程
        /// </summary>
        public static void CloseProcess(string processName)
        {
            foreach (Process p in Process.GetProcessesByName(processName))
            {
                try { p.Kill(); p.WaitForExit(3000); } catch (Exception) { }
            }
        }
    }
}
