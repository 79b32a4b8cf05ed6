/*
 * Declares lookups of a contact's first name, last name, display name and email address by contact
 * id, plus a text search that returns contacts with their phone numbers.
 */
using System.Collections.Generic;

namespace TelraRio.LyncIntegration.Core.Service
{
    public interface IContactService
    {
        string GetFirstName(string contactId);

        string GetLastName(string contactId);

        string GetDisplayName(string contactId);

        string GetEmailAddress(string contactId);

        IEnumerable<ContactWithPhoneNumbers> Search(string searchText);
    }
}
