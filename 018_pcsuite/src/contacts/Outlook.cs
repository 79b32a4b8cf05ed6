using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using OutlookApi = Microsoft.Office.Interop.Outlook;

namespace pcsuite.contacts
{
    public class Outlook
    {
        OutlookApi.Application application;
        OutlookApi.MAPIFolder contactsFolder;

        public Outlook()
        {
            application = new OutlookApi.Application();
            contactsFolder = application.GetNamespace("MAPI").GetDefaultFolder(OutlookApi.OlDefaultFolders.olFolderContacts);
        }

        // Outlook is installed when its application object can be created.
        public static bool IsInstalled()
        {
            try
            {
                new OutlookApi.Application();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public IEnumerable<Contact> GetContacts()
        {
            return OutlookContacts().Select(Contact.FromOutlookContact);
        }

        // Adds each contact to Outlook's contacts folder.
        public void SetContacts(Contact[] contacts)
        {
            foreach (Contact contact in contacts)
            {
                var item = (OutlookApi.ContactItem)application.CreateItem(OutlookApi.OlItemType.olContactItem);
                item.FullName = contact.DisplayName;
                Write(item, contact);
            }
        }

        // Contacts with the same display name as an Outlook contact update it, keeping its phones and e-mails
        // in their fields and adding the new ones in the empty fields; the others are added.
        public void MergeContacts(Contact[] contacts)
        {
            List<OutlookApi.ContactItem> existing = OutlookContacts().ToList();

            foreach (Contact contact in contacts)
            {
                var item = existing.FirstOrDefault(c => string.Equals(c.FullName, contact.DisplayName, StringComparison.OrdinalIgnoreCase));
                if (item == null)
                {
                    SetContacts(new[] { contact });
                    continue;
                }

                var phones = item.GetPhoneNumbers().Select(p => p.Number).ToList();
                var emails = item.GetEmails().ToList();
                Write(item, new Contact
                {
                    Alias = contact.Alias ?? item.FileAs,
                    Title = contact.Title ?? item.JobTitle,
                    Company = contact.Company ?? item.CompanyName,
                    Photo = item.HasPicture ? null : contact.Photo,
                    PhoneNumbers = (contact.PhoneNumbers ?? new PhoneNumberDto[0]).Select(p => p.Number).Except(phones)
                        .Select(n => new PhoneNumberDto { Number = n }).ToList(),
                    Emails = (contact.Emails ?? new string[0]).Except(emails).ToArray()
                });
            }
        }

        private IEnumerable<OutlookApi.ContactItem> OutlookContacts()
        {
            return contactsFolder.Items.OfType<OutlookApi.ContactItem>();
        }

        private static void Write(OutlookApi.ContactItem item, Contact contact)
        {
            item.FileAs = contact.Alias;
            item.JobTitle = contact.Title;
            item.CompanyName = contact.Company;
            if (contact.PhoneNumbers != null)
            {
                item.SetPhoneNumbers(contact.PhoneNumbers);
            }
            if (contact.Emails != null)
            {
                item.SetEmails(contact.Emails);
            }
            if (!string.IsNullOrEmpty(contact.Photo))
            {
                string path = Path.GetTempFileName();
                File.WriteAllBytes(path, Convert.FromBase64String(contact.Photo));
                item.AddPicture(path);
                File.Delete(path);
            }
            item.Save();
        }
    }
}
