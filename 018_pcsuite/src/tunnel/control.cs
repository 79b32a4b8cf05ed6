/*
 * Connects to a companion app on an attached Android device through adb port forwarding. Open
 * requires a connected device, forwards a local TCP port to a device port, and then checks over
 * HTTP that something answers on the local port. Each failure throws a TunnelException subclass
 * whose Code is reported to service callers.
 */
using RegawMOD.Android;
using RestSharp;
using System.Net;

namespace pcsuite.tunnel
{
    public class Tunnel : System.IDisposable
    {
        public Tunnel()
        {
            
        }

        /// <summary>
        /// The steps depend on one another. Forwarding needs a device, and the HTTP check only
        /// reaches the device after the forward exists.
        /// </summary>
        public void Open(int localPort, int remotePort)
        {
            // Check device connected
            if (!AndroidController.Instance.HasConnectedDevices)
            {
                throw new NoDeviceDetectedException();
            }

            // Port forwarding adb from the local port to the device port
            ForwardAdbPort(localPort, remotePort);

            // Test connection on localhost
            if (!IsPcSuiteRunning(localPort))
            {
                throw new PCSuiteNotDetectedException();
            }
        }

        public static string GetPCSuiteUrl(int localPort)
        {
            return string.Format("http://localhost:{0}", localPort);
        }

        /// <summary>
        /// Sends a GET to the root URL. Only a 200 response counts as running, so any other status
        /// or a failed connection returns false.
        /// </summary>
        public static bool IsPcSuiteRunning(int localPort)
        {
            RestClient client = new RestClient(GetPCSuiteUrl(localPort));
            var request = new RestRequest(Method.GET);
            var response = client.Execute(request);
            return response.StatusCode == HttpStatusCode.OK;
        }

        private void ForwardAdbPort(int localPort, int remotePort)
        {
            // Builds "forward tcp:L tcp:R". For example, ports 8080 and 9090 give "forward
            // tcp:8080 tcp:9090", so local port 8080 reaches port 9090 on the device.
            Adb.ExecuteAdbCommandNoReturn(Adb.FormAdbCommand("forward", string.Format("tcp:{0}", localPort), string.Format("tcp:{0}", remotePort)));
        }

        /// <summary>
        /// Disposes the shared AndroidController instance, not a per-tunnel resource.
        /// </summary>
        public void Dispose()
        {
            AndroidController.Instance.Dispose();
        }
    }

    public class NoDeviceDetectedException : TunnelException
    {
        public NoDeviceDetectedException():
            base("NoDeviceDetected")
        {

        }
    }

    public class PCSuiteNotDetectedException : TunnelException
    {
        public PCSuiteNotDetectedException():
            base("PCSuiteNotDetectedException")
        {

        }
    }

    /// <summary>
    /// Code is the short string that StartTunnel returns as StatusDescription. The exception
    /// message is not set.
    /// </summary>
    public class TunnelException : System.Exception
    {
        public string Code { get; }

        public TunnelException(string code)
        {
            Code = code;
        }
    }
}
