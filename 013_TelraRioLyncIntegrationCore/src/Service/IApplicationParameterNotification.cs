/*
 * Declares a single callback that receives an array of application parameter strings.
 */
namespace TelraRio.LyncIntegration.Core.Service
{
    public interface IApplicationParameterNotification
    {
        void Notify(string[] parameters);
    }
}
