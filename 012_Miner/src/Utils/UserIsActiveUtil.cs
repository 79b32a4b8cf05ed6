/*
 * Decides which mining mode applies now by comparing the system idle time with the configured
 * timeout. A user idle for less than the timeout counts as active and gets the configured mode;
 * otherwise full mode is used.
 */
using Miner.Model.Models.Mining.Data;
using NLog;
using System;
using System.Collections.Generic;

namespace Miner.Utils
{
    class UserIsActiveUtil
    {
        static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        public static List<TimeSpan> TimeoutChoices { get => timeoutChoices; }

        /// <summary>
        /// The first entry of the list, five minutes.
        /// </summary>
        public static TimeSpan DefaultTimeoutChoice { get => timeoutChoices[0]; }

        public static bool UserIsActive
        {
            get
            {
                var idleTime = IdleTimeUtil.GetIdleTime();
                return idleTime < SettingsStorage.Instance.LightModeTimeout;
            }
        }

        public static WhenUserIsActiveMode ModeToUseNow
        {
            get
            {
                if (UserIsActive)
                {
                    return SettingsStorage.Instance.WhenUserIsActiveMode;
                }
                else
                {
                    return WhenUserIsActiveMode.FullMode;
                }
            }
        }


        /// <summary>
        /// With TimeSpan.MaxValue the idle time can never reach the timeout, so the user always
        /// counts as active.
        /// </summary>
        static readonly List<TimeSpan> timeoutChoices = new List<TimeSpan>()
        {
            new TimeSpan(0, 5, 0),
            new TimeSpan(0, 15, 0),
            new TimeSpan(1, 0, 0),
            new TimeSpan(3, 0, 0),
            TimeSpan.MaxValue,
        };
    }
}
