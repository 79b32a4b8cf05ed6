using System;
using System.Linq;
using System.Text;

namespace TelraRio.LyncIntegration.Core
{
    public class LyncNotSignedInException : Exception
    {
        string _message;
        /// <summary>
        /// The base constructor gets no message, so Message is the given text followed by the
        /// framework's default exception text.
        /// </summary>
        public override string Message
        {
            get
            {
                StringBuilder messageString = new StringBuilder();
                messageString.AppendLine(this._message);
                messageString.Append(base.Message);

                return messageString.ToString();
            }
        }

        public LyncNotSignedInException(string message) : base()
        {
            this._message = message;
        }
    }
}
