/*
 * Adds SampleFirst, which passes one value and then drops later values until sampleDuration has
 * passed since that value.
 */
using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;

namespace Miner.Utils
{
    public static class ObservableExtensions
    {
        public static IObservable<T> SampleFirst<T>(this IObservable<T> source, TimeSpan sampleDuration, IScheduler scheduler = null)
        {
            scheduler = scheduler ?? Scheduler.Default;
            // Each window takes only its first value and closes when that value re-emerges from
            // Delay, after which the next window opens.
            return source
                .Publish(ps => ps
                    .Window(() => ps.Delay(sampleDuration, scheduler))
                    .SelectMany(x => x.Take(1)));
        }
    }

}
