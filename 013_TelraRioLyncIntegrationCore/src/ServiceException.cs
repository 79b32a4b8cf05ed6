using System;
using System.Linq;
using System.Text;

namespace TelraRio.LyncIntegration.Core
{
    /// <summary>
    /// Message is the base message, then "ContactId: " and the id. With the one-argument
    /// constructor the base message is null, so the framework's default text comes first.
    /// </summary>
    public class InvalidContactException : Exception
    {
        public string ContactId { get; private set; }

        public override string Message
        {
            get
            {
                StringBuilder messageString = new StringBuilder();
                messageString.AppendLine(base.Message);
                messageString.Append("ContactId: ");
                messageString.AppendLine(this.ContactId);

                return messageString.ToString();
            }
        }

        public InvalidContactException(string contactId)
            : this(contactId, null, null)
        {
        }

        public InvalidContactException(string contactId, string message)
            : this(contactId, message, null)
        {
        }
        public InvalidContactException(string contactId, string message, Exception innerException)
            : base(message, innerException)
        {
            this.ContactId = contactId;
        }
    }

    /// <summary>
    /// Same layout as InvalidContactException, with the service name in place of the contact id.
    /// </summary>
    public class ServiceInternalException : Exception
    {
        public string ServiceName { get; private set; }

        public override string Message
        {
            get
            {
                StringBuilder messageString = new StringBuilder();
                messageString.AppendLine(base.Message);
                messageString.Append("Service Name: ");
                messageString.AppendLine(this.ServiceName);

                return messageString.ToString();
            }
        }

        public ServiceInternalException(string serviceName)
            : this(serviceName, null)
        {
        }

        public ServiceInternalException(string serviceName, string message)
            : this(serviceName, message, null)
        {

        }

        public ServiceInternalException(string serviceName, string message, Exception innerException)
            : base(message, innerException)
        {
            this.ServiceName = serviceName;
        }
    }
}
