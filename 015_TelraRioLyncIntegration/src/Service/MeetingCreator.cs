/*
 * Adds two JavaScript functions to the browser. CreateMeeting takes one object from the page and
 * builds a MeetingInfo from its fields. It logs in to ZoomService, schedules, logs out, composes
 * the invitation text, then launches the meeting client with the join URL. It hands the page a
 * JSON string with showClipboard, caption and content. CheckMeetingInstalled reports whether the
 * registry key named by the "rcwinmeeting" setting yields an executable path.
 */
using System;
using Chromium;
using Chromium.Remote;
using Chromium.WebBrowser;
using TelraRio.LyncIntegration.Core;
using System.Diagnostics;
using Microsoft.Win32;
using TelraRio.LyncIntegration.Core.Service;
using Newtonsoft.Json;
using System.Text;

namespace TelraRio.LyncIntegration.Service
{
    public class MeetingCreator : ILyncIntegrationService
    {
        private static readonly ILogger Log = LogFactory.GetLogger();

        public IChromiumFXController ChromiumFXController { get; set; }
        public IZoomService ZoomService { get; set; }
        public IAccountService AccountService { get; set; }
        public IApplicationEnvironment ApplicationEnvironment { get; set; }
        public string Name => nameof(MeetingCreator);

        public void Initialize()
        {

            this.ChromiumFXController.GetOperator("Function").ConfigWebBrowser(ins =>
            {
                ins.GlobalObject.AddFunction("CreateMeeting").Execute +=
                    (o, e) =>
                    {
                        // Any other argument count leaves the call without a return value.
                        if (e.Arguments.Length == 1)
                        {
                            var meetingRawInfo = e.Arguments[0];
                            try
                            {
                                var meetingInfo = ScheduleMeeting(meetingRawInfo);
                                // False means no executable path was found. The caption then
                                // reports an error, but content still carries the invitation, and
                                // showClipboard is true so the user can copy it.
                                if (!StartMeeting(meetingInfo.JoinURL))
                                {
                                    var errorObj = new { showClipboard = true, caption = Properties.Resources.Error_Start_Meeting, content = meetingInfo.Message };
                                    var errorInfo = JsonConvert.SerializeObject(errorObj);
                                    e.SetReturnValue(errorInfo);
                                }
                                else
                                {
                                    var successObj = new { showClipboard = false, caption = Properties.Resources.Caption_Label_MeetingScheduled1, content = meetingInfo.Message };
                                    var successInfo = JsonConvert.SerializeObject(successObj);
                                    e.SetReturnValue(successInfo);
                                }
                            }
                            catch (Exception ex)
                            {
                                // Any failure while reading fields, scheduling or composing ends
                                // here. The page gets the scheduling error caption with empty
                                // content.
                                Log.Error("Error occurs when scheduling meeting!", ex);
                                var errorObj = new { showClipboard = true, caption = Properties.Resources.Error_Schedule_Meeting, content = "" };
                                var errorInfo = JsonConvert.SerializeObject(errorObj);
                                e.SetReturnValue(errorInfo);
                            }
                        }
                    };
                ins.GlobalObject.AddFunction("CheckMeetingInstalled").Execute +=
                    (o, e) =>
                    {
                        // Uses the same registry lookup as StartMeeting, so true here means the
                        // launch path will be found.
                        if (GetMeetingExecutablePath() == null)
                        {
                            e.SetReturnValue(false);
                        }
                        else
                        {
                            e.SetReturnValue(true);
                        }
                    };
            });
        }

        private MeetingInfo ScheduleMeeting(CfrV8Value meetingRawInfo)
        {
            // Reading fields and scheduling come before anything is launched, so a throw here
            // means no client process is started.
            var meetingInfo = GenerateMeetingInfoFromRawInfo(meetingRawInfo);
            var user = AccountService.GetAccountInfo();
            // Order matters: log in, schedule, then log out. Scheduling fills JoinURL and
            // MeetingNumber, which the invitation text uses. If scheduling throws, Logout still
            // runs.
            var token = ZoomService.Login(meetingInfo);
            try
            {
                ZoomService.ScheduleMeeting(meetingInfo, token);
            }
            finally
            {
                ZoomService.Logout(token);
            }

            GenerateMeetingInfoMessage(user.Name, meetingInfo);

            return meetingInfo;
        }

        /// <summary>
        /// Reads the keys username, extension, accesstoken, topic, meetingType, password and
        /// enableJoinBeforeHost from the page object.
        /// </summary>
        private MeetingInfo GenerateMeetingInfoFromRawInfo(CfrV8Value meetingRawInfo)
        {
            var meetingInfo = new MeetingInfo
            {
                Username = meetingRawInfo.GetValue("username").StringValue,
                Extension = meetingRawInfo.GetValue("extension").StringValue,
                AccessToken = meetingRawInfo.GetValue("accesstoken").StringValue,
                Topic = meetingRawInfo.GetValue("topic").StringValue,
                StartType = meetingRawInfo.GetValue("meetingType").StringValue
            };
            var password = meetingRawInfo.GetValue("password").StringValue;
            // A blank or whitespace password turns RequirePassword off, but the raw value is still
            // copied into Password.
            meetingInfo.RequirePassword = !string.IsNullOrWhiteSpace(password);
            meetingInfo.Password = password;
            meetingInfo.JoinBeforeHost = meetingRawInfo.GetValue("enableJoinBeforeHost").BoolValue;
            return meetingInfo;
        }

        /// <summary>
        /// Stores the result in meetingInfo.Message instead of returning it. The last line is
        /// appended without a trailing newline.
        /// </summary>
        private void GenerateMeetingInfoMessage(string hostName, MeetingInfo meetingInfo)
        {
            var messageBuilder = new StringBuilder();
            messageBuilder.AppendLine("Hello,");
            messageBuilder.Append(hostName);
            messageBuilder.AppendLine("'s inviting you to a scheduled Syrafen Business Connect meeting.");
            messageBuilder.AppendLine();
            messageBuilder.Append("Topic: ");
            messageBuilder.AppendLine(meetingInfo.Topic);
            messageBuilder.Append("Join from PC, Mac, iOS or Android: ");
            messageBuilder.AppendLine(meetingInfo.JoinURL);
            messageBuilder.AppendLine("Or join by phone:");
            messageBuilder.AppendLine("Dial: ");
            messageBuilder.AppendLine("306-555-0100 Saskatoon, SK");
            messageBuilder.AppendLine("431-555-0101 Winnipeg, MB");
            messageBuilder.AppendLine("438-555-0102 Montreal, QC");
            messageBuilder.AppendLine("581-555-0103 Quebec, QC");
            messageBuilder.AppendLine("587-555-0104 Calgary, AB");
            messageBuilder.AppendLine("587-555-0105 Edmonton, AB");
            messageBuilder.AppendLine("604-555-0106 Vancouver, BC");
            messageBuilder.AppendLine("613-555-0107 Ottawa, ON");
            messageBuilder.AppendLine("647-555-0108 Toronto, ON");
            messageBuilder.AppendLine("709-555-0109 St John's, NL");
            messageBuilder.AppendLine("902-555-0110 Halifax, NS");

            messageBuilder.Append("Meeting ID: ");
            // MeetingNumber is only filled by ScheduleMeeting, so this text needs scheduling to
            // have run first.
            messageBuilder.AppendLine(meetingInfo.MeetingNumber);
            messageBuilder.Append("International numbers available: https://meetings.conferencing.example/teleconference");
            meetingInfo.Message = messageBuilder.ToString();
        }

        /// <summary>
        /// True only means a process was started, not that the meeting opened. A registry value
        /// like C:\m\app.exe "--url=%1" loses its placeholder and becomes C:\m\app.exe.
        /// </summary>
        private bool StartMeeting(string url)
        {
            var exePath = GetMeetingExecutablePath();
            if (exePath != null)
            {
                Process.Start(new ProcessStartInfo
                {
                    FileName = exePath.Replace("\"--url=%1\"", "").Trim(),
                    Arguments = "--url=\"" + url?.Replace("\"", "") + "\""
                });
                return true;
            }
            return false;
        }

        private string GetMeetingExecutablePath()
        {
            // Reads the key's default value (empty name); a missing key or value yields null,
            // which both callers treat as not installed.
            var path = Registry.GetValue(ApplicationEnvironment.GetConfiguration("rcwinmeeting"), "", null);
            return path?.ToString();
        }
    }
}
