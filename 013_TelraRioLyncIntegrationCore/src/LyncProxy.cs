using System;
using Microsoft.Lync.Model;
using Microsoft.Lync.Model.Conversation;
using Microsoft.Lync.Model.Extensibility;
using System.Threading.Tasks;
using System.Threading;
using System.Windows;

namespace TelraRio.LyncIntegration.Core
{
    /// <summary>
    /// Tracks whether the Lync client is signed in. While signed out, a background task polls for a
    /// signed-in client and raises UserSignIn. On SigningOut the proxy raises UserSignOut, drops
    /// the client and polls again.
    /// </summary>
    public class LyncProxy : ILyncProxy, ILyncIntegrationService, IDisposable
    {
        static readonly ILogger Log = LogFactory.GetLogger();

        LyncClientProvider _lyncClientProvider;

        volatile bool _disposed;

        LyncClient _lyncClient;
        /// <summary>
        /// The provider starts at construction and runs until Dispose, even if Initialize is never
        /// called.
        /// </summary>
        public LyncProxy()
        {
            _lyncClientProvider = new LyncClientProvider();
            _lyncClientProvider.Start();
        }

        /// <summary>
        /// Any exception while reading the client state counts as signed out, so callers need not
        /// catch SDK errors here.
        /// </summary>
        public bool IsSignedIn
        {
            get
            {
                bool isSignedIn = true;
                try
                {
                    if (_lyncClient == null)
                    {
                        isSignedIn = false;
                    }
                    else
                    {
                        isSignedIn = _lyncClient.State == ClientState.SignedIn;
                    }
                }
                catch (Exception)
                {
                    isSignedIn = false;
                }

                return isSignedIn;
            }
        }

        public string SignedInLyncUser
        {
            get
            {
                if (this.IsSignedIn)
                {
                    return this.GetLyncClient().SignInConfiguration.UserName;
                }

                return null;
            }
        }

        /// <summary>
        /// Return the Lync instance.
        /// </summary>
        /// <returns>The Lync instance.</returns>
        public LyncClient GetLyncClient()
        {
            if (this.IsSignedIn)
            {
                return _lyncClient;
            }

            throw new LyncNotSignedInException("Lync Client is not signed in");
        }

        /// <summary>
        /// Return the Lync automation.
        /// </summary>
        /// <returns>The Lync automation.</returns>
        public Automation GetLyncAutomation()
        {
            if (this.IsSignedIn)
            {
                return LyncClient.GetAutomation();
            }

            throw new LyncNotSignedInException("Lync Client is not signed in");
        }

        #region Event
        public event EventHandler UserSignIn;

        public event EventHandler UserSignOut;
        #endregion

        #region ILyncIntegrationService
        public void Initialize()
        {

            // When the client is already signed in, no UserSignIn event is raised. Subscribers
            // must check IsSignedIn after Initialize.
            if (_lyncClientProvider.GetLyncClient() != null
                && _lyncClientProvider.GetLyncClient().State == ClientState.SignedIn)
            {
                _lyncClient = _lyncClientProvider.GetLyncClient();

                this.BindEventToLyncClientStatus();
            }
            else
            {
                this.StartMonitoringTask();
            }
        }

        public string Name
        {
            get { return "LyncProxy"; }
        }
        #endregion

        #region IDisposable
        public void Dispose()
        {
            _disposed = true;
            _lyncClientProvider.Stop();
        }
        #endregion

        #region Private Method
        void StartMonitoringTask()
        {
            Task monitorTask = new Task(MonitorTaskBody);

            monitorTask.Start();
        }

        void BindEventToLyncClientStatus()
        {
            // The handler unsubscribes itself from the old client, so a later sign-in binds a
            // fresh handler and events are not doubled.
            EventHandler<ClientStateChangedEventArgs> tempHandler = null;
            tempHandler = (o, e) =>
            {
                if (e.NewState == ClientState.SigningOut)
                {
                    // The new monitor only accepts a client once _lyncClient is null, so it sleeps
                    // until the field is cleared below.
                    this.StartMonitoringTask();
                    _lyncClient.StateChanged -= tempHandler;
                    try
                    {
                        if (UserSignOut != null)
                        {
                            this.UserSignOut(this, new EventArgs());
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Error("Error occurs when executing UserSignOut event!", ex);
                    }
                    _lyncClient = null;
                }
            };

            _lyncClient.StateChanged += tempHandler;
        }

        /// <summary>
        /// Loops until a signed-in client is found, then exits. It sleeps only while _lyncClient is
        /// still set.
        /// </summary>
        private void MonitorTaskBody()
        {
            while (!_disposed)
            {
                try
                {
                    if (_lyncClient == null)
                    {
                        LyncClient result = _lyncClientProvider.GetLyncClient();

                        if (result != null && result.State == ClientState.SignedIn)
                        {
                            _lyncClient = result;
                            // Binding happens before UserSignIn is raised, so a sign-out during
                            // the handlers is still seen.
                            this.BindEventToLyncClientStatus();

                            // Subscriber exceptions are logged and do not stop the loop from
                            // exiting.
                            try
                            {
                                if (UserSignIn != null)
                                {
                                    this.UserSignIn(this, new EventArgs());
                                }
                            }
                            catch (Exception ex)
                            {
                                Log.Error("Error occurs when executing UserSignIn event!", ex);
                            }

                            break;
                        }
                    }
                    else
                    {
                        Thread.Sleep(1000);
                    }
                }
                catch (Exception ex)
                {
                    // Other errors are logged and polling continues.
                    Log.Error("Error occurs when monitoring Lync client status!", ex);
                }
            }
        }
        #endregion
    }
}
