/*
 * Defines the Conf entry in the function bar: its name, tooltip and normal and active icons, and
 * the content location "new-conference", which it returns for any contact id.
 */
using System;
using TelraRio.LyncIntegration.Core;
using TelraRio.LyncIntegration.Properties;

namespace TelraRio.LyncIntegration.Function
{
    public class ConfFunctionViewModel : FunctionViewModel
    {
        public override string Name => "Conf";

        /// <summary>
        /// Relative component URIs load the icons from the LyncIntegrationApplication assembly's
        /// Resources folder.
        /// </summary>
        protected override Uri NormalImageSource => new Uri("/LyncIntegrationApplication;component/Resources/ico_conf_normal.png", UriKind.Relative);

        protected override Uri ActiveImageSource => new Uri("/LyncIntegrationApplication;component/Resources/ico_conf_active.png", UriKind.Relative);

        public override string Tooltip => Resources.Tooltip_Conference;

        public override string GetContentLocation(string currentContactId)
        {
            return "new-conference";
        }
    }
}
