/*
 * Converts Outlook contact items into serializable Contact records and copies phone numbers and
 * email addresses between the two. FromOutlookContact reads the contact's fields and its picture
 * attachment, then uses the extension methods to collect phones and emails. The extension methods
 * use reflection to read or write each fixed Outlook property named in phone_tags or email_tags.
 * Reads skip empty properties. Writes fill only properties that are still empty.
 */
using System.Collections.Generic;
using System.Linq;
using OutlookApi = Microsoft.Office.Interop.Outlook;
using System.Runtime.Serialization;
using System.IO;
using System.Drawing.Imaging;
using System.Drawing;

namespace pcsuite.contacts
{
    /// <summary>
    /// Data contract sent over the local web service. The member names given in DataMember are the
    /// JSON keys, not the property names.
    /// </summary>
    [DataContract]
    public class Contact
    {
        [DataMember(Name = "id")]
        public int Id { get; set; }

        [DataMember(Name = "alias", IsRequired = false)]
        public string Alias { get; set; }

        [DataMember(Name = "displayName")]
        public string DisplayName { get; set; }

        [DataMember(Name = "starred", IsRequired = false)]
        public bool Starred { get; set; }

        [DataMember(Name = "thumbnailContent", IsRequired = false)]
        public string Thumbnail { get; set; }

        [DataMember(Name = "photoContent", IsRequired = false)]
        public string Photo { get; set; }

        [DataMember(Name = "phoneNumbers", IsRequired = false)]
        public IList<PhoneNumberDto> PhoneNumbers { get; set; }

        [DataMember(Name = "emails", IsRequired = false)]
        public string[] Emails { get; set; }

        [DataMember(Name = "company", IsRequired = false)]
        public string Company { get; set; }

        [DataMember(Name = "title", IsRequired = false)]
        public string Title { get; set; }

        /// <summary>
        /// The picture is re-encoded as JPEG and passed to Image.ToBase64. Photo stays null when
        /// the contact has no picture. FileAs goes to Alias and FullName goes to DisplayName. Id,
        /// Starred and Thumbnail are not set here.
        /// </summary>
        public static Contact FromOutlookContact(OutlookApi.ContactItem outlookContact)
        {
            string photo = null;
            if (outlookContact.HasPicture)
            {
                // The attachment can only be saved to a file, so a temporary file holds it while
                // the picture is loaded.
                string path = Path.GetTempFileName();
                outlookContact.Attachments["ContactPicture.jpg"].SaveAsFile(path);
                try
                {
                    // The using block disposes the image before the finally runs. Image.FromFile
                    // keeps the file open until disposal, so File.Delete could fail without it.
                    using (var picture = System.Drawing.Image.FromFile(path))
                    {
                        photo = Image.ToBase64(picture, ImageFormat.Jpeg);
                    }
                }
                finally
                {
                    // The temporary file is deleted even when loading or encoding throws.
                    File.Delete(path);
                }
            }

            return new Contact
            {
                Alias = outlookContact.FileAs,
                DisplayName = outlookContact.FullName,
                Photo = photo,
                Title = outlookContact.JobTitle,
                Company = outlookContact.CompanyName,
                Emails = outlookContact.GetEmails(),
                PhoneNumbers = outlookContact.GetPhoneNumbers()
            };
        }
    }

    public static class ContactItemExtensionMethods
    {
        /// <summary>
        /// Names of ContactItem properties, read and written through reflection. Their order
        /// decides which empty property SetTags fills first.
        /// </summary>
        private static string[] phone_tags = new string[]
        {
            "HomeTelephoneNumber",
            "BusinessTelephoneNumber",
            "MobileTelephoneNumber",
            "OtherTelephoneNumber",
            "AssistantTelephoneNumber",
            "Business2TelephoneNumber",
            "CallbackTelephoneNumber",
            "CarTelephoneNumber",
            "CompanyMainTelephoneNumber",
            "Home2TelephoneNumber",
            "PrimaryTelephoneNumber",
            "RadioTelephoneNumber",
            "TTYTDDTelephoneNumber"
        };

        private static string[] email_tags = new string[]
        {
            "Email1Address",
            "Email2Address",
            "Email3Address"
        };

        /// <summary>
        /// Only each entry's Number is written. Phone numbers are placed in the first empty
        /// properties of phone_tags.
        /// </summary>
        public static void SetPhoneNumbers(this OutlookApi.ContactItem contact, IList<PhoneNumberDto> phones)
        {
            SetTags(contact, phones.Select(p => p.Number).ToArray(), phone_tags);
        }

        public static void SetEmails(this OutlookApi.ContactItem contact, string[] emails)
        {
            SetTags(contact, emails, email_tags);
        }

        // Values go into the empty fields in tag order; a field that holds a value keeps it.
        private static void SetTags(OutlookApi.ContactItem contact, string[] values, string[] tags)
        {
            // i advances only when a value is written, but t advances on every pass. For example,
            // take emails ["a","b"] with only Email1Address filled: "a" goes to Email2Address and
            // "b" goes to Email3Address. A third value would be dropped because the tags run out.
            for (int i = 0, t = 0; i < values.Length && t < tags.Length; t++)
            {
                // A property counts as empty when GetValues finds it null or empty for this single
                // tag.
                if (GetValues(contact, new[] { tags[t] }).Count > 0) continue;
                contact.GetType().InvokeMember(tags[t],
                    System.Reflection.BindingFlags.SetProperty |
                    System.Reflection.BindingFlags.Public |
                    System.Reflection.BindingFlags.Instance,
                    null, contact, new string[] { values[i++] });
            }
        }

        /// <summary>
        /// The list holds only the non-empty properties, so an item's position does not tell which
        /// property it came from. With only a mobile number set, the result has one entry.
        /// </summary>
        public static IList<PhoneNumberDto> GetPhoneNumbers(this OutlookApi.ContactItem contact)
        {
            return GetValues(contact, phone_tags).Select(value => new PhoneNumberDto()
            {
                Number = value
            }).ToList();
        }

        public static string[] GetEmails(this OutlookApi.ContactItem contact)
        {
            return GetValues(contact, email_tags).ToArray();
        }

        /// <summary>
        /// Reads each tag as a string property by name. Values that are null, empty or not strings
        /// are skipped, and the rest keep tag order.
        /// </summary>
        private static List<string> GetValues(OutlookApi.ContactItem contact, string[] tags)
        {
            List<string> values = new List<string>();

            foreach (string tag in tags)
            {
                var value = contact.GetType().InvokeMember(tag,
                        System.Reflection.BindingFlags.GetProperty |
                        System.Reflection.BindingFlags.Public |
                        System.Reflection.BindingFlags.Instance,
                        null, contact, null) as string;
                if (!string.IsNullOrEmpty(value))
                {
                    values.Add(value);
                }
            }

            return values;
        }
    }
}
