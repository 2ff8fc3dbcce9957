/*
 * Wraps one SQL Server connection, command, data reader and optional transaction for SJDBProperty,
 * which gets it from SJQueries. The caller sets SQL and calls open (reads through ResultSet) or
 * execSQL (no result). Each of these reopens the connection if it is not open and joins the
 * transaction while the parent's inTransactionMode is set. close and setFree end the use. Outside
 * a transaction they close the connection, and setFree marks the query FREE for the pool. Inside a
 * transaction they leave the connection from startTA open for the next statement.
 */
using System;

using InvalidOperationException = System.InvalidOperationException;
using Char = System.Char;
using ILog = log4net.ILog;
using LogManager = log4net.LogManager;

using System.Data.SqlClient;

using PelteLin.NET;

namespace PelteLin.NET {
	public class SJQuery {
		/// <summary>
		/// State values: SJQueries treats TOBEPREPARED as lent out and any other value as
		/// available.
		/// </summary>
		public const int INITIAL = 0;
		public const int PREPARED = 1;
		public const int FREE = 2;
		public const int TOBEPREPARED = 4;

		private int iState;
		private SJDBProperty dbpParent;
		private string sSQLStmt;
		private long lRecordCount;
		private System.Data.SqlClient.SqlConnection con;
		public System.Data.SqlClient.SqlTransaction transaction;
		private System.Data.SqlClient.SqlCommand cmd;
		private System.Data.SqlClient.SqlDataReader datareader;

		public virtual string SQL {
			get {
				return sSQLStmt;
			}
			set {
				sSQLStmt = value;
			}
		}
		public virtual System.Data.SqlClient.SqlDataReader ResultSet {
			get {
				return datareader;
			}
		}
		public virtual System.Data.SqlClient.SqlCommand Statement {
			get {
				return cmd;
			}
			set {
				cmd = value;
			}
		}
		public virtual int State {
			get {
				return iState;
			}
			set {
				iState = value;
			}
		}
		
		public virtual int Index {
			get {
				return idx;
			}
		}
		public virtual System.Data.SqlClient.SqlConnection Connection {
			get {
				return con;
			}
			set {
				con = value;
			}
		}
		private int idx = -1;

		private void InitBlock() {
			iState = SJQuery.INITIAL;
		}
		
		private static ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Errors are logged, not thrown, so the object may be built without a usable connection.
        /// </summary>
        public SJQuery(SJDBProperty dbp, int idx) {
            try {
                InitBlock();
                this.idx = idx;
                iState = SJQuery.PREPARED;
                dbpParent = dbp;
                con = new System.Data.SqlClient.SqlConnection(dbpParent.ConnectionString);
                cmd = new System.Data.SqlClient.SqlCommand();
            }
            catch (System.Exception e) {
                log.Error("Error creating a SJQuery", e);
            }
        }

		/// <summary>
		/// Drops the command, so it must not be reused until the pool assigns a new Statement or a
		/// transaction gives it a new one. lock(this) makes concurrent setFree calls run one at a
		/// time.
		/// </summary>
		public virtual void  setFree() {
			lock (this)	// prevent bad connection object ...
			{
				try
				{
					if (datareader != null)
					{
						datareader.Close();
						datareader = null;
					}
					if (cmd != null)
					{
						cmd = null;
					}
					// Outside a transaction the connection is closed, whatever its state, and the
					// query goes back to the pool as FREE.
					if (!dbpParent.inTransactionMode)
					{
						if (con.State == System.Data.ConnectionState.Open)
						{
							log.Debug("SJQuery(" + idx + "): Closing open connection...");
							con.Close();
						}
						else if (con.State == System.Data.ConnectionState.Closed)
						{
							log.Debug("SJQuery(" + idx + "): Connection is already closed.");
						}
						else
						{
							log.Warn("SJQuery(" + idx + "): Connection to close is in state " + con.State + ". Trying to close...");
							try
							{
								con.Close();
							}
							catch (Exception e)
							{
								log.Error("SJQuery(" + idx + "): Closing connection in non-open state failed.", e);
							}
						}
						State = SJQuery.FREE;
					}
					else
					{
						// Inside a transaction the connection and state stay as they are. Only a
						// fresh command is given for the next statement.
						Statement = new System.Data.SqlClient.SqlCommand();
						log.Debug("SJQuery(" + idx + "): In Transaction. Connection stays open.");
					}
				}
				catch (System.Exception e)
				{
					log.Error("SJQuery.setFree failed.", e);
				}
			}
		}
		
		/// <summary>
		/// Replaces con with a new opened connection and begins the transaction on it. If this
		/// fails the connection is closed and the error is rethrown.
		/// </summary>
		public virtual void  startTA() {
			try
			{
				log.Debug("SJQuery(" + idx + "): Opening new connection to start a transaction...");
				con = new System.Data.SqlClient.SqlConnection(dbpParent.ConnectionString);
				con.Open();
				transaction = con.BeginTransaction();
			}
			catch (System.Exception e)
			{
				log.Error("Error at starting transaction.", e);
				con.Close();
				throw;
			}
		}

		/// <summary>
		/// Clears the parent's inTransactionMode both after success and before rethrowing a
		/// failure, so setFree afterwards closes the connection and frees the query.
		/// </summary>
		public virtual void commitTA()
		{
			try
			{
				transaction.Commit();
				dbpParent.inTransactionMode = false;
				if (con.State == System.Data.ConnectionState.Open)
				{
					log.Debug("SJQuery(" + idx + "): Closing an open connection after commiting the transaction...");
					con.Close();
				}
			}
			catch (System.Exception e)
			{
				log.Error("Error at commiting transaction.", e);
				dbpParent.inTransactionMode = false;
				con.Close();
				throw;
			}
		}

		/// <summary>
		/// Unlike commitTA, errors are only logged. If Rollback throws, the parent's flag stays
		/// set.
		/// </summary>
		public virtual void rollbackTA()
		{
			try
			{
				transaction.Rollback();
				dbpParent.inTransactionMode = false;
				if (con.State == System.Data.ConnectionState.Open)
				{
					log.Debug("SJQuery(" + idx + "): Closing an open connection after rollback of the transaction...");
					con.Close();
				}
			}
			catch (System.Exception e)
			{
				log.Error("Error at transaction Rollback.", e);
			}
		}

		public virtual void execSQL()
		{
			execSQL(-1);
		}
		public virtual void execSQL(int commandTimeOutInSeconds)
		{
			// A connection that is not open is replaced by a new one, so a connection set by the
			// pool is used only if already open. In a transaction the open connection from startTA
			// is reused.
			if (con.State != System.Data.ConnectionState.Open)
			{
				log.Debug("SJQuery(" + idx + "): Opening new connection in execSQL...");
				con= new System.Data.SqlClient.SqlConnection(dbpParent.ConnectionString);
				con.Open();
			}
			cmd.Connection = con;
			if (dbpParent.inTransactionMode)
			{
				cmd.Transaction = transaction;
			}
			cmd.CommandText = sSQLStmt;
			// A negative value leaves the command's default timeout in place.
			if (commandTimeOutInSeconds >= 0)
			{
				cmd.CommandTimeout = commandTimeOutInSeconds;
			}
			cmd.ExecuteNonQuery();
		}
		public virtual void open()
		{
			if (cmd == null)
			{
				log.Error(" statement is NULL!");
			}
			if (log.IsDebugEnabled)
			{
				log.Debug(" executing Query '" + sSQLStmt + "'...");
			}
			if (con.State != System.Data.ConnectionState.Open)
			{
				log.Debug("SJQuery(" + idx + "): Opening new connection for a SJQuery.open...");
				con = new System.Data.SqlClient.SqlConnection(dbpParent.ConnectionString);
				con.Open();
			}
			
			cmd.Connection = con;
			cmd.CommandText = sSQLStmt;
			if (dbpParent.inTransactionMode)
			{
				cmd.Transaction = transaction;
			}
			
			// The reader stays open on the connection until close or setFree is called.
			datareader = cmd.ExecuteReader();
		}
		public virtual void close()
		{
			if (datareader != null && !datareader.IsClosed)
			{
				datareader.Close();
			}

			// Outside a transaction the connection is closed at once, so each pooled query keeps a
			// server connection only while it runs.
			if (!dbpParent.inTransactionMode && con.State == System.Data.ConnectionState.Open)
			{
				// If an Connection is open on close a SJQuery, it should be
				// closed after a query because the number of connections is limited onthe server
				
				log.Debug("SJQuery(" + idx + "): Closing an open connection on closing SJQuery...");
				con.Close();
			}
		}
	}
}
