using System;
using GoogleAnalyticsTracker.Core.TrackerParameters;
using GoogleAnalyticsTracker.Core.TrackerParameters.Interface;

namespace MiraTec.ResourceHandler.PubDistrib.Stats
{
    /// <summary>
    /// Event hit parameters for GoogleAnalyticsTracker. The first BeaconAttribute argument is the
    /// Measurement Protocol key (ec, ea, el, ev).
    /// </summary>
    public class JDPEventTracking :
    GeneralParameters,
    IEventTrackingParameters,
    IAppTrackingParameters
    {
        /// <summary>
        /// Fixed to Event, so every hit built from this type is an event hit.
        /// </summary>
        public override HitType HitType
        {
            get
            {
                return HitType.Event;
            }
        }

        /// <summary>
        /// Specifies the event category.
        /// </summary>
        [BeaconAttribute("ec", true, false)]
        public String Category { get; set; }

        /// <summary>
        /// Specifies the event action.
        /// </summary>
        [BeaconAttribute("ea", true, false)]
        public String Action { get; set; }

        /// <summary>
        /// Specifies the event label.
        /// </summary>
        [BeaconAttribute("el", false, false)]
        public String Label { get; set; }

        /// <summary>
        /// Specifies the event value.
        /// </summary>
        [BeaconAttribute("ev", true, false)]
        public long Value { get; set; }

        ///////// Optional for App tracking

        [BeaconAttribute("an", false, false)]
        public String ApplicationName { get; set; }

        /// <summary>
        /// App-tracking fields use the Measurement Protocol keys an, aid, av and aiid. Value is a
        /// non-nullable long and defaults to 0.
        /// </summary>
        [BeaconAttribute("aid", false, false)]
        public String ApplicationId { get; set; }

        [BeaconAttribute("av", false, false)]
        public String ApplicationVersion { get; set; }

        [BeaconAttribute("aiid", false, false)]
        public String ApplicationInstallerId { get; set; }


    }
}
