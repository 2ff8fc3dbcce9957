/*
 * Holds one helper's counters and finds them by id ignoring letter case; a miss adds a new
 * CounterItem, so looking up a new id stores it.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using log4net;
using log4net.Config;

namespace PelteLin.NET
{
	public class CounterItems : List<CounterItem>
	{
		public CounterItem this[string id]
		{
			get
			{
				for (int i = 0; i < Count; i++)
				{ if (((CounterItem)base[i]).Id.ToLower() == id.ToLower()) { return ((CounterItem)base[i]); } }
				CounterItem ci = new CounterItem(id);
				Add(ci);
				return ci;
			}
		}
	}
}
