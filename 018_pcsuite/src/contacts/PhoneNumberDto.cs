using System.Runtime.Serialization;

namespace pcsuite.contacts
{
    [DataContract]
    public class PhoneNumberDto
    {
        [DataMember(Name = "number")]
        public string Number { get; set; }
    }
}
