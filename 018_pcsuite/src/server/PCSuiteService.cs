/*
 * Implements the service operations. Each one creates its own Outlook or Tunnel object and turns
 * the outcome into a response object instead of letting exceptions escape. Contact operations
 * return OutlookResponse with OK and Error set. StartTunnel returns a status code and a
 * description.
 */
using System.Linq;
using pcsuite.tunnel;
using System;
using pcsuite.contacts;
using System.ServiceModel.Web;
using System.Configuration;

namespace pcsuite.server
{
    public class PCSuiteService : IPCSuiteService
    {
        /// <summary>
        /// Returns the fixed code OUTLOOK_NOT_INSTALLED when Outlook is missing. Any other failure
        /// returns OK false with the full exception text in Error.
        /// </summary>
        public OutlookResponse ExportContacts()
        {
            if (!Outlook.IsInstalled())
            {
                return new OutlookResponse()
                {
                    OK = false,
                    Error = "OUTLOOK_NOT_INSTALLED",
                };
            }

            try
            {
                Outlook outlookController = new Outlook();

                return new OutlookResponse()
                {
                    OK = true,
                    Contacts = outlookController.GetContacts().ToArray()
                };
            }
            catch (Exception ex)
            {
                return new OutlookResponse()
                {
                    OK = false,
                    Error = ex.ToString()
                };
            }
        }

        public OutlookResponse ImportContactsOp(contacts.Contact[] contacts)
        {
            WebOperationContext.Current.OutgoingResponse.Headers.Add("Access-Control-Allow-Methods", "POST");
            return null;
        }

        public OutlookResponse MergeContactsOp(contacts.Contact[] contacts)
        {
            WebOperationContext.Current.OutgoingResponse.Headers.Add("Access-Control-Allow-Methods", "POST");
            return null;
        }

        /// <summary>
        /// Passes the received contacts to Outlook.SetContacts. Unlike ExportContacts, it does not
        /// check first that Outlook is installed, so that case shows up as a caught exception.
        /// </summary>
        public OutlookResponse ImportContacts(contacts.Contact[] contacts)
        {
            try
            {
                Outlook outlookController = new Outlook();
                outlookController.SetContacts(contacts);

                return new OutlookResponse()
                {
                    OK = true
                };
            }
            catch (Exception ex)
            {
                return new OutlookResponse()
                {
                    OK = false,
                    Error = ex.ToString()
                };
            }
        }

        /// <summary>
        /// Follows the same pattern as ImportContacts but calls Outlook.MergeContacts. Any
        /// exception becomes OK false with its text.
        /// </summary>
        public OutlookResponse MergeContacts(contacts.Contact[] contacts)
        {
            try
            {
                Outlook outlookController = new Outlook();
                outlookController.MergeContacts(contacts);

                return new OutlookResponse()
                {
                    OK = true
                };
            }
            catch (Exception ex)
            {
                return new OutlookResponse()
                {
                    OK = false,
                    Error = ex.ToString()
                };
            }
        }

        /// <summary>
        /// Returns StatusCode "0" with "OK" on success. A TunnelException gives StatusCode "1" with
        /// the exception's Code. Ports come from AdbLocalPort and AdbRemotePort, and int.Parse
        /// throws for a missing or non-numeric value, which is not caught here.
        /// </summary>
        public TunnelResponse StartTunnel()
        {
            Tunnel tunnel = new Tunnel();

            try
            {
                tunnel.Open(
                    int.Parse(ConfigurationManager.AppSettings.Get("AdbLocalPort")),
                    int.Parse(ConfigurationManager.AppSettings.Get("AdbRemotePort"))
                );

                return new TunnelResponse()
                {
                    StatusCode = "0",
                    StatusDescription = "OK",
                };
            }
            catch (TunnelException ex)
            {
                return new TunnelResponse()
                {
                    StatusCode = "1",
                    StatusDescription = ex.Code,
                };
            }
        }
    }
}
