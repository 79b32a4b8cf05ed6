/*
 * Starts the LyncIntegrationApplication executable, or passes this launch's arguments to a copy
 * that is already running. Main first sets a high-DPI compatibility flag for the render process in
 * the current user's registry. It then looks for a running process by name. If there is none, it
 * starts the executable from this assembly's folder with the arguments quoted. Otherwise it sends
 * the arguments over a local TCP connection. Failures are logged and never rethrown.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using Microsoft.Win32;
using TelraRio.LyncIntegration.Core;

namespace ApplicationStarter {
    class Program {
        private static ILogger Log = LogFactory.GetLogger();

        static void Main(string[] args) {
            Program.CheckHighDPISetting();

            // Any running process with this name counts, whatever folder it was started from.
            if ( Process.GetProcessesByName( "LyncIntegrationApplication" ).Length == 0 ) {
                try {
                    string currentPath = Path.GetDirectoryName( Assembly.GetExecutingAssembly().Location );
                    var startInfo = new ProcessStartInfo( Path.Combine( currentPath, "LyncIntegrationApplication.exe" ) );
                    var sb = new StringBuilder();
                    foreach ( string arg in args ) {
                        // Each argument is quoted so the child splits the command line back into
                        // the same arguments; the trailing space is harmless.
                        sb.Append( Program.QuoteArgument( arg ) );
                        sb.Append( " " );
                    }
                    startInfo.Arguments = sb.ToString();
                    startInfo.WorkingDirectory = currentPath;
                    Process.Start( startInfo );
                }
                catch ( Exception ex ) {
                    Log.Error( "Fail to start application.", ex );
                }
            }
            else {
                Program.StartApplication( args );
            }
        }

        /// <summary>
        /// Applies the standard Windows command-line escaping: backslashes before a quote are
        /// doubled and one is added, and trailing backslashes are doubled because the closing quote
        /// follows. Example: C:\dir\ becomes "C:\dir\\", and a"b becomes "a\"b".
        /// </summary>
        private static string QuoteArgument( string arg ) {
            var sb = new StringBuilder( "\"" );
            int backslashes = 0;
            foreach ( char ch in arg ) {
                if ( ch == '\\' ) {
                    backslashes++;
                    continue;
                }
                sb.Append( '\\', ch == '"' ? backslashes * 2 + 1 : backslashes );
                sb.Append( ch );
                backslashes = 0;
            }
            sb.Append( '\\', backslashes * 2 );
            sb.Append( "\"" );
            return sb.ToString();
        }

        /// <summary>
        /// Writes only when the executable has no entry yet, so an existing setting is kept; any
        /// error is ignored so startup continues.
        /// </summary>
        private static void CheckHighDPISetting() {
            try {
                using ( RegistryKey screenViewRegKey = Microsoft.Win32.RegistryKey.OpenBaseKey( Microsoft.Win32.RegistryHive.CurrentUser, Microsoft.Win32.RegistryView.Registry32 ) ) {
                    using ( RegistryKey layersKey = screenViewRegKey.OpenSubKey( @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\AppCompatFlags\Layers" ) ) {
                        if ( layersKey != null ) {
                            string currentPath = Path.GetDirectoryName( Assembly.GetExecutingAssembly().Location );
                            string renderPath = Path.Combine( currentPath, "CfxRenderProcess.exe" );
                            object value = layersKey.GetValue( renderPath );
                            if ( value == null ) {
                                layersKey.SetValue( renderPath, "~ HIGHDPIAWARE" );
                            }
                        }
                    }
                }
            }
            catch {
            }
        }

        /// <summary>
        /// Joins the arguments with | and ends the message with &lt;EOF&gt;, encoded as UTF-16.
        /// With no arguments the message is empty. Each address that localhost resolves to is tried
        /// in turn until one accepts a connection on port 11000.
        /// </summary>
        private static void StartApplication( string[] args ) {
            IPHostEntry ipHostInfo = Dns.GetHostEntry( "localhost" );
            using ( var sender = new Socket( AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp ) ) {
                // This value is in milliseconds.
                sender.SendTimeout = 5;

                for ( int i = 0; i < ipHostInfo.AddressList.Length; i++ ) {
                    try {
                        var remoteEp = new IPEndPoint( ipHostInfo.AddressList[i], 11000 );
                        sender.Connect( remoteEp );

                        var sb = new StringBuilder();
                        for ( int j = 0; j < args.Length; j++ ) {
                            sb.Append( args[j] );
                            if ( j != args.Length - 1 ) {
                                sb.Append( "|" );
                            }
                            else {
                                sb.Append( "<EOF>" );
                            }
                        }

                        byte[] msg = Encoding.Unicode.GetBytes( sb.ToString() );
                        sender.Send( msg );
                        sender.Shutdown( SocketShutdown.Both );
                        break;
                    }
                    catch ( Exception ex ) {
                        // An error is logged only when the last address has also failed.
                        if ( i == ipHostInfo.AddressList.Length - 1 ) {
                            Log.Error( "Fail to send start application command.", ex );
                        }
                    }
                }
            }
        }
    }
}
