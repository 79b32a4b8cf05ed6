/*
 * Declares sending a text message to the contact identified by its id.
 */
namespace TelraRio.LyncIntegration.Core.Service
{
    public interface IConversationService
    {
        void SendMessage(string contactId, string message);
    }
}
