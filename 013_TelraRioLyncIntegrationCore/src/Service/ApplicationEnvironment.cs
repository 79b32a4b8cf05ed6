/*
 * Turns raw application parameters into a contact ID and an action type, and also keeps track of
 * the signed-in Lync user and reads app settings. Notify parses the parameter array with the two
 * helper methods and then raises ApplicationParametersUpdated for subscribers. Initialize has to
 * run after LyncProxy is assigned. It seeds LyncUserId and hooks the proxy's sign-in and sign-out
 * events so that the value stays current.
 */
namespace TelraRio.LyncIntegration.Core.Service
{
    using System;
    using System.Configuration;

    /// <summary>
    /// Implements the three interfaces on one object, so a single instance serves as the
    /// environment, the notification target and a named integration service.
    /// </summary>
    public class ApplicationEnvironment : IApplicationEnvironment, IApplicationParameterNotification, ILyncIntegrationService
    {
        private readonly ILogger Log = LogFactory.GetLogger();
        
        #region Constructor
        
        public ApplicationEnvironment()
        {
        }

        #endregion

        #region IApplicationEnvironment Implementation

        /// <summary>
        /// Set only from the proxy, in Initialize and its sign-in handler. The sign-out handler
        /// sets it back to null.
        /// </summary>
        public string LyncUserId { get; private set; }

        public ILyncProxy LyncProxy { get; set; }
        
        /// <summary>
        /// Reads straight from appSettings. A key that is not present comes back as null.
        /// </summary>
        public string GetConfiguration(string name)
        {
            return ConfigurationManager.AppSettings[name];
        }

        public event EventHandler<ApplicationParametersUpdatedEventArgs> ApplicationParametersUpdated;
        
        /// <summary>
        /// A null array is ignored without raising the event. When parsing fails, the exception is
        /// logged and rethrown, so subscribers never see a half-parsed update.
        /// </summary>
        public void Notify(string[] parameters)
        {
            try
            {
                if (parameters != null)
                {
                    // The contact ID is parsed first. A two-element array therefore passes this
                    // step and then fails in GetActionType.
                    string contactId = this.GetContactId(parameters);
                    string actionType = this.GetActionType(parameters);
                    if (this.ApplicationParametersUpdated != null)
                    {
                        this.ApplicationParametersUpdated(this, new ApplicationParametersUpdatedEventArgs(contactId, actionType));
                    }
                }
            }
            catch (Exception ex)
            {
                this.Log.Error("Error occurs when notifying application parameters.", ex);
                throw;
            }
        }
        
        #endregion

        #region ILyncIntegrationService Implementation

        public string Name
        {
            get
            {
                return "ApplicationEnvironment";
            }
        }
        
        public void Initialize()
        {
            if (this.LyncProxy.IsSignedIn)
            {
                this.LyncUserId = this.LyncProxy.SignedInLyncUser;
            }

            this.LyncProxy.UserSignIn += delegate(object o, EventArgs e)
                                             {
                                                 this.LyncUserId = this.LyncProxy.SignedInLyncUser;
                                             };

            this.LyncProxy.UserSignOut += delegate(object o, EventArgs e)
                                              {
                                                  this.LyncUserId = null;
                                              };
        }
        
        #endregion

        #region Helper Methods

        /// <summary>
        /// The action type is always the last element, and at least three elements are required.
        /// For example, with {"p0", "p1", "open"} the result is "open".
        /// </summary>
        private string GetActionType(string[] parameters)
        {
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters", "Parameters can not be null!");
            }

            if (parameters.Length >= 3)
            {
                return parameters[parameters.Length - 1];
            }
            else
            {
                throw new ArgumentException("Required parameter 'ActionType' is not available!", "parameters");
            }
        }

        /// <summary>
        /// Reads the second-to-last element and splits it on ':', which must give exactly two parts
        /// with a non-empty second part. For example, "x:abc;tag" gives "abc" and "x:abc&gt;" gives
        /// "abc". "a:b:c" is rejected because it splits into three parts.
        /// </summary>
        private string GetContactId(string[] parameters)
        {
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters", "Parameters can not be null!");
            }

            if (parameters.Length >= 2)
            {
                string[] tokens = parameters[parameters.Length - 2].Split(":".ToCharArray());
                if (tokens.Length == 2 && tokens[1].Length > 0)
                {
                    // Anything after the first ';' is dropped, and in that case no '>' trimming is
                    // done.
                    if (tokens[1].Contains(";"))
                    {
                        return tokens[1].Split(";".ToCharArray())[0];
                    }
                    else
                    {
                        // Trim removes '>' characters from both ends, not only the trailing one.
                        return tokens[1].Trim(">".ToCharArray());
                    }
                }
                else
                {
                    throw new ArgumentException("Format of required parameter 'ContactId' is invalid!", "parameters");
                }
            }
            else
            {
                throw new ArgumentException("Required parameter 'ContactId' is not available!", "parameters");
            }
        }
        
        #endregion

    }

    public class ApplicationParametersUpdatedEventArgs : EventArgs
    {
        public string ContactId { get; private set; }

        public string ActionType { get; private set; }

        public ApplicationParametersUpdatedEventArgs(string contactId, string actionType)
        {
            this.ContactId = contactId;
            this.ActionType = actionType;
        }
    }
}
