/*
 * Keeps a growing list of SJQuery objects for one SJDBProperty and lends them out in turn. A query
 * is taken when the getter marks it TOBEPREPARED and gives it a new connection and command. It can
 * be lent again once its state changes, which SJQuery.setFree does outside a transaction. When
 * every query is taken, a new one is added, up to MAXQUERIES.
 */
using System;
using System.Collections;

using SqlClient = System.Data.SqlClient;
using InvalidOperationException = System.InvalidOperationException;
using ArrayList = System.Collections.ArrayList;
using ILog = log4net.ILog;
using LogManager = log4net.LogManager;

namespace PelteLin.NET
{
	public class SJQueries : System.Collections.ArrayList
	{
		private const int MAXQUERIES = 100;

		private void  InitBlock()
		{

		}

		public virtual SJQuery SJQuery
		{
			get
			{
				lock (lock_SJQueryObject)
				{
					SJQuery q = null;
					for (int i = 0; i < Count; i++) 
					{
						// The search starts just after the last query lent out and wraps around:
						// with Count 20 and lastqry 19 it checks index 0 first.
						int qryN = (lastqry + i + 1) % Count;
						SJQuery qry = (SJQuery) this[qryN];
						if (qry.State != SJQuery.TOBEPREPARED)
						{
							qry.State = SJQuery.TOBEPREPARED;
							q = (SJQuery) qry;
							lastqry = qryN;
							log.Info("  use SJQuery (" + qryN + ")");
							qry.Connection = new System.Data.SqlClient.SqlConnection(dbp.ConnectionString);
							qry.Statement = new System.Data.SqlClient.SqlCommand();
							break;
						}
						else
						{
							log.Debug(" SJQuery (" + qryN + ") is already used...");
						}
					}
					//if the SJQuery has not been found, create a new SJQuery object
					if (q == null)
					{
						log.Info("  no free SJQuery found...");
						// At 100 queries, with none free, this throws PelteLinException instead of
						// waiting for one.
						if (Count < MAXQUERIES)
						{
							log.Info("    create a new SJQuery (" + (Count + 1) + ")...");
							
							q = new SJQuery(dbp, Count);
							Add(q);
							lastqry = Count - 1;
						}
						else
						{
							log.Error("  limit (" + MAXQUERIES + ") exceeded.");
							throw new PelteLinException("Can not create new SJQuery. Too many in use!");
						}
					}
					if (q == null)
					{
						log.Error("no SJQuery to return!");
					}
					return q;
				}
			}
			
		}
		
		private static ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
		
		private SJDBProperty dbp;

		private System.Object lock_SJQueryObject = new System.Object();

		private int lastqry = -1;
		
		public SJQueries(SJDBProperty dbp)
		{
			InitBlock();
			this.dbp = dbp;
			// Twenty queries are created in advance, so the first twenty borrows never add to the
			// list.
			for (int i = 0; i < 20; i++)
			{
				SJQuery q = new SJQuery(this.dbp, i);
				Add(q);
			}
		}
		
		public void setFree()
		{
			for (int i = 0; i < Count; i++) 
			{
				((SJQuery) this[i]).setFree();
			}
		}
	}
}
