/*
 * Times one named action and keeps named integer counters, logging each step through log4net.
 * DateTime.MinValue marks a time not yet taken, and Start, Split and End move the object between
 * not started, running and ended. Start records the start and clears any split. Split logs the
 * elapsed times and moves the split mark. End stamps the end time but leaves the start in place.
 * Counters are reached through CounterItems, whose lookup creates a missing counter.
 */
using System;

using log4net;
using log4net.Config;

namespace PelteLin.NET
{
	public class CountHelper
	{
		public string Id = "";
		/// <summary>
		/// MinValue means never started; End does not clear it, so after End the start stays set
		/// and GetDuration keeps returning the fixed span.
		/// </summary>
		protected DateTime startTime = DateTime.MinValue;
		protected DateTime lastSplitTime = DateTime.MinValue;
		protected string lastSplitTimeInfo = "";
		protected string actioninfo = "";
		protected DateTime endTime = DateTime.MinValue;
		protected int itemsToIgnore = 0;
		protected int itemsToUpdate = 0;
		protected int itemsToCreate = 0;
		protected int itemsToDelete = 0;
		protected CounterItems counteritems = new CounterItems();

		private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		public CountHelper(string helperid)
		{
			this.Id = helperid;
			log.Debug("CountHelper " + this.Id + " was created.");
		}

		public void Start(string infotext)
		{
			// A start that is still set, whether running or already ended, makes Start call End
			// first, which logs a duration before the fields are reset.
			if (this.startTime != DateTime.MinValue) { log.Debug("Time measurement of CountHelper " + this.Id + " already running. Ending..."); this.End(); }
			this.actioninfo = infotext;
			this.endTime = DateTime.MinValue;
			this.startTime = DateTime.Now;
			// Clearing the split mark makes the next GetDurationSinceLastSplit measure from the
			// new start.
			this.lastSplitTime = DateTime.MinValue;
			this.lastSplitTimeInfo = "";
			log.Debug("Time measurement of CountHelper " + this.Id + " started for '" + this.actioninfo + "'...");
		}
		public void Split(string infotext)
		{
			if (this.startTime != DateTime.MinValue)
			{
				// Both durations are read before lastSplitTime moves, so "since split" covers the
				// interval ending at this split; for the first split it measures from the start.
				log.Debug("Time measurement of CountHelper " + this.Id + " - Split time '" + infotext + "' for '" + this.actioninfo + "': " + this.GetDuration() + " since start, " + this.GetDurationSinceLastSplit() + " since split '" + this.lastSplitTimeInfo + "'");
				this.lastSplitTime = DateTime.Now;
				this.lastSplitTimeInfo = infotext;
			}
			else { log.Warn("Time measurement of CountHelper " + this.Id + " not started yet!"); }
		}
		public void End()
		{
			if (this.startTime != DateTime.MinValue)
			{
				log.Debug("Time measurement of CountHelper " + this.Id + " ended for '" + this.actioninfo + "' after " + this.GetDuration() + ".");
				this.lastSplitTime = DateTime.MinValue;
				// Setting endTime freezes GetDuration at end minus start and makes
				// GetDurationSinceLastSplit return zero.
				this.endTime = DateTime.Now;
				this.lastSplitTimeInfo = "";
			}
			else { log.Warn("Time measurement of CountHelper " + this.Id + " not started yet!"); }
		}

		public DateTime GetStart() { return this.startTime; }
		public DateTime GetEnd() { return this.endTime; }
		public TimeSpan GetDurationSinceLastSplit()
		{
			TimeSpan dur = TimeSpan.Zero;
			// Non-zero only while running. Example: start 10:00:00, split 10:00:04, read 10:00:10
			// gives 6 s; with no split it gives 10 s.
			if (this.endTime == DateTime.MinValue && this.startTime != DateTime.MinValue)
			{
				if (this.lastSplitTime == DateTime.MinValue) { dur = DateTime.Now - this.startTime; }
				else { dur = DateTime.Now - this.lastSplitTime; }
			}
			else { dur = TimeSpan.Zero; }
			return dur;
		}
		public TimeSpan GetDuration()
		{
			TimeSpan dur = TimeSpan.Zero;
			// Only the running case reads the clock. Start 10:00:00 and end 10:00:05 give 5 s, and
			// an end without a start gives zero.
			if (this.endTime == DateTime.MinValue && this.startTime == DateTime.MinValue) { dur = TimeSpan.Zero; }
			else if (this.endTime == DateTime.MinValue && this.startTime != DateTime.MinValue) { dur = DateTime.Now - this.startTime; }
			else if (this.endTime != DateTime.MinValue && this.startTime == DateTime.MinValue) { dur = TimeSpan.Zero; }
			else { dur = this.endTime - this.startTime; }
			return dur;
		}

		public void SetCounter(string counterid, int val)
		{
			// The indexer matches ids ignoring case and adds a new item on a miss, so setting,
			// incrementing or reading an unknown counter creates it.
			CounterItem ci = this.counteritems[counterid];
			ci.value = val;
			log.Debug("Counter " + counterid + " of CountHelper " + this.Id + " was set to " + val + ".");
		}
		public int IncrementCounter(string counterid)
		{
			CounterItem ci = this.counteritems[counterid];
			ci.Inc();
			log.Debug("Counter " + counterid + " of CountHelper " + this.Id + " was incremented.");
			return ci.value;
		}
		public int GetCounter(string counterid)
		{
			CounterItem ci = this.counteritems[counterid];
			return ci.value;
		}
	}
}
