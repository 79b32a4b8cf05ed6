/*
 * Polls the Windows connection state every two seconds on a background worker. On every poll, not
 * only on changes, it pushes a NETWORK_CHANGED message with an offline flag to the page. Tracing,
 * by contrast, happens only when the state differs from the last poll.
 */
namespace MiraTec
{
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Runtime.InteropServices;
    using System.Threading;

    internal class NetworkMonitor
    {

        [DllImport("wininet.dll")]
        private static extern bool InternetGetConnectedState(out int description, int reservedValue);


        public NetworkMonitor()
        {
        }

        /// <summary>
        /// Starts true, so a first poll that finds a connection logs nothing.
        /// </summary>
        static private bool previouslyConnected = true;

        public static bool IsInternetAvailable()
        {
            int description;

            // The connection flags written to description are ignored; only the boolean result
            // counts.
            return InternetGetConnectedState(out description, 0);
        }

        public static void StartMonitor()
        {
            Trace.WriteLine("Network monitor : " + IsInternetAvailable());

            var bw = new BackgroundWorker();

            bw.DoWork += (o, ev) =>
            {
                // The loop never ends, so each StartMonitor call adds another worker sharing
                // previouslyConnected.
                while(true)
                {
                    var connection = IsInternetAvailable();

                    var networkChangedParameters = new JSData()
                    {
                        type = "NETWORK_CHANGED",
                        detail = { offline = !connection }
                    };

                    JSHelper.executeJS(networkChangedParameters);
                    
					if (connection != previouslyConnected) Trace.WriteLine ("Network monitor : " + connection);
					previouslyConnected = connection;

					Thread.Sleep(2000);
                }
            };

            bw.RunWorkerAsync();
        }
    }
}
