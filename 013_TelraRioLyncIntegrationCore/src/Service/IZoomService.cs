/*
 * Declares login from meeting details that returns a string, plus meeting scheduling and logout,
 * both of which take a zpk string.
 */
using System;

namespace TelraRio.LyncIntegration.Core.Service
{
    public interface IZoomService
    {
        String Login(MeetingInfo meetingInfo);

        void ScheduleMeeting(MeetingInfo meetingInfo, String zpk);

        void Logout(String zpk);
    }
}
