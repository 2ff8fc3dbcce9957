/*
 * Holds the settings of one SQL Server database and runs SQL on it through a pool of SJQuery
 * objects. open must succeed before anything else is used: it adds missing credentials to the
 * connection string, tests them with a separate connection and only then creates the SJQueries
 * pool. Each helper takes a query from the SJQuery property, runs its statement and gives it back
 * with setFree. startTransaction keeps one query in qryTA and sets inTransactionMode. From then on
 * every caller gets that same query, with its open connection, until commit or rollback, where
 * SJQuery clears the flag.
 */
using System;
using System.Data;
using System.IO;
using ILog = log4net.ILog;
using LogManager = log4net.LogManager;

using System.Data.SqlClient;

namespace PelteLin.NET {
	/// <summary> Property for a database connection.
	/// 
	/// </summary>
	public class SJDBProperty {

		
		private string  sDBName;
		private string  sConnectionString;
		private string  sUsername;
		private string  sPassword;
		private bool bCheckConflicts;
		private bool bOpen;
		
		private static ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
		
		/// <summary>
		/// Created only by a successful _open. Until then it is null, and reading the SJQuery
		/// property outside a transaction fails.
		/// </summary>
		private SJQueries queries;
		private System.Object lock_SJQueryObject = new System.Object();
		private string sCurrentUser = "";
		
		
		/// <summary>
		/// Set by startTransaction and cleared inside SJQuery.commitTA and rollbackTA. SJQuery also
		/// reads it to decide whether to keep its connection open.
		/// </summary>
		public bool inTransactionMode = false;
		/// <summary>
		/// The query that owns the transaction connection. It is valid only while inTransactionMode
		/// is true.
		/// </summary>
		private SJQuery qryTA;
		private int mode=1;

		public SJDBProperty(string databaseName, string connectionString)
		{
			InitBlock();
			if (log.IsDebugEnabled) 
			{
				log.Debug("SJDBProperty is instantiated for database '" + databaseName + "'");
			}
			sConnectionString = connectionString;
			sDBName = databaseName;
			
		}
		
		private void  InitBlock()
		{
		}
		
		public virtual string  Databasename
		{
			get
			{
				return sDBName;
			}
			
		}
		public virtual string ConnectionString
		{
			get
			{
				return sConnectionString;
			}
			set
			{
				sConnectionString = value;
			}
		}
		/// <summary>
		/// The lock makes concurrent callers on this object go one at a time. During a transaction
		/// every caller gets the same qryTA instead of a pooled query.
		/// </summary>
		public virtual SJQuery SJQuery
		{
			get
			{
				lock (lock_SJQueryObject)
				{
					SJQuery q;
					if (inTransactionMode)
					{
						log.Debug("Providing transactional query(" + System.Convert.ToString(qryTA.Index) + ")");
						return qryTA;
					}
					else
					{
	                    q = queries.SJQuery;
	                    if (q == null)
	                    {
							log.Warn(" SJDBProperty.getSJQuery returning null!");
	                    }
	                    return q;
					}
				}
			}
		}

		public virtual string CurrentUser
		{
			get
			{
				return sCurrentUser;
			}
			set
			{
				sCurrentUser = value;
			}
		}
		public virtual bool Open
		{
			get
			{
				return bOpen;
			}
		}

		
		/// <summary>
		/// The finalizer only calls close, which resets the Open flag, and logs any error instead
		/// of letting it escape.
		/// </summary>
		~SJDBProperty()
		{
			try
			{
				close();
			}
			catch (System.Exception e)
			{
				log.Error("  error at SJDBProperty finalizing...", e);
			}
		}
		
		
		/// <summary> open a new Connection to the DB</summary>
		public virtual bool open(string theUser, string thePassword)
		{
			return _open(theUser, thePassword, false);
		}

		/// <summary> open a new Connection to the DB</summary>
		public virtual bool open(string theUser, string thePassword, bool throwException)
		{
			return _open(theUser, thePassword, throwException);
		}

		/// <summary> open a new Connection to the DB</summary>
		public virtual bool _open(string theUser, string thePassword, bool throwException)
		{
			bool bRet = false;
			
			if (log.IsDebugEnabled)
			{
				log.Debug("called SJDBProperty.open('" + theUser + "','***') ...");
			}
			try
			{
				sUsername = theUser;
				sPassword = thePassword;
				
				string user;
				user = SWUtil.extractParamValue(sConnectionString, "user id");
				// User ID is appended only when the connection string has none. The change stays
				// in sConnectionString, so later calls and all queries use it.
				if (user.Trim().Equals(""))
				{
					log.Debug(" no 'user id' in connection string. Using user '" + theUser + "'...");
					if (!sConnectionString.EndsWith(";"))
						sConnectionString += ";";
					sConnectionString = sConnectionString + "User ID=" + theUser;
				}
				else
				{
					log.Debug("  found and use 'user id' in connection string...");
				}

				string pass;
				pass = SWUtil.extractParamValue(sConnectionString, "Password");
				if (pass.Trim().Equals(""))
				{
					log.Debug(" no 'Password' in connection string. Using password from open...");
					if (!sConnectionString.EndsWith(";"))
						sConnectionString += ";";
					// The password from the call is appended only when the string has none, and it
					// remains in sConnectionString afterwards.
					sConnectionString = sConnectionString + "Password=" + thePassword;
				}
				else
				{
					log.Debug("  found and use 'Password' in connection string...");
				}
				
				// test the connection for user and password validation

				log.Debug("Test of connection...");
				// A separate connection is opened and closed at once just to test the credentials.
				// Nothing is kept open.
				SqlConnection conn = new SqlConnection(ConnectionString);
				conn.Open();
				log.Debug("  Connection successfully opened.");
				conn.Close();
				bRet = true;
				bOpen = true;
				if (log.IsDebugEnabled)
				{
					log.Debug(" successfully opened.");
				}
				// The pool is built only after the test succeeds, and a repeated open replaces any
				// earlier pool.
				queries = new SJQueries(this);
			}
			catch (System.Exception e)
			{
				if (throwException)
				{
					throw e;
				}
				log.Error(" open failed!", e);
			}

			if (log.IsDebugEnabled)
			{
				log.Debug("leaving SJDBProperty.open() with result " + bRet);
			}
			return bRet;
		}
		
		/// <summary> close a Connection to the DB</summary>
		public virtual void close()
		{
			if (log.IsDebugEnabled)
			{
				log.Debug(" SJDBProperty: closing...");
			}
			bOpen = false;
		}
		
		public virtual string getSQLTimestamp(System.DateTime dt)
		{
			string s;
			
			s = SWUtil.getDateTimeToMSSQLStr(dt);
			if (log.IsDebugEnabled) 
			{
				log.Debug(" SJDBProperty.getSQLTimestamp returning '" + s + "'");
			}
			return s;
		}
		
		public virtual string getSQLDate(System.DateTime dt)
		{
			string s;
			
			s = SWUtil.getDateToMSSQLStr(dt);

			if(log.IsDebugEnabled)
			{
				log.Debug(" SJDBProperty.getSQLDate returning '" + s + "'");
			}

			return s;
		}
		

		public virtual string getSQLBoolean(bool b)
		{
			string s;

			// Boolean literals are written as 1 and 0.
			if(b)
				s = "1";
			else
				s = "0";

			if(log.IsDebugEnabled)
			{
				log.Debug(" SJDBProperty.getSQLBoolean returning '" + s + "'");
			}

			return s;
		}
		
		public virtual string getSQLFloat(float f)
		{
			string s;
			s = f.ToString();

			if(log.IsDebugEnabled)
			{
				log.Debug(" SJDBProperty.getSQLFloat returning '" + s + "'");
			}

			return s;
		}
		
		public virtual string getSQLDouble(Double d)
		{
			string s;
			// Turns a comma decimal separator from the current culture into a dot, so 1,5 becomes
			// 1.5.
			s = d.ToString().Replace(",",".");
			
			if(log.IsDebugEnabled)
			{
				log.Debug(" SJDBProperty.getSQLDouble returning '" + s + "'");
			}

			return s;
		}
		
		/// <summary> check if at least one record exists for the given SQL statement</summary>
		public virtual bool existsRecord(string sSQL)
		{
			bool bRet = false;
			
			if (log.IsDebugEnabled)
			{
				log.Debug("called SJDBProperty.existsRecord('" + sSQL + "')...");
			}
			
			SJQuery q = SJQuery;
			
			try
			{
				q.SQL = sSQL;
				q.open();
				bRet = q.ResultSet.Read();
			}
			catch (System.Exception e)
			{
				log.Error("existsRecord(" + sSQL + ") failed.", e);
				q.close();
				q.setFree();
				throw e;
			}
			
			q.close();
			q.setFree();
			
			if (log.IsDebugEnabled)
			{
				log.Debug("leaving SJDBProperty.existsRecord returning " + bRet);
			}
			
			return bRet;
		}

		/// <summary> execute a certain SQL statement</summary>
		public virtual bool execQuery(string sSQL)
		{
			// -1 keeps the command's default timeout, because SJQuery.execSQL sets a timeout only
			// for values of 0 or more.
			return execQuery(sSQL, -1);
		}

		/// <summary> execute a certain SQL statement with a specific command timeout</summary>
		public virtual bool execQuery(string sSQL, int commandTimeOutInSeconds)
		{
			bool bRet;
			
			if (log.IsDebugEnabled)
			{
				log.Debug("called SJDBProperty.execQuery('" + sSQL + "')...");
			}
			
			SJQuery q = SJQuery;
			
			try
			{
				q.SQL = sSQL;
				q.execSQL(commandTimeOutInSeconds);

				bRet = true;
			}
			catch (System.Exception e)
			{
				log.Error("execQuery(" + sSQL + ") failed.", e);
				q.close();
				q.setFree();
				throw e;
			}
			q.close();
			q.setFree();
			
			if (log.IsDebugEnabled)
			{
				log.Debug("leaving SJDBProperty.execQuery returning " + bRet);
			}
			return bRet;
		}
		
		/// <summary> returns an int result</summary>
		public int getInt(string sql, string field)
		{
			int iRet = 0;
			SJQuery q = SJQuery;
			try
			{
				q.SQL = sql;
				q.open();
				if (q.ResultSet.Read())
				{
					iRet = System.Convert.ToInt32(q.ResultSet[field]);
				}
				q.close();
			}
			catch (System.Exception e)
			{
				throw e;
			}
			finally
			{
				q.setFree();
			}
			
			return iRet;
		}
		
		/// <summary> returns an int result</summary>
		public int getInt(string sql, string field, int defaultValue)
		{
			try
			{
				return getInt(sql, field);
			}
			catch (System.Exception)
			{
				return defaultValue;
			}
		}

		/// <summary> returns a String result</summary>
		public string getStr(string sql, string field)
		{
			string sRet = "";
			SJQuery q = SJQuery;
			try
			{
				q.SQL = sql;
				q.open();
				if (q.ResultSet.Read())
				{
					sRet = System.Convert.ToString(q.ResultSet[field]);
				}
				q.close();
			}
			catch (System.Exception e)
			{
				throw e;
			}
			finally
			{
				q.setFree();
			}
			
			return sRet;
		}

		/// <summary> returns a double result</summary>
		public double getDouble(string sql, string field)
		{
			double dRet = 0.0;
			SJQuery q = SJQuery;
			try
			{
				q.SQL = sql;
				q.open();
				if (q.ResultSet.Read())
				{
					dRet = System.Convert.ToDouble(q.ResultSet[field]);
				}
				q.close();
			}
			catch (System.Exception e)
			{
				throw e;
			}
			finally
			{
				q.setFree();
			}
			
			return dRet;
		}
		
		/// <summary> returns a date result</summary>
		public System.DateTime getDate(string sql, string field)
		{
			DateTime tsRet = DateTime.MinValue;
			string sRet;
			
			SJQuery q = SJQuery;
			try
			{
				q.SQL = sql;
				q.open();
				if (q.ResultSet.Read())
				{
					sRet = q.ResultSet[field].ToString();
					// A database NULL gives an empty string from ToString, so a NULL or empty
					// value and the no-row case all return DateTime.MinValue.
					if(string.IsNullOrEmpty(sRet))
					{
						tsRet = DateTime.MinValue;
					}
					else
					{
						tsRet = System.Convert.ToDateTime(q.ResultSet[field]);
					}
				}
				q.close();
			}
			catch (System.Exception e)
			{
				throw e;
			}
			finally
			{
				q.setFree();
			}
			return tsRet;
		}
		
		/// <summary>
		/// Returns a suffix to append to an INSERT, so that the batch also returns the new identity
		/// value in a column named id.
		/// </summary>
		public string addInsertStmtIDphrase()
		{
			string sID = ";SELECT @@IDENTITY AS id";
			// add "select @@identity" for MSSQL
			
			return sID;
		}
		/// <summary> start transaction mode</summary>
		public bool startTransaction()
		{
			bool boolean = true;
			
			if (inTransactionMode)
			{
				log.Warn("Already in Transaction Mode!");
				boolean = false;
			}
			else
			{
				// Must run before inTransactionMode is set, so that this takes a fresh query from
				// the pool rather than the old qryTA.
				qryTA = SJQuery;
				try
				{
					qryTA.startTA();
				}
				catch (System.Exception)
				{
					qryTA.setFree();
					throw;
				}
				inTransactionMode = true;
			}
			
			return boolean;
		}

		/// <summary> commit Transaction</summary>
		public bool commit()
		{
			bool boolean = false;
			try
			{
				if (inTransactionMode)
				{
					log.Debug("Committing transaction...");
					// commitTA clears inTransactionMode first, so the following setFree closes the
					// connection and marks the query FREE.
					qryTA.commitTA();
					qryTA.setFree();
					boolean = true;
				}
				else
				{
					log.Warn("Not in Transaction Mode, cannot commit.");
					boolean = false;
				}
			}
			catch (System.Exception e)
			{
				log.Error("Error at commiting transaction.", e);
				// commitTA has already cleared the flag and closed the connection before
				// rethrowing. Here the query goes back to the pool and false is returned.
				qryTA.setFree();
				boolean = false;
			}
			return boolean;
		}

		/// <summary> Rollback Transaction</summary>
		public bool rollback()
		{
			bool boolean = false;
			try
			{
				if (inTransactionMode)
				{
					log.Debug("Rollback of transaction...");
					// rollbackTA logs its own errors and does not rethrow them.
					qryTA.rollbackTA();
					qryTA.setFree();
					boolean = true;
				}
				else
				{
					log.Warn("Not in Transaction Mode, cannot rollback.");
					boolean = false;
				}
			}
			catch (System.Exception e)
			{
				log.Error("Error at Rollback of transaction.", e);
				boolean = false;
			}
			return boolean;
		}
		/// <summary> Retrieve a BLOB from the database into a file
		/// 
		/// </summary>
		/// <param name="sql">query selecting the row with the BLOB
		/// </param>
		/// <param name="blobfield">name of the BLOB field
		/// </param>
		/// <param name="targetfile">file to write the BLOB data to
		/// </param>
		public bool getBLOBinFile(string sql, string blobfield, string targetfile)
		{
			bool bRet = false;
			try
			{
				log.Debug("getting BLOB in file " + targetfile);
				//
				//  connect to the database and query the stored image
				//
				SqlConnection thisConnection = new SqlConnection(ConnectionString);

				SqlDataAdapter thisAdapter = new SqlDataAdapter(sql, thisConnection);

				SqlCommandBuilder thisBuilder = new SqlCommandBuilder(thisAdapter);
				DataSet thisDataSet = new DataSet("MyBLOBs");
                byte[] bUnit = new byte[0];
				thisAdapter.Fill(thisDataSet, "MyBLOBs");

				if (thisDataSet.Tables["MyBLOBS"].Rows.Count > 0)
				{
					DataRow thisRow = thisDataSet.Tables["MyBLOBS"].Rows[0];
					bUnit = (byte[]) thisRow[blobfield];
                    FileStream f = new FileStream(targetfile, FileMode.Create, FileAccess.Write);
                    f.Write(bUnit, 0, bUnit.Length);
                    f.Close();
                    bRet = true;
                }
                else
                {
					log.Error(" query returns no dataset");
				}
			}
			catch (System.Exception e)
			{
				log.Error("Error getting BLOB in file", e);
			}
			return bRet;
		}
		
		
		/// <summary>
		/// Reads the whole file into memory, writes it into blobfield of the single row selected by
		/// sql and saves the change with an UPDATE built by SqlCommandBuilder. It returns false
		/// when the select does not give exactly one row or on any logged error.
		/// </summary>
		public bool storeFileInBLOB(string sql, string blobfield, string srcfile)
		{
			bool bRet = false;
			try
			{
				log.Debug("storing file " + srcfile + " in BLOB '" + blobfield + "'...");

                SqlConnection thisConnection;
                // During a transaction the adapter reuses the transaction's connection and
                // transaction, so the select sees uncommitted changes.
                if (inTransactionMode) 
				{
                    thisConnection = qryTA.Connection;
                }
                else
                {
                    thisConnection = new SqlConnection(ConnectionString);
                }

				SqlDataAdapter thisAdapter = new SqlDataAdapter(sql, thisConnection);
                if (inTransactionMode)
                {
                    thisAdapter.SelectCommand.Transaction = qryTA.transaction;
                }
                SqlCommandBuilder thisBuilder = new SqlCommandBuilder(thisAdapter);
				DataSet thisDataSet = new DataSet("MyBLOBs");
				// Loads key information with the schema; SqlCommandBuilder needs a primary key or
				// unique column in the select to build the UPDATE.
				thisAdapter.MissingSchemaAction = MissingSchemaAction.AddWithKey;
				// OpenOrCreate creates a missing source file, and its empty content is then stored
				// as zero bytes.
				FileStream f = new FileStream(srcfile, FileMode.OpenOrCreate, FileAccess.Read);
				byte[] imageData = new byte[f.Length];
				f.Read(imageData, 0, Convert.ToInt32(f.Length));
				f.Close();
				thisAdapter.Fill(thisDataSet, "MyBLOBs");
				if (thisDataSet.Tables["MyBLOBs"].Rows.Count == 1)
				{
					DataRow thisRow = thisDataSet.Tables["MyBLOBs"].Rows[0];
					thisRow[blobfield] = imageData;
					thisAdapter.Update(thisDataSet, "MyBLOBs");
					bRet = true;
				}
				else
				{
					log.Error("storeFileInBLOB specify not exactly one row to set a BLOB.");
					bRet = false;
				}
				
				// The transaction connection stays open for later statements. Only a connection
				// created here is closed.
				if (!inTransactionMode)
				{
					thisConnection.Close();
				}
			}
			catch (System.Exception e)
			{
				log.Error("Error storing file " + srcfile + " in BLOB '" + blobfield + "'"  , e);
			}
			return bRet;
		}
	}
}
