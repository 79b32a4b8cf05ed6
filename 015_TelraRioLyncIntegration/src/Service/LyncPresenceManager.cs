/*
 * Mirrors the web app's call state into Lync presence. Initialize subscribes to ActiveMonitor's
 * OnCallStatusUpdated, so ActiveMonitor must be set first. Each transition publishes Busy while on
 * a call and Available after a hangup. The publish is asynchronous, and failures are logged
 * whether they happen when it starts or when it completes.
 */
using System;
using System.Collections.Generic;
using TelraRio.LyncIntegration.Core;
using TelraRio.LyncIntegration.Core.Service;

using Microsoft.Lync.Model;

namespace TelraRio.LyncIntegration.Service
{
    public class LyncPresenceManager : ILyncIntegrationService
    {
        private static ILogger Log = LogFactory.GetLogger();

        public IActiveMonitor ActiveMonitor { get; set; }
        public ILyncProxy LyncProxy { get; set; }

        public string Name => "LyncPresenceManager";

        public void Initialize()
        {
            ActiveMonitor.OnCallStatusUpdated += (o, e) =>
            {
                UpdateLyncPresence(e.OnCall);
            };
        }

        private void UpdateLyncPresence(bool busy)
        {
            try
            {
                // While not signed in, the change is dropped and not replayed later, so presence
                // can lag the call state.
                if (LyncProxy.IsSignedIn)
                {
                    // Only Availability is published; other contact information is left untouched.
                    var newState = new Dictionary<PublishableContactInformationType, object>();

                    newState.Add(PublishableContactInformationType.Availability,
                        busy ? ContactAvailability.Busy : ContactAvailability.Available);
                    var lyncClient = LyncProxy.GetLyncClient();
                    // Asynchronous publish whose End call runs on the SDK callback. Exceptions
                    // thrown there are outside this try block and are logged in the callback.
                    lyncClient.Self.BeginPublishContactInformation(newState,
                        x =>
                        {
                            try
                            {
                                lyncClient.Self.EndPublishContactInformation(x);
                            }
                            catch (Exception ex)
                            {
                                Log.Error("Error occurs when publishing Lync presence.", ex);
                            }
                        }, null);
                }
            }
            catch (Exception e)
            {
                Log.Error("Error occurs when publishing Lync presence.", e);
            }
        }
    }
}
