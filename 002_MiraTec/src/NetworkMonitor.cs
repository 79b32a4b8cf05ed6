/*
 * Polls the WinINet connected state every two seconds on a BackgroundWorker that never finishes.
 * On every poll it sends a NETWORK_CHANGED event with detail.offline to the page. A trace line is
 * written only when the state differs from the previous poll.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;

namespace MiraTec {
    class NetworkMonitor {

        [DllImport("wininet.dll")]
        private extern static bool InternetGetConnectedState(out int description, int reservedValue);

        /// <summary>
        /// Starts at true, so a trace is written on the first poll only if the machine is offline.
        /// </summary>
        private static bool previouslyConnected = true;

        /// <summary>
        /// Discards the connection-description flags and returns only the boolean result.
        /// </summary>
        public static bool IsInternetAvailable() {
            int desc;
            return InternetGetConnectedState(out desc, 0);
        }

        public static void StartMonitor() {

            Trace.WriteLine("Network monitor : " + IsInternetAvailable().ToString());

            BackgroundWorker worker = new BackgroundWorker();

            worker.DoWork += (object o, DoWorkEventArgs ev) => {
                while (true) {
                    bool internetAvailable = IsInternetAvailable();
                    // Sent on every iteration, not only on a change, so the page keeps receiving
                    // the state every two seconds.
                    JSHelper.executeJS(new JSData {
                        type = "NETWORK_CHANGED",
                        detail = {
                            offline = !internetAvailable
                        }
                    });
                    if (internetAvailable != previouslyConnected) {
                        Trace.WriteLine("Network monitor : " + internetAvailable.ToString());
                    }
                    previouslyConnected = internetAvailable;
                    Thread.Sleep(2000);
                }
            };

            worker.RunWorkerAsync();

        }

    }
}
