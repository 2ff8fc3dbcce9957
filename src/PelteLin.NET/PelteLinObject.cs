namespace PelteLin.NET
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Data;
    using System.Data.SqlClient;
    using System.Reflection;
    using log4net;

    /// <summary>
    /// class to handle an object the is based on a table
    /// an instance of this object represents a row in a table
    /// </summary>
    [Serializable]
    public class PelteLinObject : IComparable
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private int fIndex = -1;
        private int fState;
        private bool fValid = true;
        private bool fInForm;
        private bool fChanged;
        private int fInfo = 0;
        private string sLastInfo = "";
        private bool fSelected;
        private SWDataFields fFields;        

        public const int ST_UNMODIFIED = PelteLinConstants.OS_NORM;

        /// <summary>
        /// initializes variables
        /// </summary>
        private void InitBlock()
        {
            // A new object starts in state 1 (insert), so its first storeInRecord writes an
            // INSERT.
            fState = 1; //OS_INSERT
            fInfo = 0; //vocabulary::OI_NO_INFO
        }

        #region Properties

        /// <summary>
        /// Gets or sets the PelteLinObjects (the collection of all PelteLinObjects of one type)
        /// </summary>
        public virtual PelteLinObjects Collection { get; set; }

        /// <summary>
        /// Gets the ID of this object as a string
        /// </summary>
        public virtual string IDString
        {
            // This returns the ID held by the field set. It requires initObject to have run first.
            get
            {
                return this.fFields.ID;
            }
        }
               
        /// <summary>
        /// Gets the fields of this object
        /// </summary>
        public virtual SWDataFields Fields
        {
            get
            {
                return this.fFields;
            }
        }

        /// <summary>
        /// Gets or sets the state
        /// </summary>
        public virtual int State
        {
            get
            {
                return this.fState;
            }
            
            set
            {
                this.fState = value;
            }
        }
        
        /// <summary>
        /// Gets or sets the index
        /// </summary>
        public virtual int Index 
        {
            get
            {
                return this.fIndex;
            }
            
            set
            {
                this.fIndex = value;
            }
        }
              
        /// <summary>
        /// Gets or sets selection
        /// </summary>
        public virtual bool Selected
        {
            get
            {
                return this.fSelected;
            }
            
            set
            {
                this.fSelected = value;
            }
        }
        
        /// <summary>
        /// Gets the last info
        /// </summary>
        public virtual string LastInfo
        {
            get
            {
                return this.sLastInfo;
            }
        }
        #endregion

        /// <summary>
        /// Constructor for the object
        /// does initializating and set the state to "insert"
        /// </summary>
        public PelteLinObject()
        {
            InitBlock();
        }

        /// <summary>
        /// initializes the object and assigns it to a collection
        /// </summary>
        /// <param name="coll">the collection the object should be assinged to</param>
        public virtual void initObject(PelteLinObjects coll)
        {
            // The new object's index is one past the collection's current highest index.
            this.initObject(coll, coll.MaxIdx + 1);
        }

        /// <summary>
        /// initializes the object and assigns it to a collection
        /// </summary>
        /// <param name="coll">the collection the object should be assigned to</param>
        /// <param name="theIndex">the index the object will have</param>
        public virtual void initObject(PelteLinObjects coll, int theIndex)
        {
            // Collection must be set first, because the field set is built from its field
            // definitions.
            this.Collection = coll;
            fIndex = theIndex;
            this.fFields = new SWDataFields(this.Collection.FieldDefs);
            this.fFields.createAll();
            // Each field set points back to its owning object.
            this.fFields.Object = this;
        }

        /// <summary>
        /// reads the object from a recordset and sets state to "unmodified"
        /// </summary>
        /// <param name="dbp">the DBProperty to be used</param>
        /// <param name="ds">the DataReader</param>
        /// <returns>true if success, false if failed</returns>
        public virtual bool readFromRecord(SJDBProperty dbp, SqlDataReader ds)
        {
            bool retVal = true;

            // A row already in state 4 (deleted in the database) is not read again. The method
            // still returns true in that case, so callers can't tell a skipped read from a
            // successful one.
            if (this.fState != 4)
            {
                try
                {
                    this.fFields.readFromRecord(ds);
                    this.fState = 0; //OS_UNMODIFIED
                    this.fChanged = false;
                    this.fValid = true;
                    this.fInfo = 108; //vocabulary::OI_READ

                    this.sLastInfo = "";
                }
                catch (Exception e)
                {
                    // A failed read keeps the object's earlier state and flags. Only LastInfo and
                    // the info code record the error.
                    log.Error("Error in PelteLinObject.readFromRecord(table " + this.Collection.FieldDefs.Tablename + ").", e);
                    this.sLastInfo = e.Message;
                    retVal = false;
                    this.fInfo = -105; //vocabulary::OI_ERR_READ
                }
            }
            else
            {
                if (log.IsDebugEnabled)
                {
                     log.Debug("object is deleted: no read.");
                }                
            }

            return retVal;
        }

        /// <summary>
        /// Generates SQL-statements for the object sets state to "unmodified"
        /// </summary>
        /// <param name="dbp">the DBProperty to be used</param>
        /// <returns>true if success, false if failed</returns>
        public virtual bool storeInRecord(SJDBProperty dbp)
        {
            bool retVal = true;
            bool doStmt = true;
            SJQuery query = null;

            if (!this.fValid)
            {
                doStmt = false;
            }

            // A statement is built only for a new row (1), a row marked for delete (2), or an
            // unmodified row (0) whose flag or fields have changed. The query is taken from dbp
            // only here, so on every other path it stays null.
            if ((this.fState == 1) || (this.fState == 2) 
                || ((this.fState == 0) && (this.fChanged || this.fFields.hasChanges())))
            {
                doStmt = true;
                query = dbp.SJQuery;
            }
            else
            {
                doStmt = false;
            }

            // do insert or update
            if (doStmt)
            {
                if (this.fState == 1)
                {
                    if (log.IsDebugEnabled)
                    {
                        log.Debug(" storeInRecord() inserting new...");
                    }
                    // CreatedBy is filled with the current user only when the caller has not
                    // already set it. Created is always overwritten with the local time at insert.
                    if (this.getFieldByName("CreatedBy") != null && !this.getFieldByName("CreatedBy").Changed)
                    {
                        this.fFields.setStringField("CreatedBy", dbp.CurrentUser);
                    }
                    if (this.getFieldByName("Created") != null)
                    {
                        this.fFields.setDateField("Created", System.DateTime.Now);
                    }
                    
                    try
                    {
                        System.String stmt = "";
                        // The builder's return code picks the path. 0 means a plain insert. 1
                        // means the statement returns the generated key as a result set. Any other
                        // code means no fields were written.
                        int ret = this.fFields.buildInsertStmt(dbp, this.Collection.FieldDefs.Tablename, ref stmt);
                        query.SQL = stmt;
                        if (ret == 0) //vocabulary::STMTBUILD_INSERT
                        {
                            query.execSQL();
                            this.Collection.addIns();
                        }
                        else if (ret == 1) //vocabulary::STMTBUILD_KEY
                        {
                            query.open();

                            // Read moves to the first row. The warnings below only log, and
                            // column "id" is read only when a row with a non-null value exists.
                            query.ResultSet.Read();

                            // test if result is zero
                            if (!query.ResultSet.HasRows)
                            {
                                log.Warn("no rows for identity!");
                            }
                            log.Debug("No of fields: " + query.ResultSet.FieldCount);
                            
                            //get db-null
                            if (query.ResultSet.HasRows && query.ResultSet.IsDBNull(0))
                            {
                                log.Warn("identity value is null!");
                            }

                            // The key is taken from the column named "id". It is copied into the
                            // ID field only when column 0 is not null.
                            if (query.ResultSet.HasRows && !query.ResultSet.IsDBNull(0))
                            {
                                int newId = Convert.ToInt32(query.ResultSet["id"]);
                                this.fFields.valueToIDField(newId);
                            }
                            else
                            {
                                log.Warn("identity value is null!");
                            }
                        }
                        else
                        {
                            log.Warn("no fields for INSERT-Operation!");
                        }

                        // On any path that throws no exception the row counts as stored: state 0,
                        // not changed, valid. This also holds when no fields were written.
                        this.fState = 0; //vocabulary::OS_UNMODIFIED
                        this.fChanged = false;
                        this.fValid = true;
                        this.fInfo = 109; //vocabulary::OI_INSERT

                        this.sLastInfo = "";
                    }
                    catch (Exception e)
                    {
                        this.sLastInfo = e.Message;
                        log.Error("Error in PelteLinObject.storeInRecord().", e);
                        // The failed SQL is logged so the statement can be rerun by hand. LastInfo
                        // holds only the exception message.
                        log.Error("Failed insert-query: "+query.SQL);
                        retVal = false;
                        this.fInfo = -104; //vocabulary::OI_ERR_INSERT
                    }
                }
                else if (this.fState == 0)
                {
                    // This check repeats the outer condition for state 0, so an unchanged row
                    // never writes audit fields or an UPDATE.
                    if (this.fChanged || this.fFields.hasChanges())
                    {
                        if (log.IsDebugEnabled)
                        {
                            log.Debug(" storeInRecord() modifying..." + this.Collection.FieldDefs.Tablename + " (" + this.fFields.getPKString(dbp) +")");
                        }
                        // ModifiedBy follows the same rule as CreatedBy: the caller's explicit
                        // value wins. Modified is always restamped.
                        if (this.getFieldByName("ModifiedBy") != null && !this.getFieldByName("ModifiedBy").Changed)
                        {
                            this.fFields.setStringField("ModifiedBy", dbp.CurrentUser);
                        }
                        if (this.getFieldByName("Modified") != null)
                        {
                            this.fFields.setDateField("Modified", System.DateTime.Now);
                        }
                        
                        try
                        {
                            System.String stmt = this.fFields.buildUpdateStmt(dbp, this.Collection.FieldDefs.Tablename);
                            // An empty statement means there was nothing to update. State, flags
                            // and counters are then left as they were, but setOrgData below still
                            // runs.
                            if (!stmt.Equals(""))
                            {
                                query.SQL = stmt;
                                query.execSQL();
                                this.Collection.addUpd();
                                this.fState = 0; //vocabulary::OS_UNMODIFIED
                                this.fChanged = false;
                                this.fInfo = 110; //vocabulary::OI_UPDATE

                                this.sLastInfo = "";
                            }
                        }
                        catch (Exception e)
                        {

                            this.sLastInfo = e.Message;
                            log.Error("Error in PelteLinObject.storeInRecord().", e);
                            log.Error("Failed update-query: "+query.SQL);
                            retVal = false;
                            this.fInfo = -103; //vocabulary::OI_ERR_UPDATE
                        }
                    }
                }
                else if (this.fState == 2)
                {
                    if (log.IsDebugEnabled)
                    {
                        log.Debug(" storeInRecord() deleting..." + this.Collection.FieldDefs.Tablename + " (" + this.fFields.getPKString(dbp) +")");
                    }
                    // The delete is limited by the primary-key condition from the fields. The
                    // table name and key text are joined directly into the SQL.
                    query.SQL = "DELETE FROM " + this.Collection.FieldDefs.Tablename 
                        + " WHERE " + this.fFields.getPKString(dbp);
                    try
                    {
                        query.execSQL();
                        this.Collection.addDel();
                        // State 4 marks the row as gone. From now on readFromRecord skips it and
                        // deleteMe leaves it alone.
                        this.fState = PelteLinConstants.OS_DELETED;
                        this.fInfo = PelteLinConstants.INFO_DELETE_SUCCEEDED;
                        this.fChanged = false;

                        this.sLastInfo = "";
                    }
                    catch (Exception e)
                    {
                        this.sLastInfo = e.Message;
                        log.Error("Error in PelteLinObject.storeInRecord().", e);
                        log.Error("Failed delete-query: "+query.SQL);
                        retVal = false;
                        this.fInfo = -102; //vocabulary::OI_ERR_DELETE
                    }
                }
            }

            // This runs on every path except failures, including when no statement ran. The current
            // field values become the originals, so hasChanges no longer sees the earlier edits.
            if (retVal)
            {
                this.setOrgData();
            }

            if (query != null)
            {
                // The query is released only when one was taken above.
                query.setFree();
            }

            if (log.IsDebugEnabled)
            {
                log.Debug("leaving PelteLinObject.storeInRecord() returning " + retVal);
            }
            return retVal;
        }

        /// <summary>
        /// returns one field by name
        /// </summary>
        /// <param name="sFName">the field name</param>
        /// <returns>the SWDataField</returns>
        public virtual SWDataField getFieldByName(string sFName)
        {
            // Both checks only log a warning. The lookup still runs and fails on a null field set.
            if (sFName == null)
            {
                log.Warn("getFieldByName(null) will fail!");
            }

            if (this.fFields == null)
            {
                log.Warn("getFieldByName(" + sFName + ") on null-fields will fail!");
            }

            return this.fFields.getItemByName(sFName);
        }

        /**
        * returns the value of one field by name as string
        * @param sFName the field name
        * @param sDef the default value
        * @return the field value or the default value
        */
        public virtual string getFieldValString(string sFName, string sDef)
        {
            return this.fFields.fieldValString(sFName, sDef);
        }

        /// <summary>
        /// returns the value of one field by name as date
        /// </summary>
        /// <param name="sFName">the field name</param>
        /// <param name="def">the default value</param>
        /// <returns>the field value or the default value</returns>
        public virtual System.DateTime getFieldValDate(System.String sFName, System.DateTime def)
        {
            return this.fFields.fieldValDate(sFName, def);
        }

        /// <summary>
        /// returns the value of one field by name as decimal
        /// </summary>
        /// <param name="sFName">the field name</param>
        /// <param name="dDef">the default value</param>
        /// <returns>the field value or the default value</returns>
        public virtual double getFieldValDouble(string sFName, double dDef)
        {
            return this.fFields.fieldValDouble(sFName, dDef);
        }

        /// <summary>
        /// returns the value of one field by name as boolean
        /// </summary>
        /// <param name="sFName">the field name</param>
        /// <param name="bDef">the default value</param>
        /// <returns>the field value or the default value</returns>
        public virtual bool getFieldValBoolean(string sFName, bool bDef)
        {
            return this.fFields.fieldValBoolean(sFName, bDef);
        }

        /// <summary>
        ///  returns the value of one field by name as integer
        /// </summary>
        /// <param name="sFName">the field name</param> 
        /// <param name="iDef">the default value</param> 
        /// <returns>the field value or the default value</returns>
        public virtual int getFieldValInteger(string sFName, int iDef)
        {
            return this.fFields.fieldValInteger(sFName, iDef);
        }

        /// <summary>
        /// sets the values currently in the fields to the sOrgValue of each field
        /// </summary>
        public virtual void setOrgData()
        {
            this.fFields.setOrgData();
        }

        /// <summary>
        /// sets the sOrgValues to the values currently in the fields 
        /// </summary>
        public virtual void resetData()
        {
            this.fFields.resetData();
        }

        /// <summary>
        /// returns if the object has changed
        /// </summary>
        /// <returns>true if changed</returns>
        public virtual bool getChanged()
        {
            return this.fChanged;
        }

        /// <summary>
        ///  sets the changed-variable
        /// </summary>
        /// <param name="hasChanged">true if changed</param>
        public virtual void setChanged(bool hasChanged) 
        {
            this.fChanged = hasChanged;
        }

        /// <summary>
        /// returns if any field has changed
        /// </summary>
        /// <returns>true if anny has changed</returns>
        public virtual bool isChanged()
        {
            return this.fFields.hasChanges();
        }

        /// <summary>
        /// log everything about the object
        /// </summary>
        /// <param name="showOrg">shall the original data also be logged?</param>
        public virtual void logObject(bool showOrg)
        {
            System.String out_Renamed;

            // The header shows state, changed flag and index ahead of the field values, all
            // written in one Info entry.
            out_Renamed = "Object of " + this.Collection.FieldDefs.Tablename
                + "\n---------------------------\n" + " state is " + this.State
                + ", changed is " + this.getChanged() + ", index is " + this.Index + "\n";
            log.Info(out_Renamed + this.fFields.getValuesToLog(showOrg) + "++++++++++++++++++++++++++++++++++");
        }
        
        /// <summary>
        /// sets the state of the object to deleted
        /// </summary>
        public virtual void deleteMe()
        {
            // A row never stored (state 1) goes straight to 4, because there is nothing in the
            // database to delete. A stored row (0) goes to 2 so the next storeInRecord issues a
            // DELETE. Other states are left unchanged.
            if (this.State == PelteLinConstants.OS_NEW)
            {
                this.State = PelteLinConstants.OS_DELETED;
                if (log.IsDebugEnabled)
                {
                    log.Debug("deleteMe() set idx " + Index + " to OS_DELETED");
                }
            }
            // This check comes after the first one. A row just set to 4 does not match here, so it
            // is never moved to 2.
            if (this.State == PelteLinConstants.OS_NORM)
            {
                this.State = PelteLinConstants.OS_DELETE;
                if (log.IsDebugEnabled)
                {
                    log.Debug("deleteMe() set idx " + Index + " to OS_DELETE");
                }
            }
        }

        /// <summary>
        /// compares this object with another  for Sorting
        /// </summary>
        /// <param name="o">the object to compare to</param>
        /// <returns>
        /// The method returns an negative value if this is less than o,
        /// zero if they are equal and a positive value if this is greater than o.
        /// </returns>
        public virtual int CompareTo(object o)
        {
            int returnValue = 0;
            PelteLinObject ro = (PelteLinObject) o;

            // With an empty Sortfield, or no field of that name, every comparison returns 0 and
            // the sort order is left to the sort routine.
            if (!this.Collection.Sortfield.Equals(""))
            {
                SWDataField sfld = this.getFieldByName(this.Collection.Sortfield);
                if (sfld != null)
                {
                    int type = sfld.DatatypeFromDef;
                    if (type == 2 || type == 3 || type == 11 || type == 16 || type == 20)
                    {
                        // Integer types compare by subtraction, so the sign gives the order.
                        // Example: 5 - 3 = 2, so this row sorts after the other.
                        returnValue = sfld.AsInteger - ro.getFieldByName(this.Collection.Sortfield).AsInteger;
                    }
                    else if (type == 4 || type == 5 || type == 131)
                    {
                        // The difference is scaled by 1000 and truncated toward zero. Example:
                        // 2.0004 - 2.0 gives 0.4, which becomes 0, so the rows count as equal. 2.5
                        // - 2.0 gives 500.
                        double diff = (sfld.AsDouble - ro.getFieldByName(this.Collection.Sortfield).AsDouble) * 1000;
                        returnValue = (int) diff;
                    }
                    else if (type == 133 || type == 134 || type == 135)
                    {
                        returnValue = sfld.AsDate.CompareTo(ro.getFieldByName(this.Collection.Sortfield).AsDate);
                    }
                    else if (type == 129 || type == 200 || type == 201)
                    {
                        returnValue = sfld.AsString.CompareTo(ro.getFieldByName(this.Collection.Sortfield).AsString);
                    }
                    else
                    {
                        // Any sort field type not listed above throws. A whole collection sort
                        // then fails on the first comparison.
                        throw new PelteLinException("compareTo: Datatype of field  " + sfld.FieldnameFromDef 
                            + " is not supported yet.");
                    }
                }
            }

            // A descending sort just flips the sign of the ascending result.
            if (!this.Collection.SortAscending)
            {
                returnValue *= -1;
            }

            return returnValue;
        }

        /// <summary>
        /// creates a JSON string from the object
        /// </summary>
        /// <returns>the json string represnting the object</returns>
        public virtual string toJSON()
        {
            string json_string = string.Empty;

            foreach (SWDataField field in this.fFields)
            {
                // A comma is put in front of every entry except the first. Every value is written
                // in quotes as its string form, whatever its type. Example: fields A=1 and B=x
                // give {"A":"1","B":"x"}.
                json_string +=
                     (string.IsNullOrEmpty(json_string) ? string.Empty : ",") +
                     "\"" +
                     field.FieldnameFromDef +
                     "\":\"" +
                     escapeJSON(field.AsString) +
                     "\"";
            }

            return "{" + json_string + "}";
        }

        /// <summary>
        /// fills the object with a json based string
        /// </summary>
        /// <param name="json">the json string</param>
        public virtual void fromJSON(string json)
        {
            // This expects the flat form that toJSON writes. The first and last characters are
            // dropped as braces, quotes are removed with escapes resolved, and the rest is split at
            // every comma outside quotes with empty pieces skipped. Example: {"A":"1","B":"x"}
            // becomes A:1 and B:x.
            string[] json_items = splitJSONItems(json.Substring(1, json.Length - 2));
            foreach (string json_item in json_items)
            {
                // Each item is split at its first colon only, so a value may itself contain
                // colons, such as a time. An item with no colon makes IndexOf return -1 and
                // Substring throw.
                string[] field_pair = new string[2] { json_item.Substring(0, json_item.IndexOf(":")), json_item.Substring(json_item.IndexOf(":") + 1) };

                // A field of type 133 with an empty value keeps its current value rather than
                // being set from an empty string. Every named field must exist, or the lookup
                // result is null.
                if (!(this.getFieldByName(field_pair[0]).DatatypeFromDef == 133 && string.IsNullOrEmpty(field_pair[1])))
                {
                    this.getFieldByName(field_pair[0]).AsString = field_pair[1];
                }
            }
        }

        private static string escapeJSON(string value)
        {
            return (value ?? string.Empty).Replace("\\", "\\\\").Replace("\"", "\\\"");
        }

        private static string[] splitJSONItems(string body)
        {
            List<string> items = new List<string>();
            StringBuilder sb = new StringBuilder();
            bool inQuotes = false;
            for (int i = 0; i < body.Length; i++)
            {
                char c = body[i];
                if (inQuotes && c == '\\' && i + 1 < body.Length)
                {
                    sb.Append(body[++i]);
                }
                else if (c == '"')
                {
                    inQuotes = !inQuotes;
                }
                else if (c == ',' && !inQuotes)
                {
                    if (sb.Length > 0)
                    {
                        items.Add(sb.ToString());
                    }
                    sb.Length = 0;
                }
                else
                {
                    sb.Append(c);
                }
            }
            if (sb.Length > 0)
            {
                items.Add(sb.ToString());
            }
            return items.ToArray();
        }
    }
}
