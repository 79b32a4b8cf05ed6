/*
 * Defines the Meeting entry in the function bar: its name, tooltip and two icons, and the content
 * location "new-rc-conference", which it returns for any contact, including none.
 */
using System;
using TelraRio.LyncIntegration.Core;
using TelraRio.LyncIntegration.Properties;

namespace TelraRio.LyncIntegration.Function
{
    public class MeetingFunctionViewModel : FunctionViewModel
    {
        public override string Name => "Meeting";

        /// <summary>
        /// Relative component URIs point into the LyncIntegrationApplication assembly's Resources
        /// folder.
        /// </summary>
        protected override Uri NormalImageSource => new Uri("/LyncIntegrationApplication;component/Resources/ico_meeting_normal.png",
            UriKind.Relative);

        protected override Uri ActiveImageSource => new Uri("/LyncIntegrationApplication;component/Resources/ico_meeting_active.png",
            UriKind.Relative);

        public override string Tooltip => Resources.Tooltip_Meeting;

        public override string GetContentLocation(string currentContactId)
        {
            return "new-rc-conference";
        }
    }
}
