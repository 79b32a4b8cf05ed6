/*
 * Wraps the Lync contact manager to look up contact details by URI and to search the address list
 * for contacts with their phone numbers. Lookups go through the client from LyncProxy. The proxy
 * and PlatformService must both be assigned before use. Single-contact lookups turn failures into
 * InvalidContactException or ServiceInternalException and let LyncNotSignedInException through
 * unchanged. Search logs failures and returns whatever it has collected instead.
 */
namespace TelraRio.LyncIntegration.Core.Service
{
    using System;
    using System.Collections.Generic;
    using Microsoft.Lync.Model;

    public class ContactService : IContactService, ILyncIntegrationService
    {
        private static readonly ILogger Log = LogFactory.GetLogger();
        
        public ContactService()
        {
        }

        #region IContactService Implementation

        public ILyncProxy LyncProxy { get; set; }

        public IPlatformService PlatformService { get; set; }

        #endregion

        #region ILyncIntegrationService Implementation

        public string Name
        {
            get
            {
                return "ContactService";
            }
        }

        public void Initialize()
        {
        }

        #endregion

        #region IContactService Methods

        /// <summary>
        /// Only the contact lookup is covered by GetContact's exception mapping. An exception
        /// raised while reading the field itself propagates unwrapped.
        /// </summary>
        public string GetFirstName(string contactId)
        {
            return this.GetContact(contactId).GetContactInformation(ContactInformationType.FirstName).ToString();
        }

        public string GetLastName(string contactId)
        {
            return this.GetContact(contactId).GetContactInformation(ContactInformationType.LastName).ToString();
        }

        /// <summary>
        /// Does the lookup inline rather than through GetContact, so the field read is inside the
        /// same exception mapping.
        /// </summary>
        public string GetDisplayName(string contactId)
        {
            string displayName = null;
            try
            {
                LyncClient lync = this.LyncProxy.GetLyncClient();
                displayName = lync.ContactManager.GetContactByUri(contactId).GetContactInformation(ContactInformationType.DisplayName).ToString();
            }
            catch (ArgumentException ex)
            {
                // ArgumentException from GetContactByUri is treated as a bad contact ID and
                // reported with the offending ID.
                throw new InvalidContactException(contactId, "Contact ID is invalid", ex);
            }
            catch (LyncNotSignedInException)
            {
                // Rethrown as-is so callers can tell a signed-out client apart from other
                // failures, which the next clause would otherwise wrap.
                throw;
            }
            catch (Exception ex)
            {
                throw new ServiceInternalException(this.Name, "Error occurs when retrieving phone numbers!", ex);
            }

            return displayName;
        }

        /// <summary>
        /// Follows the same lookup and exception mapping as GetDisplayName, but for the
        /// EmailAddresses field.
        /// </summary>
        public string GetEmailAddress(string contactId)
        {
            string emailAddress = null;
            try
            {
                LyncClient lync = this.LyncProxy.GetLyncClient();
                emailAddress = lync.ContactManager.GetContactByUri(contactId).GetContactInformation(ContactInformationType.EmailAddresses).ToString();
            }
            catch (ArgumentException ex)
            {
                throw new InvalidContactException(contactId, "Contact ID is invalid", ex);
            }
            catch (LyncNotSignedInException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new ServiceInternalException(this.Name, "Error occurs when retrieving phone numbers!", ex);
            }

            return emailAddress;
        }

        /// <summary>
        /// Never throws. Any exception is logged and the list built so far is returned, which may
        /// be empty or partial.
        /// </summary>
        public IEnumerable<ContactWithPhoneNumbers> Search(string searchText)
        {
            List<ContactWithPhoneNumbers> results = new List<ContactWithPhoneNumbers>();
            
            try
            {
                // If the platform session is not authenticated, an empty list is returned without
                // querying Lync.
                if (!this.PlatformService.IsAuthenticated)
                {
                    return results;
                }

                ContactManager manager = this.LyncProxy.GetLyncClient().ContactManager;
                object[] state = new object[] {manager, searchText };
                // Searches only the global address list across all fields, includes distribution
                // groups and caps the result at 5 contacts.
                IAsyncResult ar = manager.BeginSearch(
                    searchText,
                    SearchProviders.GalOnly,
                    SearchFields.All,
                    SearchOptions.IncludeDistributionGroups,
                    5,
                    null,
                    state);

                // EndSearch is called right after BeginSearch, so the call blocks until the search
                // finishes.
                foreach (Contact contact in manager.EndSearch(ar).Contacts)
                {
                    ContactWithPhoneNumbers phoneNumbers = new ContactWithPhoneNumbers(contact.Uri);
                    this.GetContactPhoneNumbers(contact, phoneNumbers);
                    results.Add(phoneNumbers);
                }
            }
            catch (Exception ex)
            {
                Log.Error("Error occurs when searching contacts with text '" + searchText + "'!", ex);
            }

            return results;
        }
        #endregion

        #region Helper Methods

        /// <summary>
        /// Maps exceptions from the client lookup the same way as GetDisplayName. GetFirstName and
        /// GetLastName depend on this mapping.
        /// </summary>
        private Contact GetContact(string contactId)
        {
            try
            {
                LyncClient lync = this.LyncProxy.GetLyncClient();
                return lync.ContactManager.GetContactByUri(contactId);
            }
            catch (ArgumentException ex)
            {
                throw new InvalidContactException(contactId, "Contact ID is invalid", ex);
            }
            catch (LyncNotSignedInException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new ServiceInternalException(this.Name, "Error occurs when retrieving phone numbers!", ex);
            }
        }

        /// <summary>
        /// Builds keys as running count plus endpoint type name. For example, two WorkPhone
        /// endpoints become "1WorkPhone" and "2WorkPhone". The count comes from how many existing
        /// keys already end with that type name.
        /// </summary>
        private void GetContactPhoneNumbers(Contact contact, ContactWithPhoneNumbers phoneNumbers)
        {
            foreach (object endpoint in (List<object>)contact.GetContactInformation(ContactInformationType.ContactEndpoints))
            {
                ContactEndpoint contactEndpoint = endpoint as ContactEndpoint;
                // VoiceMail, P2PSecondary and Unknown endpoints are left out of the result.
                if (contactEndpoint.Type != ContactEndpointType.VoiceMail &&
                    contactEndpoint.Type != ContactEndpointType.P2PSecondary &&
                    contactEndpoint.Type != ContactEndpointType.Unknown)
                {
                    string typeName = contactEndpoint.Type.ToString();
                    int typeNameCount = phoneNumbers.GetTypeCount(typeName);
                    typeNameCount++;
                    phoneNumbers.AddPhoneNumber(typeNameCount + typeName, contactEndpoint.DisplayName);
                }
            }
        }

        #endregion
    }
}
