/*
 * Defines a per-contact container of phone numbers keyed by a type label, plus event arguments
 * that carry a contact's new numbers. ContactService fills the container, relying on GetTypeCount
 * to number repeated types.
 */
namespace TelraRio.LyncIntegration.Core.Service
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class PhoneNumberUpdatedEventArgs : EventArgs
    {
        public string ContactId { get; private set; }

        public IDictionary<string, string> NewPhoneNumbers { get; private set; }

        public PhoneNumberUpdatedEventArgs(string contactId, Dictionary<string, string> newPhoneNumbers)
        {
            this.ContactId = contactId;
            this.NewPhoneNumbers = newPhoneNumbers;
        }
    }

    /// <summary>
    /// Holds numbers for one contact URI. The dictionary is exposed directly, so callers can modify
    /// it.
    /// </summary>
    public class ContactWithPhoneNumbers
    {
        private Dictionary<string, string> _phoneNumbers;

        public string Uri { get; private set; }

        public Dictionary<string, string> PhoneNumbers
        {
            get { return this._phoneNumbers; }
        }

        public ContactWithPhoneNumbers(string uri)
        {
            this.Uri = uri;
            this._phoneNumbers = new Dictionary<string, string>();
        }

        /// <summary>
        /// Adding an existing key replaces its number instead of throwing.
        /// </summary>
        public void AddPhoneNumber(string type, string phoneNumber)
        {
            if (this._phoneNumbers.ContainsKey(type))
            {
                this._phoneNumbers.Remove(type);
            }

            this._phoneNumbers.Add(type, phoneNumber);
        }

        public void ClearAllNumbers()
        {
            this._phoneNumbers.Clear();
        }

        /// <summary>
        /// Uses a suffix match, so "2WorkPhone" counts toward "WorkPhone".
        /// </summary>
        public int GetTypeCount(string type)
        {
            return this._phoneNumbers.Count(pair => pair.Key.EndsWith(type));
        }
    }
}
