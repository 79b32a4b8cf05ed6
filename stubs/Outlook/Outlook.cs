// Stand-in for Microsoft.Office.Interop.Outlook (Outlook is a Windows host program reached over COM).
// A plain in-process contacts store: one default Contacts folder holding ContactItem objects, so that
// pcsuite's export/import/merge jobs run. ContactItem is a plain class with real public string properties,
// because pcsuite reads and writes the phone and e-mail fields by reflection.
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace Microsoft.Office.Interop.Outlook
{
    public enum OlDefaultFolders { olFolderContacts = 10 }

    public enum OlItemType { olContactItem = 2 }

    public class Application
    {
        static readonly NameSpace mapi = new NameSpace();

        public NameSpace GetNamespace(string type)
        {
            return mapi;
        }

        public object CreateItem(OlItemType itemType)
        {
            return new ContactItem(mapi.GetDefaultFolder(OlDefaultFolders.olFolderContacts));
        }
    }

    public class NameSpace
    {
        readonly MAPIFolder contacts = new MAPIFolder();

        public MAPIFolder GetDefaultFolder(OlDefaultFolders folder)
        {
            return contacts;
        }
    }

    public class MAPIFolder
    {
        public Items Items { get; } = new Items();
    }

    public class Items : IEnumerable
    {
        internal readonly List<object> list = new List<object>();

        public IEnumerator GetEnumerator()
        {
            lock (list) return list.ToArray().GetEnumerator();
        }
    }

    public class ContactItem
    {
        readonly MAPIFolder folder;

        internal ContactItem(MAPIFolder folder)
        {
            this.folder = folder;
        }

        public string FileAs { get; set; }
        public string FullName { get; set; }
        public string JobTitle { get; set; }
        public string CompanyName { get; set; }

        public string HomeTelephoneNumber { get; set; }
        public string BusinessTelephoneNumber { get; set; }
        public string MobileTelephoneNumber { get; set; }
        public string OtherTelephoneNumber { get; set; }
        public string AssistantTelephoneNumber { get; set; }
        public string Business2TelephoneNumber { get; set; }
        public string CallbackTelephoneNumber { get; set; }
        public string CarTelephoneNumber { get; set; }
        public string CompanyMainTelephoneNumber { get; set; }
        public string Home2TelephoneNumber { get; set; }
        public string PrimaryTelephoneNumber { get; set; }
        public string RadioTelephoneNumber { get; set; }
        public string TTYTDDTelephoneNumber { get; set; }

        public string Email1Address { get; set; }
        public string Email2Address { get; set; }
        public string Email3Address { get; set; }

        public Attachments Attachments { get; } = new Attachments();

        public bool HasPicture
        {
            get { return Attachments["ContactPicture.jpg"] != null; }
        }

        // Stores the picture file as the contact's "ContactPicture.jpg" attachment.
        public void AddPicture(string path)
        {
            Attachments.Set("ContactPicture.jpg", File.ReadAllBytes(path));
        }

        // Saves the item into its folder (once).
        public void Save()
        {
            lock (folder.Items.list)
            {
                if (!folder.Items.list.Contains(this))
                {
                    folder.Items.list.Add(this);
                }
            }
        }
    }

    public class Attachments
    {
        readonly Dictionary<string, Attachment> byName = new Dictionary<string, Attachment>();

        public Attachment this[object index]
        {
            get
            {
                Attachment a;
                return byName.TryGetValue(index.ToString(), out a) ? a : null;
            }
        }

        internal void Set(string name, byte[] content)
        {
            byName[name] = new Attachment(content);
        }
    }

    public class Attachment
    {
        readonly byte[] content;

        internal Attachment(byte[] content)
        {
            this.content = content;
        }

        public void SaveAsFile(string path)
        {
            File.WriteAllBytes(path, content);
        }
    }
}
