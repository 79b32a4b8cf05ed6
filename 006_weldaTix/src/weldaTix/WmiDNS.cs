using System;
using System.Collections.Generic;
using System.IO;
using System.Management;
using System.Windows.Forms;

namespace weldaTix
{
    /// <summary>
    /// Sets the system DNS servers of the connected network adapters (found through WMI) with the
    /// bundled DNS changer (Core\pelraRia.exe, run elevated). "-1" resets them to automatic.
    /// </summary>
    internal static class WmiDNS
    {
        public static bool SetDNS(string name, string dns1, string dns2)
        {
            if (!File.Exists(Macros.FilePaths.DnsChangerPath))
                SafeIO.WriteAllBytesSafely(Macros.FilePaths.DnsChangerPath, Properties.Resources.zalvoLor_DnsChanger);

            bool reset = dns1 == "-1";
            int hresult = 0;
            bool ok = true;
            List<string> nics = ConnectedAdapters();
            if (nics.Count == 0)
                ok = EmbeddedExe.Run(reset ? FA_ARGS.RESETALL : FA_ARGS.SETALL, null, dns1, dns2, ref hresult);
            foreach (string nic in nics)
                ok &= EmbeddedExe.Run(reset ? FA_ARGS.RESETSINGLE : FA_ARGS.SETSINGLE, nic, dns1, dns2, ref hresult);

            if (ok) MessageBox.Show("DNS set to " + name + ".", "Change DNS", MessageBoxButtons.OK, MessageBoxIcon.Information);
            else MessageBox.Show("Unable to change DNS to " + name + " (code " + hresult + "). This requires admin rights.", "Change DNS", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return ok;
        }

        /// <summary>Connection names of the connected adapters; empty when WMI is unavailable.</summary>
        private static List<string> ConnectedAdapters()
        {
            List<string> nics = new List<string>();
            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT NetConnectionID FROM Win32_NetworkAdapter WHERE NetConnectionStatus = 2"))
                    foreach (ManagementObject nic in searcher.Get())
                        if (nic["NetConnectionID"] != null) nics.Add(nic["NetConnectionID"].ToString());
            }
            catch (Exception) { }
            return nics;
        }
    }
}
