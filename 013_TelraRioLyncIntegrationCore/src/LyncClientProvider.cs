using System;
using System.Threading;
using Microsoft.Lync.Model;

namespace TelraRio.LyncIntegration.Core
{
    /// <summary>
    /// Keeps hold of the running Lync client. Between Start and Stop a background thread asks the
    /// SDK for the client once a second; GetLyncClient hands out the current one or null and never
    /// throws.
    /// </summary>
    public class LyncClientProvider
    {
        readonly ManualResetEvent _stopped = new ManualResetEvent(true);

        readonly AutoResetEvent _changed = new AutoResetEvent(false);

        LyncClient _lyncClient;

        public void Start()
        {
            if (_stopped.WaitOne(0))
            {
                _stopped.Reset();
                // A client that is already running is known before Start returns; the thread then
                // polls for changes.
                RefreshClient();
                var thread = new Thread(PollClient) { IsBackground = true, Name = "LyncClientProvider" };
                thread.Start();
            }
        }

        public void Stop()
        {
            _stopped.Set();
        }

        /// <summary>
        /// While no signed-in client exists the call waits briefly for a change, so callers polling
        /// in a loop do not spin.
        /// </summary>
        public LyncClient GetLyncClient()
        {
            LyncClient client = _lyncClient;
            try
            {
                if (client == null || client.State != ClientState.SignedIn)
                {
                    _changed.WaitOne(200);
                    client = _lyncClient;
                }
            }
            catch (Exception)
            {
                client = null;
            }
            return client;
        }

        void PollClient()
        {
            do
            {
                RefreshClient();
            }
            while (!_stopped.WaitOne(1000));

            if (_lyncClient != null)
            {
                _lyncClient.StateChanged -= OnStateChanged;
            }
        }

        void RefreshClient()
        {
            LyncClient client = null;
            try
            {
                client = LyncClient.GetClient();
            }
            catch (Exception)
            {
                // Lync is not running: no client until it starts.
            }

            if (client != _lyncClient)
            {
                if (_lyncClient != null)
                {
                    _lyncClient.StateChanged -= OnStateChanged;
                }
                _lyncClient = client;
                if (client != null)
                {
                    client.StateChanged += OnStateChanged;
                }
                _changed.Set();
            }
        }

        void OnStateChanged(object sender, ClientStateChangedEventArgs e)
        {
            _changed.Set();
        }
    }
}
