/*
 * Defines the Call entry in the function bar: its name, tooltip and two icons, and the content
 * location "dialer", which it returns whatever contact is selected.
 */
using System;
using TelraRio.LyncIntegration.Core;
using TelraRio.LyncIntegration.Properties;

namespace TelraRio.LyncIntegration.Function
{
    public class CallFunctionViewModel : FunctionViewModel
    {
        /// <summary>
        /// Relative component URIs resolve to the Resources folder inside the
        /// LyncIntegrationApplication assembly.
        /// </summary>
        protected override Uri NormalImageSource => new Uri("/LyncIntegrationApplication;component/Resources/ico_call_normal.png",
            UriKind.Relative);

        protected override Uri ActiveImageSource => new Uri("/LyncIntegrationApplication;component/Resources/ico_call_active.png",
            UriKind.Relative);

        public override string Name => "Call";

        public override string Tooltip => Resources.Tooltip_Dialer;

        public override string GetContentLocation(string currentContactId)
        {
            return "dialer";
        }
    }
}
