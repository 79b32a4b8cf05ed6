// Stand-in for Microsoft.Lync.Model.LyncClient (Lync client SDK, not served by any registry).
// There is no Lync program on this machine: the client of this process is one in-memory object that
// starts signed out; SignIn/SignOut change its state the way a user signing in to the chat client does.
using System;
using System.Threading;
using Microsoft.Lync.Model.Conversation;
using Microsoft.Lync.Model.Extensibility;

namespace Microsoft.Lync.Model
{
    public enum ClientState { Invalid, SignedOut, SigningIn, SignedIn, SigningOut }

    public class ClientStateChangedEventArgs : EventArgs
    {
        public ClientStateChangedEventArgs(ClientState oldState, ClientState newState)
        {
            OldState = oldState;
            NewState = newState;
        }

        public ClientState OldState { get; private set; }

        public ClientState NewState { get; private set; }
    }

    public class SignInConfiguration
    {
        public string UserName { get; internal set; }
    }

    public class LyncClient
    {
        static LyncClient _client;
        static readonly object Locker = new object();

        LyncClient()
        {
            State = ClientState.SignedOut;
            SignInConfiguration = new SignInConfiguration();
            ContactManager = new ContactManager();
            ConversationManager = new ConversationManager();
            Self = new Self();
        }

        /// <summary>The chat client running in this session (one per process).</summary>
        public static LyncClient GetClient()
        {
            lock (Locker)
            {
                return _client ?? (_client = new LyncClient());
            }
        }

        public static Automation GetAutomation()
        {
            return new Automation();
        }

        public ClientState State { get; private set; }

        public SignInConfiguration SignInConfiguration { get; private set; }

        public ContactManager ContactManager { get; private set; }

        public ConversationManager ConversationManager { get; private set; }

        public Self Self { get; private set; }

        public event EventHandler<ClientStateChangedEventArgs> StateChanged;

        /// <summary>Signs the user in: SigningIn, then SignedIn; the user becomes Self.</summary>
        public void SignIn(string userName)
        {
            SignInConfiguration.UserName = userName;
            Self.Contact = ContactManager.GetContactByUri(userName);
            ChangeState(ClientState.SigningIn);
            ChangeState(ClientState.SignedIn);
        }

        /// <summary>Signs the user out: SigningOut, then SignedOut.</summary>
        public void SignOut()
        {
            ChangeState(ClientState.SigningOut);
            ChangeState(ClientState.SignedOut);
        }

        void ChangeState(ClientState newState)
        {
            ClientState old = State;
            State = newState;
            var handler = StateChanged;
            if (handler != null)
            {
                handler(this, new ClientStateChangedEventArgs(old, newState));
            }
        }
    }

    /// <summary>An operation that completed when it was begun.</summary>
    internal class CompletedResult : IAsyncResult
    {
        public CompletedResult(object state, object result, AsyncCallback callback)
        {
            AsyncState = state;
            Result = result;
            AsyncWaitHandle = new ManualResetEvent(true);
            if (callback != null)
            {
                callback(this);
            }
        }

        public object Result { get; private set; }

        public object AsyncState { get; private set; }

        public WaitHandle AsyncWaitHandle { get; private set; }

        public bool CompletedSynchronously { get { return true; } }

        public bool IsCompleted { get { return true; } }
    }
}

namespace Microsoft.Lync.Model.Extensibility
{
    /// <summary>Stand-in for the Lync automation object (type only; nothing calls into it).</summary>
    public class Automation
    {
    }
}
