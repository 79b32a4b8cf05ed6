/*
 * Declares registration of integration services and lookup of a registered service by name,
 * returned as type T.
 */
namespace TelraRio.LyncIntegration.Core
{
    public interface ILyncIntegrationServiceManager
    {
        T GetService<T>(string name);

        void RegisterService(ILyncIntegrationService service);
    }
}
