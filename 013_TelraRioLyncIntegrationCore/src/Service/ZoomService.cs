/*
 * Talks to a remote meeting service over HTTP at a base URL taken from configuration. Initialize
 * must run first, because it loads that base URL. Login then returns a zpk token, ScheduleMeeting
 * uses the token to create a meeting and copies the join details into the caller's MeetingInfo,
 * and Logout sends the token back. Each request is a POST to the base URL plus an action name and
 * an escaped query string. The JSON reply is read dynamically, and Login and ScheduleMeeting throw
 * ZoomServiceErrorException when it has no result.
 */
namespace TelraRio.LyncIntegration.Core.Service
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Text;
    using System.Linq;
    using Newtonsoft.Json;

    public class ZoomService : IZoomService, ILyncIntegrationService
    {
        /// <summary>
        /// The action name is appended with no separator added, so the configured value must
        /// already end with whatever comes before "login", "schedule" or "logout". The field stays
        /// null until Initialize runs.
        /// </summary>
        private string ZOOM_BASE_URL;

        public ZoomService()
        {
        }

        public IApplicationEnvironment ApplicationEnvironment { get; set; }


        /// <summary>
        /// Sends the user's credentials as query parameters and returns the zpk token that
        /// ScheduleMeeting and Logout expect.
        /// </summary>
        public string Login(MeetingInfo meetingInfo)
        {
            Dictionary<string, string> queries = new Dictionary<string, string>();
            queries.Add("country", "US");
            queries.Add("username", meetingInfo.Username);
            queries.Add("extension", meetingInfo.Extension);
            queries.Add("accesstoken", meetingInfo.AccessToken);
            queries.Add("snstype", "98");
            string resStr = CreateRequestQueryString(queries);

            var request = (HttpWebRequest)WebRequest.Create(ZOOM_BASE_URL + "login" + resStr);
            request.Method = "Post";
            request.Accept = "application/json, text/plain, */*";
            using (WebResponse response = request.GetResponse())
            {
                using (var reader = new StreamReader(response.GetResponseStream()))
                {
                    dynamic jValue = JsonConvert.DeserializeObject(reader.ReadToEnd());
                    if (jValue != null && jValue.result != null)
                    {
                        return jValue.result.zpk;
                    }
                    else
                    {
                        // A missing result is treated as failure even on an HTTP success; without
                        // an errorMessage the exception carries the fixed message.
                        throw new ZoomServiceErrorException(jValue == null ? null : (string)jValue.errorMessage);
                    }
                }
            }
        }

        public void ScheduleMeeting(MeetingInfo meetingInfo, string zpk)
        {
            Dictionary<string, string> queries = new Dictionary<string, string>();
            queries.Add("topic", meetingInfo.Topic);
            // bool.ToString yields "True" or "False", capitalised, and that text is what the
            // service receives.
            queries.Add("option_jbh", meetingInfo.JoinBeforeHost.ToString());
            queries.Add("option_start_type", meetingInfo.StartType);
            // When no password is required the key is left out of the query entirely, rather than
            // sent empty.
            if (meetingInfo.RequirePassword) queries.Add("password", meetingInfo.Password);
            queries.Add("zpk", zpk);
            string resStr = CreateRequestQueryString(queries);
        
            var request = (HttpWebRequest)WebRequest.Create(ZOOM_BASE_URL + "schedule" + resStr);
            request.Method = "Post";
            request.Accept = "application/json, text/plain, */*";
            using (WebResponse response = request.GetResponse())
            {
                using (var reader = new StreamReader(response.GetResponseStream()))
                {
                    dynamic jValue = JsonConvert.DeserializeObject(reader.ReadToEnd());
                    if (jValue == null || jValue.result == null)
                    {
                        throw new ZoomServiceErrorException(jValue == null ? null : (string)jValue.errorMessage);
                    }
                    else
                    {
                        // Results are written into the caller's MeetingInfo instead of being
                        // returned; the reply's email field ends up in Message.
                        meetingInfo.JoinURL = jValue.result.joinUrl;
                        meetingInfo.MeetingNumber = jValue.result.number;
                        meetingInfo.Message = jValue.result.email;
                    }
                }
            }
        }

        public void Logout(string zpk)
        {
            var request = (HttpWebRequest)WebRequest.Create(ZOOM_BASE_URL + "logout" + "?zpk=" + zpk);
            request.Method = "Post";
            request.Accept = "application/json, text/plain, */*";
            using (WebResponse response = request.GetResponse())
            {
                using (var reader = new StreamReader(response.GetResponseStream()))
                {
                    // The reply is parsed but never inspected, so unlike the other calls a missing
                    // result does not throw; only HTTP or parse failures surface.
                    dynamic jValue = JsonConvert.DeserializeObject(reader.ReadToEnd());
                }
            }
        }

        public string Name
        {
            get { return "ZoomService"; }
        }

        public void Initialize()
        {
            // Until this runs, every request URL starts without a base and cannot reach the
            // service.
            ZOOM_BASE_URL = this.ApplicationEnvironment.GetConfiguration("ZOOM_BASE_URL");
        }

        /// <summary>
        /// Create the Query string at the end of Http request url.
        /// </summary>
        /// <param name="queries">A dictionary of key/value query parameters.</param>
        /// <returns>The query string at the end of Http request url.</returns>
        private string CreateRequestQueryString(Dictionary<string, string> queries)
        {
            // For {"a": "x y", "b": null} this builds "?a=x%20y&b=": a null value leaves only
            // "key=", and an empty dictionary gives just "?".
            StringBuilder sb = new StringBuilder();
            sb.Append("?");
            List<string> queryKeys = queries.Keys.ToList();
            foreach (string key in queryKeys)
            {
                sb.Append(key);
                sb.Append("=");
                sb.Append(queries[key] == null ? null : Uri.EscapeDataString(queries[key]));
                // "&" goes between pairs but not after the last one. Dictionary keys are unique,
                // so IndexOf finds each key's own position.
                if (queryKeys.IndexOf(key) != queryKeys.Count - 1)
                {
                    sb.Append("&");
                }
            }
            return sb.ToString();
        }
    }
}
