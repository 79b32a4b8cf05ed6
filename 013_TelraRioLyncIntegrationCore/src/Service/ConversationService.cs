/*
 * Sends an instant message to a contact through the Lync client. It reuses a conversation that
 * already includes the contact, or starts a new one. Every failure comes back to the caller as
 * InvalidContactException.
 */
namespace TelraRio.LyncIntegration.Core.Service
{
    using System;
    using Microsoft.Lync.Model;
    using Microsoft.Lync.Model.Conversation;

    public class ConversationService : IConversationService, ILyncIntegrationService
    {
        #region IConversationService Members

        public ILyncProxy LyncProxy { get; set; }

        #endregion

        #region ILyncIntegrationService Members

        public string Name
        {
            get
            {
                return "ConversationService";
            }
        }

        public IApplicationEnvironment ApplicationEnvironment { get; set; }

        public void Initialize()
        {
        }

        #endregion

        #region IConversationService Methods

        /// <summary>
        /// Contacts whose unified communication type is None are refused.
        /// </summary>
        public void SendMessage(string contactId, string message)
        {
            try
            {
                LyncClient client = this.LyncProxy.GetLyncClient();

                var contact = client.ContactManager.GetContactByUri(contactId);

                if (contact.UnifiedCommunicationType != UnifiedCommunicationType.None)
                {
                    Conversation conversation = null;

                    // Every conversation is scanned. If several include the contact, the last one
                    // matched is reused.
                    foreach (Conversation conv in client.ConversationManager.Conversations)
                    {
                        foreach (Participant participant in conv.Participants)
                        {
                            if (participant.Contact.Uri == contact.Uri)
                            {
                                conversation = conv;
                            }
                        }
                    }

                    // Only when no matching conversation exists is a new one created with this
                    // contact as participant.
                    if (conversation == null)
                    {
                        conversation = client.ConversationManager.AddConversation();
                        conversation.AddParticipant(contact);
                    }

                    var im =
                        conversation.Modalities[ModalityTypes.InstantMessage] as InstantMessageModality;

                    // If the IM modality cannot send right now, the method returns without sending
                    // and without an error.
                    if (im.CanInvoke(ModalityAction.SendInstantMessage))
                    {
                        // Starts the send without waiting for it, so the method may return before
                        // delivery and later send failures are not reported here.
                        im.BeginSendMessage(message, null, null);
                    }
                }
                else
                {
                    throw new InvalidContactException(contactId, "Unified communication type is in invalid status!");
                }
            }
            catch (Exception ex)
            {
                // Wraps every exception, including the not-signed-in case, as an
                // InvalidContactException for this contact ID.
                throw new InvalidContactException(contactId, "Error occurs when sending message!", ex);
            }
        }
        #endregion
    }
}
