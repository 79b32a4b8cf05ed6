using System;
using System.Diagnostics;
using System.IO;

namespace weldaTix {
    internal static class EmbeddedExe {
        public static bool Run(FA_ARGS args, string nicName, string dnsServer1, string dnsServer2, ref int hresult) {
            hresult = -7; // error out
            bool retval;

            try {
                string programPath = Macros.FilePaths.DnsChangerPath;
                // The runas verb asks for elevation. If the user declines, Start throws and the
                // catch reports -7.
                ProcessStartInfo start = new ProcessStartInfo {
                    FileName = programPath,
                    Verb = "runas",
                    WindowStyle = ProcessWindowStyle.Hidden
                };

                // The flag text is the enum name, such as -SETSINGLE, and the servers come before
                // the adapter name.
                if (args == FA_ARGS.SETSINGLE) start.Arguments = "-" + args + " " + QuoteArg(dnsServer1) + " " + QuoteArg(dnsServer2) + " " + QuoteArg(nicName);
                else if (args == FA_ARGS.SETALL) start.Arguments = "-" + args + " " + QuoteArg(dnsServer1) + " " + QuoteArg(dnsServer2);
                else if (args == FA_ARGS.RESETSINGLE) start.Arguments = "-" + args + " " + QuoteArg(nicName);
                else start.Arguments = "-" + args;

                using (Process p = new Process()) {
                    p.StartInfo = start;
                    p.Start();
                    p.WaitForExit();
                    hresult = p.ExitCode;
                }
                // Exit codes 0 and 1 both count as success, and hresult still carries the exact
                // code.
                if (hresult == 0 || hresult == 1) retval = true;
                else retval = false;
            } catch (Exception e) {
                hresult = -7;
                Console.WriteLine(e.Message);
                retval = false;
            }
            return retval;
        }

        /// <summary>
        /// Drops quotes and trailing backslashes so the value cannot end its own quoting: C:\dir\
        /// becomes "C:\dir".
        /// </summary>
        private static string QuoteArg(string value) {
            return "\"" + (value ?? "").Replace("\"", "").TrimEnd('\\') + "\"";
        }

        public static bool RunUpdate(string args) {
            try {
                if (!File.Exists(Macros.FilePaths.UpdaterPath))
                    SafeIO.WriteAllBytesSafely(Macros.FilePaths.UpdaterPath, Properties.Resources.Update);

                ProcessStartInfo start = new ProcessStartInfo {
                    FileName = Macros.FilePaths.UpdaterPath,
                    Arguments = args
                };

                // This is not awaited, so true only means the updater started.
                using (Process p = new Process { StartInfo = start }) {
                    p.Start();
                }

                return true;
            } catch (Exception e) {
                Console.WriteLine(e.Message);
            }
            return false;
        }
    }
} // end of Namespace weldaTix
