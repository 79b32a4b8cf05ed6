/*
 * Exposes a product name, fixed from resources at construction, and a version read on demand from
 * an injected application environment.
 */
using TelraRio.LyncIntegration.Core;
using TelraRio.LyncIntegration.Core.Service;
using TelraRio.LyncIntegration.Properties;
using System;

namespace TelraRio.LyncIntegration
{
    public class AboutViewModel : BaseViewModel
    {
        public AboutViewModel()
        {
            ProductName = Resources.About_Caption_ProductName;
        }

        public string ProductName { get; set; }
        public string Version
        {
            get
            {
                // Looked up on every read and not cached, so ApplicationEnvironment must be
                // assigned before Version is read, or this throws NullReferenceException.
                return ApplicationEnvironment.GetConfiguration("version");
            }
        }

        public IApplicationEnvironment ApplicationEnvironment { get; set; }
    }
}
