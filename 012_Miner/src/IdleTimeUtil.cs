/*
 * Measures time since the last keyboard or mouse input through a Win32 call, and turns it into a
 * yes or no for activity and a stream that reports changes.
 */
using System;
using System.Reactive.Linq;
using System.Runtime.InteropServices;

namespace Miner {
	/// <summary>
	/// Idle time definition. All logic is taken from here: 
	/// https://stackoverflow.com/a/1236635.
	/// </summary>
	public class IdleTimeUtil
	{
		[DllImport("User32.dll")]
		static extern bool GetLastInputInfo(ref LASTINPUTINFO plii);

		/// <returns> Time elapsed since the last user input. </returns>
		public static TimeSpan GetIdleTime()
		{
			LASTINPUTINFO info = new LASTINPUTINFO();
			// The API requires cbSize to be set to the structure size before the call.
			info.cbSize = (uint) Marshal.SizeOf(info);
			GetLastInputInfo(ref info);
			// Both tick values are taken as uint, so the subtraction stays correct across
			// tick-counter wraparound; e.g. 5000 minus 2000 gives 3000 ms idle.
			var idleTick = (uint)Environment.TickCount - info.dwTime;
			var timeSpan = TimeSpan.FromMilliseconds(idleTick);
			return timeSpan;
		}
		
		/// <summary>
		/// Strict comparison: idle time equal to the timeout counts as inactive.
		/// </summary>
		public static bool UserIsActive(TimeSpan inactivityTimeout) => GetIdleTime() < inactivityTimeout;

		/// <summary>
		/// Polls every second on a background scheduler and emits only when the result flips; the
		/// first value arrives after one second.
		/// </summary>
		public static IObservable<bool> WhenUserIsActiveChanged(TimeSpan inactivityTimeout) =>
			Observable.Interval(TimeSpan.FromSeconds(1)).Select((_) => UserIsActive(inactivityTimeout))
				.DistinctUntilChanged();
	}
}
