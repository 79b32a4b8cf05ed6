/*
 * Lets the function page search contacts and ask for the contact the application was last pointed
 * at. Initialize adds two script functions to the "Function" browser, so ChromiumFXController must
 * already be initialized, and it stores each contact id delivered by ApplicationParametersUpdated.
 * That id is read once by GetTargetContactName and then cleared. Each contact found becomes a flat
 * string dictionary of phone numbers, first and last name and uri, and the page gets the list as a
 * JSON string.
 */
using System;
using System.Collections.Generic;
using Chromium;
using Chromium.Remote;
using Chromium.Remote.Event;
using Newtonsoft.Json;
using TelraRio.LyncIntegration.Core;
using TelraRio.LyncIntegration.Core.Service;

namespace TelraRio.LyncIntegration.Service
{
    public class LyncContactMonitor : ILyncIntegrationService
    {
        private static readonly ILogger Log = LogFactory.GetLogger();

        /// <summary>
        /// Set by the parameters event and cleared after each GetTargetContactName call, so each
        /// stored id answers a single request.
        /// </summary>
        private string _currentContactId;

        public IChromiumFXController ChromiumFXController { get; set; }

        public IContactService ContactService { get; set; }

        public IPlatformService PlatformService { get; set; }

        /// <summary>
        /// Gets or sets the application environment.
        /// </summary>
        public IApplicationEnvironment ApplicationEnvironment { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="LyncContactMonitor"/> class.
        /// </summary>
        public LyncContactMonitor()
        {
        }

        /// <summary>
        /// Gets name of the service.
        /// </summary>
        public string Name => nameof(LyncContactMonitor);

        /// <summary>
        /// Initializes this service.
        /// </summary>
        public void Initialize()
        {
            //Add callback functions for JavaScript.
            this.ChromiumFXController.GetOperator("Function").ConfigWebBrowser(ins =>
                {
                    ins.GlobalObject.AddFunction("SearchLyncContacts").Execute += SearchLyncContacts;
                    ins.GlobalObject.AddFunction("GetTargetContactName").Execute += GetTargetContactName;
                });

            this.ApplicationEnvironment.ApplicationParametersUpdated += (o, e) =>
                {
                    // A later update replaces an id that has not been read yet.
                    this._currentContactId = e.ContactId;
                };
        }

        private void SearchLyncContacts(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            // The default result is an empty script array, returned when no argument is passed or
            // when the search or conversion throws.
            CfrV8Value contacts = CfrV8Value.CreateArray(0);
            try
            {
                if (e.Arguments.Length != 0)
                {
                    // Only the first argument is used as the search text; any extra arguments are
                    // ignored.
                    string name = e.Arguments[0].StringValue;
                    IEnumerable<ContactWithPhoneNumbers> lyncContacts = this.ContactService.Search(name);

                    var contactsList = new List<Dictionary<string, string>>();
                    foreach (var contact in lyncContacts)
                    {
                        contactsList.Add(this.CreateContactDictionaryEntry(contact.Uri, contact.PhoneNumbers));
                    }

                    // On success the page gets a JSON string rather than a script array and must
                    // parse it; a search with no hits gives the string "[]".
                    contacts = CfrV8Value.CreateString(JsonConvert.SerializeObject(contactsList));
                }
            }
            catch (Exception ex)
            {
                Log.Error("Error occurs when sending lync contacts!", ex);
            }

            e.SetReturnValue(contacts);
        }

        private void GetTargetContactName(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(this._currentContactId))
                {
                    e.SetReturnValue(this.ContactService.GetDisplayName(this._currentContactId));
                }
                else
                {
                    // false tells the page that no target contact is pending, which it can tell
                    // apart from a name string.
                    e.SetReturnValue(false);
                }
            }
            catch (Exception ex)
            {
                Log.Error("Error occurs when getting target contact name!", ex);
                e.SetReturnValue(false);
            }
            finally
            {
                // Runs after a failure too, so a failed lookup also consumes the id.
                this._currentContactId = null;
            }
        }

        private Dictionary<string, string> CreateContactDictionaryEntry(string contactId, IDictionary<string, string> phoneNumbers)
        {
            var contact = new Dictionary<string, string>();
            // Phone number keys are copied first; if one of them is "firstName", "lastName" or
            // "uri", a later Add throws and the whole search returns the empty array.
            foreach (string key in phoneNumbers.Keys)
            {
                contact.Add(key, phoneNumbers[key]);
            }

            string firstName = this.ContactService.GetFirstName(contactId);
            string lastName = this.ContactService.GetLastName(contactId);

            if (string.IsNullOrWhiteSpace(firstName) && string.IsNullOrWhiteSpace(lastName))
            {
                // With no stored first or last name, the display name is split on single spaces:
                // "Ann Marie Lee" gives firstName Ann and lastName Lee, and "Ann" gives only
                // firstName; a trailing space leaves an empty last item, so "Ann " gives an empty
                // lastName.
                string[] items = this.ContactService.GetDisplayName(contactId).Split(" ".ToCharArray());
                if (items.Length == 1)
                {
                    contact.Add("firstName", items[0]);
                }
                else if (items.Length >= 2)
                {
                    contact.Add("firstName", items[0]);
                    contact.Add("lastName", items[items.Length - 1]);
                }
            }
            else
            {
                // Once either part is present, both are added as stored, so a missing part can
                // appear as null or blank.
                contact.Add("firstName", firstName);
                contact.Add("lastName", lastName);
            }

            contact.Add("uri", contactId);
            return contact;
        }
    }
}
