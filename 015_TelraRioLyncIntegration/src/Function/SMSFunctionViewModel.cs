/*
 * Defines the SMS entry in the function bar, with its name, tooltip and icons. Its content
 * location depends on whether a contact is currently selected.
 */
using System;
using TelraRio.LyncIntegration.Core;
using TelraRio.LyncIntegration.Properties;

namespace TelraRio.LyncIntegration.Function
{
    public class SMSFunctionViewModel : FunctionViewModel
    {
        public override string Name => "SMS";

        protected override Uri NormalImageSource => new Uri("/LyncIntegrationApplication;component/Resources/ico_message_normal.png",
            UriKind.Relative);

        protected override Uri ActiveImageSource => new Uri("/LyncIntegrationApplication;component/Resources/ico_message_active.png",
            UriKind.Relative);

        public override string Tooltip => Resources.Tooltip_SMS;

        public override string GetContentLocation(string currentContactId)
        {
            // A null, empty or whitespace contact id opens the message list.
            if (string.IsNullOrWhiteSpace(currentContactId))
            {
                return "messages";
            }
            else
            {
                // With a contact, the new-message page opens. Its backUrl is the percent-encoded
                // "#/messages" (%23 is '#', %2F is '/'), which leads back to the list.
                return "new-sms?backUrl=%23%2Fmessages";
            }
        }
    }
}
