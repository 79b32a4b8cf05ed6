using System;
using System.Collections.Generic;

namespace TelraRio.LyncIntegration.Core
{
    /// <summary>
    /// Holds services in registration order. Null is ignored and duplicate names are allowed.
    /// </summary>
    public class LyncIntegrationServiceManager : ILyncIntegrationServiceManager, IDisposable
    {
        List<ILyncIntegrationService> _services;

        public LyncIntegrationServiceManager()
        {
            _services = new List<ILyncIntegrationService>();
        }

        public void RegisterService(ILyncIntegrationService service)
        {
            if (service != null)
            {
                _services.Add(service);
            }
        }

        /// <summary>
        /// Returns the first service registered under the name, cast without a check. An unknown
        /// name gives null for a reference T, and a wrong T throws InvalidCastException.
        /// </summary>
        public T GetService<T>(string name)
        {
            return (T)(object)_services.Find((service) => service.Name == name);
        }

        #region IDisposable
        static readonly ILogger Log = LogFactory.GetLogger();
        /// <summary>
        /// A service that fails to dispose is logged, and the rest are still disposed.
        /// </summary>
        public void Dispose()
        {
            foreach (var service in _services)
            {
                if (service is IDisposable)
                {
                    try
                    {
                        (service as IDisposable).Dispose();
                    }
                    catch (Exception ex)
                    {
                        Log.Error("Error occurs when disposing service + '" + service.Name + "'.", ex);
                    }
                }
            }
        }
        #endregion
    }
}
