/*
 * Holds the meeting details that IZoomService Login and ScheduleMeeting take: topic, start type,
 * join-before-host and password options, join URL, meeting number and message, along with the user
 * name, extension and access token.
 */
using System;

namespace TelraRio.LyncIntegration.Core.Service
{
    public class MeetingInfo
    {
        public String Topic { get; set; }

        public Boolean JoinBeforeHost { get; set; }

        public String StartType { get; set; }

        public Boolean RequirePassword { get; set; }

        public String Password { get; set; }

        public String JoinURL { get; set; }

        public String MeetingNumber { get; set; }

        public String Message { get; set; }

        public String Username { get; set; }

        public String Extension { get; set; }

        public String AccessToken { get; set; }
    }
}
