// Stand-in for Microsoft.Lync.Model.Conversation (Lync client SDK): conversations, participants and the
// instant-message modality. A sent message is kept in the conversation's history.
using System;
using System.Collections.Generic;

namespace Microsoft.Lync.Model.Conversation
{
    public enum ModalityTypes { InstantMessage }

    public enum ModalityAction { SendInstantMessage }

    public class Participant
    {
        internal Participant(Contact contact)
        {
            Contact = contact;
        }

        public Contact Contact { get; private set; }
    }

    public class Modality
    {
        internal Modality(Conversation conversation)
        {
            Conversation = conversation;
        }

        public Conversation Conversation { get; private set; }

        /// <summary>Sending needs someone to send to.</summary>
        public bool CanInvoke(ModalityAction action)
        {
            return Conversation.Participants.Count > 0;
        }
    }

    public class InstantMessageModality : Modality
    {
        internal InstantMessageModality(Conversation conversation) : base(conversation)
        {
        }

        public IAsyncResult BeginSendMessage(string message, AsyncCallback callback, object state)
        {
            Conversation.History.Add(message);
            return new CompletedResult(state, null, callback);
        }
    }

    public class Conversation
    {
        internal Conversation()
        {
            Participants = new List<Participant>();
            History = new List<string>();
            Modalities = new Dictionary<ModalityTypes, Modality>
            {
                { ModalityTypes.InstantMessage, new InstantMessageModality(this) }
            };
        }

        public IList<Participant> Participants { get; private set; }

        public IDictionary<ModalityTypes, Modality> Modalities { get; private set; }

        /// <summary>Messages sent in this conversation, oldest first.</summary>
        public IList<string> History { get; private set; }

        public Participant AddParticipant(Contact contact)
        {
            var participant = new Participant(contact);
            Participants.Add(participant);
            return participant;
        }
    }

    public class ConversationManager
    {
        readonly List<Conversation> _conversations = new List<Conversation>();

        public IList<Conversation> Conversations { get { return _conversations; } }

        public Conversation AddConversation()
        {
            var conversation = new Conversation();
            _conversations.Add(conversation);
            return conversation;
        }
    }
}
