/*
 * Turns calls from the web page into .NET events by adding named JavaScript functions to the
 * browser's global object through the "Function" operator. The page reports an inbound call, a
 * call connecting, a hangup and a count of new text messages. The connect and hangup callbacks
 * share the private _onCall flag, so OnCallStatusUpdated fires only when the state actually flips.
 * ChromiumFXController must be set before Initialize runs, because the registration happens there.
 */
using Chromium.Remote;
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using TelraRio.LyncIntegration.Service;
using System;

namespace TelraRio.LyncIntegration.Core.Service
{
    public class ActiveMonitor : ILyncIntegrationService, IActiveMonitor
    {
        private static readonly ILogger Log = LogFactory.GetLogger();

        public IChromiumFXController ChromiumFXController { get; set; }

        public string Name
        { get { return "ActiveMonitor"; } }

        public event EventHandler<OnCallStatusUpdatedEventArgs> OnCallStatusUpdated;
        public event EventHandler NewCallArrived;
        public event EventHandler<NewTextMessageUpdatedEventArgs> NewTextMessageUpdated;

        /// <summary>
        /// Starts false, so a hangup before any connect raises nothing. Repeated OnCallConnected
        /// calls raise the event once, until an OnCallHangup resets the flag.
        /// </summary>
        private bool _onCall = false;

        public void Initialize()
        {
            this.ChromiumFXController.GetOperator("Function").ConfigWebBrowser(ins =>
            {
                ins.GlobalObject.AddFunction("HasInboundCall").Execute += (o, e) =>
                {
                    // With no subscribers the event field is null, so the page's call is simply
                    // ignored.
                    if (NewCallArrived != null)
                    {
                        NewCallArrived(this, new EventArgs());
                    }
                };
                ins.GlobalObject.AddFunction("OnCallConnected").Execute += (o, e) =>
                {
                    if (!_onCall)
                    {
                        _onCall = true;
                        if (OnCallStatusUpdated != null)
                        {
                            OnCallStatusUpdated(this, new OnCallStatusUpdatedEventArgs(_onCall));
                        }
                    }
                };
                ins.GlobalObject.AddFunction("OnCallHangup").Execute += (o, e) =>
                {
                    if (_onCall)
                    {
                        _onCall = false;
                        if (OnCallStatusUpdated != null)
                        {
                            OnCallStatusUpdated(this, new OnCallStatusUpdatedEventArgs(_onCall));
                        }
                    }
                };
                //notify new messages
                ins.GlobalObject.AddFunction("NotifyNewTextMessage").Execute += (o, e) =>
                {
                    // Calls with zero or several arguments are dropped without raising anything.
                    if (e.Arguments.Length == 1)
                    {
                        var newMessageCount = e.Arguments[0].IntValue;


                        // A count of zero or below raises nothing, so subscribers only hear about
                        // actual new messages. For example, a page call with 3 raises the event
                        // with NewMessageCount 3.
                        if (newMessageCount > 0 && NewTextMessageUpdated != null)
                        {
                            NewTextMessageUpdated(this, new NewTextMessageUpdatedEventArgs(newMessageCount));
                        }
                    }
                };
            });
        }
    }

    public class OnCallStatusUpdatedEventArgs : EventArgs
    {
        public bool OnCall { get; private set; }

        public OnCallStatusUpdatedEventArgs(bool onCall)
        {
            OnCall = onCall;
        }
    }

    public class NewTextMessageUpdatedEventArgs : EventArgs
    {
        public int NewMessageCount { get; private set; }

        public NewTextMessageUpdatedEventArgs(int messageCount)
        {
            NewMessageCount = messageCount;
        }
    }
}
