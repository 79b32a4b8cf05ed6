/*
 * State model for the paused state. BeInState starts the pause and awaits a completion source.
 * That source completes when a countdown reaches zero or the user becomes inactive, and it is
 * cancelled by LeaveState. An indefinite pause ends only through LeaveState. Timer ticks are
 * delivered on the synchronization context that is current when the pause starts.
 */
using Miner.Models;
using Miner.Models.Base;
using Miner.Utils;
using System;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Miner.Models
{
    public class PausedModel : BindableBase, IStateModel
    {
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Replaced on every BeInState call, so the tick handlers always complete the most recent
        /// pause.
        /// </summary>
        private TaskCompletionSource<object> pauseCompletionSource;

        private TimeSpan? timeLeft;

        /// <summary>
        /// Null means there is no countdown, which is the case for indefinite and activity-based
        /// pauses.
        /// </summary>
        public TimeSpan? TimeLeft
        {
            get => timeLeft;
            set => SetProperty(ref timeLeft, value);
        }

        public async Task BeInState(IState state)
        {
            var ps = (PausedState) state;
            pauseCompletionSource = new TaskCompletionSource<object>();
            Pause(ps.PauseType, ps.Delay);
            // Returns normally when the pause ends by itself and throws a cancellation exception
            // when LeaveState cancels it.
            await pauseCompletionSource.Task;
        }

        public async Task LeaveState()
        {
            // Disposing the timers first stops later ticks from completing a source that has
            // already been cancelled.
            Clear();
            pauseCompletionSource?.TrySetCanceled();
        }

        private void Pause(PauseType pauseType, TimeSpan delay)
        {
            // Disposes the timers of any earlier pause so they do not keep running alongside the
            // new one.
            Clear();

            if (pauseType == PauseType.Definite)
            {
                TimeLeft = delay;
                // The first tick, after one second, carries 0. With a 3-second delay, TimeLeft
                // reads 3, 2, 1 and 0 on the ticks at seconds 1 to 4, and the pause ends on the
                // fourth tick.
                timeLeftSubscription = Observable
                    .Interval(TimeSpan.FromSeconds(1))
                    .ObserveOn(SynchronizationContext.Current)
                    .Subscribe(secondsElapsed => OnTimeLeft(delay, secondsElapsed));
            }

            if (pauseType == PauseType.Indefinite)
            {
                TimeLeft = null;
            }

            if (pauseType == PauseType.WhileUserIsActive)
            {
                TimeLeft = null;

                // The delay is not used by this mode; activity is polled once per second.
                checkIfUserStillActiveSubscription = Observable
                    .Interval(TimeSpan.FromSeconds(1))
                    .ObserveOn(SynchronizationContext.Current)
                    .Subscribe(secondsElapsed => OnCheckUserStillActove(delay, secondsElapsed));
            }
        }

        private void OnTimeLeft(TimeSpan delay, long secondsElapsed)
        {
            TimeLeft = delay.Subtract(TimeSpan.FromSeconds(secondsElapsed));
            if (TimeLeft.Value.TotalSeconds <= 0)
            {
                Clear();
                // Clearing before SetResult stops later ticks, because a second SetResult on the
                // same source would throw.
                pauseCompletionSource.SetResult(null);
            }
        }

        private void OnCheckUserStillActove(TimeSpan delay, long secondsElapsed)
        {
            // Ends the pause on the first tick at which the user is no longer active.
            if (!UserIsActiveUtil.UserIsActive)
            {
                Clear();
                pauseCompletionSource.SetResult(null);
            }
        }

        private void Clear()
        {
            timeLeftSubscription?.Dispose();
            checkIfUserStillActiveSubscription?.Dispose();
        }

        IDisposable timeLeftSubscription;
        IDisposable checkIfUserStillActiveSubscription;
    }
}
