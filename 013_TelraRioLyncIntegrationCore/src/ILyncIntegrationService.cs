/*
 * Declares a named service with an initialization step, the type the service manager registers.
 */
namespace TelraRio.LyncIntegration.Core
{
    public interface ILyncIntegrationService
    {
        string Name { get; }

        void Initialize();
    }
}
