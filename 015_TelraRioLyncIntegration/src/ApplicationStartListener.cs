/*
 * Runs a background task that binds a TCP socket on port 11000 at the first localhost address that
 * accepts it, then serves incoming connections one at a time. Each message is read once as UTF-16
 * text. If it holds the <EOF> marker, the text before the marker is split on '|' and passed to
 * ParameterSetter. The main window is shown in either case. The task is only built in the
 * constructor and runs after StartListenning. Dispose closes the socket, and a later Accept then
 * throws ObjectDisposedException, which ends the loop.
 */
using TelraRio.LyncIntegration.Core;
using TelraRio.LyncIntegration.Core.Service;
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace TelraRio.LyncIntegration
{
    public class ApplicationStartListener : IDisposable
    {
        /// <summary>
        /// The controller is captured by the task, and nothing runs until StartListenning is
        /// called.
        /// </summary>
        public ApplicationStartListener(IWindowController windowController)
        {
            _task = new Task(() =>
            {
                Byte[] bytes = new Byte[1024];

                // Establish the local endpoint for the socket.
                IPHostEntry ipHostInfo = Dns.GetHostEntry("localhost");

                _listener = new Socket(AddressFamily.InterNetwork,
                    SocketType.Stream, ProtocolType.Tcp);
                // Left true only if some address bound; when it is false, the accept loop never
                // starts.
                bool started = true;
                for (int index = 0; index < ipHostInfo.AddressList.Length; ++index)
                {
                    try
                    {
                        IPEndPoint localEndPoint = new IPEndPoint(
                            ipHostInfo.AddressList[index], 11000);

                        _listener.Bind(localEndPoint);
                        _listener.Listen(10);
                    }
                    catch (Exception excpt)
                    {
                        // Failure is reported only after the last address fails; earlier failures
                        // just move on to the next address.
                        if (index == ipHostInfo.AddressList.Length - 1)
                        {
                            Log.Error("Fail to start socket to listen for application start command.", excpt);
                            started = false;
                            _listener.Close();
                            // Raised on the task's thread, so handlers that touch the UI must
                            // marshal back to it, as App does with Dispatcher.Invoke.
                            if (StartListeningFailed != null)
                            {
                                StartListeningFailed(this, new EventArgs());
                            }
                        }
                        continue;
                    }
                    break;
                }

                // An ObjectDisposedException breaks this loop. Any other exception is swallowed,
                // and the loop waits for the next connection.
                while (started)
                {
                    try
                    {
                        // Program is suspended while waiting for an incoming connection.
                        using (Socket handler = _listener.Accept())
                        {
                            string data = null;

                            // An incoming connection needs to be processed.
                            bytes = new byte[1024];
                            // Only one Receive is done, so the parameters and the marker must
                            // arrive within these 1024 bytes, which is 512 UTF-16 characters.
                            int bytesRec = handler.Receive(bytes);
                            data += Encoding.Unicode.GetString(bytes, 0, bytesRec);
                            if (data.IndexOf("<EOF>") > -1)
                            {
                                // For example, "a|b<EOF>" becomes "a|b", which splits into ["a",
                                // "b"].
                                data = data.Substring(0, data.IndexOf("<EOF>"));
                                string[] parameters = data.Split("|".ToCharArray());
                                ParameterSetter.Notify(parameters);
                            }
                            
                            // Runs whether or not parameters arrived, so a bare connection is
                            // enough to bring the window up.
                            windowController.ShowMainWindow();
                            
                            handler.Shutdown(SocketShutdown.Both);
                        }
                    }
                    catch (ObjectDisposedException) { break; }
                    catch (Exception) { }
                }
            });
        }

        private static ILogger Log = LogFactory.GetLogger();

        /// <summary>
        /// Must be set before the first message with the marker arrives; otherwise Notify throws,
        /// the exception is swallowed, and the window is not shown for that connection.
        /// </summary>
        public IApplicationParameterNotification ParameterSetter { get; set; }
        /// <summary>
        /// Calling this a second time makes Task.Start throw InvalidOperationException.
        /// </summary>
        public void StartListenning()
        {
            _task.Start();
        }

        public event EventHandler StartListeningFailed;

        /// <summary>
        /// Closes the socket without waiting for the task; the task exits on its next Accept.
        /// </summary>
        public void Dispose()
        {
            if (_listener != null)
            {
                _listener.Close();
                _listener.Dispose();
            }
        }

        private Socket _listener;
        private Task _task;
    }
}
