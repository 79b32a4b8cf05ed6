// Stand-in for the Lync client SDK contact model (Microsoft.Lync.Model): contacts, their endpoints and the
// address-book search. The address book is the contacts added to the ContactManager.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Lync.Model
{
    public enum ContactInformationType { FirstName, LastName, DisplayName, EmailAddresses, ContactEndpoints, Availability }

    public enum ContactEndpointType { WorkPhone, MobilePhone, HomePhone, OtherPhone, VoiceMail, P2PSecondary, Unknown }

    public enum UnifiedCommunicationType { None, SipAndPhone }

    public enum SearchProviders { GalOnly }

    [Flags]
    public enum SearchFields { All = 1 }

    [Flags]
    public enum SearchOptions { IncludeDistributionGroups = 1 }

    public enum PublishableContactInformationType { Availability }

    public enum ContactAvailability { Busy, Available }

    public class ContactEndpoint
    {
        public ContactEndpoint(ContactEndpointType type, string displayName)
        {
            Type = type;
            DisplayName = displayName;
        }

        public ContactEndpointType Type { get; private set; }

        /// <summary>The number (or address) of the endpoint.</summary>
        public string DisplayName { get; private set; }
    }

    public class Contact
    {
        readonly Dictionary<ContactInformationType, object> _information = new Dictionary<ContactInformationType, object>();

        public Contact(string uri)
        {
            Uri = uri;
            UnifiedCommunicationType = UnifiedCommunicationType.SipAndPhone;
            _information[ContactInformationType.ContactEndpoints] = new List<object>();
        }

        public string Uri { get; private set; }

        public UnifiedCommunicationType UnifiedCommunicationType { get; set; }

        /// <summary>Names are strings (empty when unknown); ContactEndpoints is a List&lt;object&gt; of ContactEndpoint.</summary>
        public object GetContactInformation(ContactInformationType type)
        {
            object value;
            return _information.TryGetValue(type, out value) ? value : string.Empty;
        }

        public void SetContactInformation(ContactInformationType type, object value)
        {
            _information[type] = value;
        }

        public void AddEndpoint(ContactEndpointType type, string number)
        {
            ((List<object>)_information[ContactInformationType.ContactEndpoints]).Add(new ContactEndpoint(type, number));
        }
    }

    public class SearchResults
    {
        internal SearchResults(IList<Contact> contacts)
        {
            Contacts = contacts;
        }

        public IList<Contact> Contacts { get; private set; }
    }

    public class ContactManager
    {
        readonly List<Contact> _addressBook = new List<Contact>();

        /// <summary>Puts a contact into the address book the search runs on.</summary>
        public void AddContact(Contact contact)
        {
            lock (_addressBook)
            {
                _addressBook.RemoveAll(c => string.Equals(c.Uri, contact.Uri, StringComparison.OrdinalIgnoreCase));
                _addressBook.Add(contact);
            }
        }

        /// <summary>Accepts "sip:user@host" or "user@host"; anything else is not a contact address (ArgumentException).</summary>
        public Contact GetContactByUri(string contactUri)
        {
            if (string.IsNullOrEmpty(contactUri))
            {
                throw new ArgumentException("Contact URI is empty.", "contactUri");
            }

            string uri = contactUri.StartsWith("sip:", StringComparison.OrdinalIgnoreCase) ? contactUri : "sip:" + contactUri;
            int at = uri.IndexOf('@');
            if (at <= 4 || at == uri.Length - 1)
            {
                throw new ArgumentException("Contact URI is invalid: " + contactUri, "contactUri");
            }

            lock (_addressBook)
            {
                Contact contact = _addressBook.FirstOrDefault(c => string.Equals(c.Uri, uri, StringComparison.OrdinalIgnoreCase));
                if (contact == null)
                {
                    contact = new Contact(uri);
                    _addressBook.Add(contact);
                }
                return contact;
            }
        }

        /// <summary>Finds address-book contacts whose names or address contain every word of the text.</summary>
        public IAsyncResult BeginSearch(string searchString, SearchProviders providers, SearchFields searchFields, SearchOptions searchOptions, uint maxResults, AsyncCallback contactsAndGroupsCallback, object state)
        {
            string[] words = (searchString ?? string.Empty).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            List<Contact> found;
            lock (_addressBook)
            {
                found = _addressBook.Where(c =>
                {
                    string text = string.Join(" ", c.Uri,
                        c.GetContactInformation(ContactInformationType.DisplayName),
                        c.GetContactInformation(ContactInformationType.FirstName),
                        c.GetContactInformation(ContactInformationType.LastName));
                    return words.Length > 0 && words.All(w => text.IndexOf(w, StringComparison.OrdinalIgnoreCase) >= 0);
                }).Take((int)maxResults).ToList();
            }
            return new CompletedResult(state, new SearchResults(found), contactsAndGroupsCallback);
        }

        public SearchResults EndSearch(IAsyncResult asyncResult)
        {
            return (SearchResults)((CompletedResult)asyncResult).Result;
        }
    }

    public class Self
    {
        /// <summary>The signed-in user's own contact; published information lands on it.</summary>
        public Contact Contact { get; internal set; }

        public IAsyncResult BeginPublishContactInformation(IDictionary<PublishableContactInformationType, object> contactInformation, AsyncCallback callback, object state)
        {
            foreach (var item in contactInformation)
            {
                if (item.Key == PublishableContactInformationType.Availability && Contact != null)
                {
                    Contact.SetContactInformation(ContactInformationType.Availability, item.Value);
                }
            }
            return new CompletedResult(state, null, callback);
        }

        public void EndPublishContactInformation(IAsyncResult asyncResult)
        {
        }
    }
}
