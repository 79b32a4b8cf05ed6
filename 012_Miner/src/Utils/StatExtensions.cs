/*
 * Adds a Median extension for sequences of doubles.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace Miner.Utils
{
    public static class StatExtensions
    {
        /// <summary>
        /// Median value of a collection of doubles.
        /// </summary>
        public static double Median(this IEnumerable<double> items)
        {
            if (items == null) throw new ArgumentNullException();
            if (items.Count() == 0) throw new InvalidOperationException("Collection must not be empty.");

            if (items.Count() % 2 == 1)
            {
                return items.OrderBy(x => x).ElementAt((items.Count() - 1) / 2);
            }
            else
            {
                // For even counts, (n-1)/2 points at the lower middle; for example, 4 items skip 1
                // and average the 2nd and 3rd. The sequence is enumerated several times, so it
                // must yield the same items on each pass.
                return items.OrderBy(x => x).Skip((items.Count() - 1) / 2).Take(2).Average();
            }
        }
    }
}
