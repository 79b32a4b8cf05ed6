/*
 * Exposes the Lync user id and configuration values looked up by name, plus an event that carries
 * updated application parameters.
 */
using System;

namespace TelraRio.LyncIntegration.Core.Service
{
    public interface IApplicationEnvironment
    {
        string LyncUserId { get; }

        string GetConfiguration(string name);

        event EventHandler<ApplicationParametersUpdatedEventArgs> ApplicationParametersUpdated;
    }
}
