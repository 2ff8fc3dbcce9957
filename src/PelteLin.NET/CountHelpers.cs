/*
 * Groups CountHelper objects by id and forwards each timing and counter call to the helper with
 * that id. Every method goes through the string indexer, so naming an unknown helper creates and
 * stores it. Later calls with the same id, in any letter case, reach the same object and its
 * state.
 */
using System;
using System.Collections.Generic;

using log4net;

namespace PelteLin.NET
{
	public class CountHelpers : List<CountHelper>
	{
		public CountHelper this[string id]
		{
			get
			{
				// Linear scan over lowercased ids, so lookup cost grows with the number of
				// helpers; a miss appends the new helper.
				for (int i = 0; i < Count; i++)
				{ if (((CountHelper)base[i]).Id.ToLower() == id.ToLower()) { return ((CountHelper)base[i]); } }
				CountHelper ch = new CountHelper(id);
				Add(ch);
				return ch;
			}
		}

		private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		public void SetCounter(string helperid, string counterid, int val)
		{
			CountHelper ch = this[helperid];
			ch.SetCounter(counterid, val);
		}
		public int IncrementCounter(string helperid, string counterid)
		{
			CountHelper ch = this[helperid];
			return ch.IncrementCounter(counterid);
		}
		public int GetCounter(string helperid, string counterid)
		{
			CountHelper ch = this[helperid];
			return ch.GetCounter(counterid);
		}

		/// <summary>
		/// Starting an id that was already started first ends its previous measurement, as
		/// CountHelper.Start does.
		/// </summary>
		public void Start(string helperid, string infotext)
		{
			CountHelper ch = this[helperid];
			ch.Start(infotext);
		}
		public void Split(string helperid, string infotext)
		{
			CountHelper ch = this[helperid];
			ch.Split(infotext);
		}
		public void End(string helperid)
		{
			CountHelper ch = this[helperid];
			ch.End();
		}

		public DateTime GetStart(string helperid)
		{
			CountHelper ch = this[helperid];
			return ch.GetStart();
		}
		public DateTime GetEnd(string helperid)
		{
			CountHelper ch = this[helperid];
			return ch.GetEnd();
		}
		public TimeSpan GetDurationSinceLastSplit(string helperid)
		{
			CountHelper ch = this[helperid];
			return ch.GetDurationSinceLastSplit();
		}
		public TimeSpan GetDuration(string helperid)
		{
			CountHelper ch = this[helperid];
			return ch.GetDuration();
		}

	}
}
