/*
 * Gives the function page a SendLyncMessage script function that passes a recipient uri and
 * message text to the conversation service. The function is attached to the "Function" browser
 * during Initialize, so ChromiumFXController must be initialized first.
 */
using System;
using Chromium.Remote.Event;
using TelraRio.LyncIntegration.Core;
using TelraRio.LyncIntegration.Core.Service;

namespace TelraRio.LyncIntegration.Service
{
    public class MessageTransmitter : ILyncIntegrationService
    {
        private static readonly ILogger Log = LogFactory.GetLogger();

        public IChromiumFXController ChromiumFXController { get; set; }

        public IConversationService ConversationService { get; set; }

        /// <summary>
        /// Gets the name of the service.
        /// </summary>
        public string Name => "MessageTransmitter";

        /// <summary>
        /// Initializes this service.
        /// </summary>
        public void Initialize()
        {
            this.ChromiumFXController.GetOperator("Function").ConfigWebBrowser(ins =>
                {
                    ins.GlobalObject.AddFunction("SendLyncMessage").Execute += (o, e) =>
                        {
                            // Calls with any number of arguments other than exactly two are
                            // ignored; no return value is set in any case, so the page gets no
                            // success signal.
                            if (e.Arguments.Length == 2)
                            {
                                var uri = e.Arguments[0].ToString();
                                var text = e.Arguments[1].ToString();

                                try
                                {
                                    this.ConversationService.SendMessage(uri, text);
                                }
                                catch (Exception ex)
                                {
                                    // Send failures are only logged; the page is not told about
                                    // them.
                                    Log.Error("Error occurs when sending message to contanct!", ex);
                                }
                            }
                        };
                });
        }
    }
}
