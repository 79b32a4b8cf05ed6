/*
 * Result of a contact operation. OK reports success and Error carries the failure text. Contacts
 * is filled only by export.
 */
using pcsuite.contacts;
using System.Runtime.Serialization;

namespace pcsuite.server
{
    [DataContract]
    public class OutlookResponse
    {
        [DataMember]
        public bool OK { get; set; }

        [DataMember]
        public string Error { get; set; }

        [DataMember]
        public Contact[] Contacts { get; set; }
    }
}
