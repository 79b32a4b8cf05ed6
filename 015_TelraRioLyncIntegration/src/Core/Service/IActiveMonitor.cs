using System;

namespace TelraRio.LyncIntegration.Core.Service
{
    /// <summary>
    /// Monitor interface.
    /// </summary>
    public interface IActiveMonitor
    {
        /// <summary>
        /// Call status is updated.
        /// </summary>
        event System.EventHandler<OnCallStatusUpdatedEventArgs> OnCallStatusUpdated;

        /// <summary>
        /// New call event.
        /// </summary>
        event EventHandler NewCallArrived;

        /// <summary>
        /// Called when a new text message is updated.
        /// </summary>
        event EventHandler<NewTextMessageUpdatedEventArgs> NewTextMessageUpdated;
    }
}
