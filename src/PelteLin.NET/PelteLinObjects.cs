/*
 * Holds a list of PelteLinObject items read from a database query, tracks their pending insert,
 * update and delete states, and writes them back. The read methods empty the list and run SQL
 * through the SJQuery of the given SJDBProperty. They create one item per result row and give it
 * its position as index; readPartFromDB and readPagingFromDB fetch only a window of rows for
 * paging. The paging state (listpos, listlen, listsize and a cached total count) is shared by the
 * page-position properties and the next and previous methods. Items in OBJ_STORE_ERR or
 * OBJ_DELETED state are skipped by the find and count members, and storeCollInDB stores the items
 * and then drops those that ended up OBJ_DELETED.
 */
using System;
using System.Reflection;
using System.Collections;
using System.Data.Common;

using log4net;

namespace PelteLin.NET
{
  /// <summary>
  /// Items sit untyped in the ArrayList base and are cast to PelteLinObject on each access, so any
  /// other object added to the list makes those members throw InvalidCastException.
  /// </summary>
  public class PelteLinObjects: ArrayList
  {
    /// <summary>
    /// Type name used when tObjectname is null; it goes to Type.GetType for every row read, so it
    /// must be a name that method can resolve, such as an assembly-qualified name for types outside
    /// this assembly.
    /// </summary>
    public   string        sObjectname;
    public   Type          tObjectname;
    private  SWDataFieldDefs  fFieldDefs;
    /// <summary>
    /// Timestamps of the last read and last store; DateTime(0) stands for none yet, and every
    /// successful read resets fTSstored to it.
    /// </summary>
    private  DateTime      fTSread;
    private  DateTime      fTSrefresh;
    private  DateTime      fTSstored;
    private  PelteLinObject  fParentObj;
    private  string        fSQL;

    /// <summary>
    /// Counts of deletes, inserts and updates during the latest storeCollInDB, which zeroes them at
    /// its start; they are raised through addDel, addIns and addUpd.
    /// </summary>
    private  int           lastdel;
    private  int           lastins;
    private  int           lastupd;

    // für die Listbehandlung
    private  int           listpos;
    /// <summary>
    /// listpos is the zero-based first row of the current page and listlen the page length; a
    /// negative listsize makes Listsize fall back to Count.
    /// </summary>
    private  int           listlen;
    private  int           listsize = -1;

    // für die Sortierung
    private  string        sSortfield = "";
    private  bool          bSortAscending = true;

    private  string        partQuery  = "";
    private  string        countQuery = "";
    /// <summary>
    /// A value of -1 means not counted yet; getTotalRecords fills it once, and only the PartQuery
    /// setter puts it back to -1.
    /// </summary>
    private  int           totalAtParts = -1; // total num of records counted
    private  bool          fUseSelection;

    private static ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    // data types and object states for the derived collections
    public const int typeInt = PelteLinConstants.INTEGER;
    public const int typeString = PelteLinConstants.VARCHAR;
    public const int typeDateTime = PelteLinConstants.TIMESTAMP;
    public const int C_OS_INSERT = PelteLinConstants.OS_NEW;
    public const int C_OS_DELETE = PelteLinConstants.OS_DELETE;
    public const int C_OS_UNMODIFIEDDIRECT = PelteLinConstants.OS_NORM;

    void InitBlock()
    {
    }

    /// <summary>
    /// Inner query that readPartFromDB wraps in its row window; assigning a new one drops the
    /// cached total, so the next getTotalRecords runs CountQuery again.
    /// </summary>
    public virtual string PartQuery
    {
        set
        {
          if (log.IsDebugEnabled) log.Debug("called PelteLinObjects.setPartQuery('" + value + "')...");

          totalAtParts = -1;      // reset
          partQuery = value;
        }
      get
      {
        return partQuery;
      }

    }

    /// <summary>
    /// Must return the total in a column named anz, which getTotalRecords reads; setting it leaves
    /// an already cached total in place.
    /// </summary>
    public virtual string CountQuery
    {
        set
        {
          if (log.IsDebugEnabled) log.Debug("called PelteLinObjects.setCountQuery('" + value + "')...");

          countQuery = value;
        }
      get
      {
        return countQuery;
    }

    }

    public virtual SWDataFieldDefs FieldDefs
    {
      get
      {
        return fFieldDefs;
      }
    }

    /// <summary>
    /// Falls back to Count while listsize is negative (the initial -1), so nextParts pages through
    /// the loaded items unless a size is set.
    /// </summary>
    public virtual int Listsize
    {
        set
        {
          listsize = value;
        }
      get
      {
        int wkListsize;

        if (listsize >= 0)
          wkListsize = listsize;
        else
          wkListsize = this.Count;

        return wkListsize;
      }
    }

    public virtual int Listpos
    {
        set
        {
          if (log.IsDebugEnabled) log.Debug("called PelteLinObjects.setListpos(" + value + ")...");

          listpos = value;
        }
      get
      {
        return listpos;
      }
    }

    public virtual int Listlen
    {
        set
        {
          if (log.IsDebugEnabled) log.Debug("called PelteLinObjects.setListlen(" + value + ")...");
          listlen = value;
        }
      get
      {
        return listlen;
      }
    }

    public virtual string Sortfield
    {
        set
        {
          sSortfield = value;
        }
      get
      {
        return sSortfield;
      }
    }

    public virtual bool SortAscending
    {
        set
        {
          bSortAscending = value;
        }
      get
      {
        return bSortAscending;
      }
    }

    /// <summary>
    /// One-based number of the page's first item, capped at Count; e.g. listpos 20 with 25 items
    /// gives 21, and listpos 30 gives 25.
    /// </summary>
    public virtual int ListposPageStart
    {
      get
      {
        int wkPos;

        if (listpos+1 < this.Count)
          wkPos = listpos+1;
        else
          wkPos = this.Count;

        if (log.IsDebugEnabled) log.Debug("leaving PelteLinObjects.getListposPageStart() returning " + wkPos);

        return wkPos;
      }
    }

    /// <summary>
    /// One-based number of the page's last item, capped at Count; listpos 20 with listlen 10 and 25
    /// items gives 30, capped to 25.
    /// </summary>
    public virtual int ListposPageEnd
    {
      get
      {
        int wkPos;

        if (listpos+listlen < this.Count)
          wkPos = listpos+listlen;
        else
          wkPos = this.Count;

        if (log.IsDebugEnabled) log.Debug("leaving PelteLinObjects.getListposPageEnd() returning " + wkPos);

        return wkPos;
      }
    }

    /// <summary>
    /// True once the page end equals Count, as in the 25 of 25 example; an empty list gives 0 == 0
    /// and so true.
    /// </summary>
    public virtual bool EndReached
    {
      get
      {
        bool  bEndReached;

        bEndReached = (this.ListposPageEnd == this.Count);

        if (log.IsDebugEnabled) log.Debug("leaving PelteLinObjects.isEndReached() returning " + bEndReached);

        return bEndReached;
      }
    }

    public virtual bool AtStart
    {
      get
      {
        bool  bAtStart;

        bAtStart = (listpos == 0);

        if (log.IsDebugEnabled) log.Debug("leaving PelteLinObjects.isAtStart() returning " + bAtStart);

        return bAtStart;
      }
    }

    /// <summary>
    /// Uses the same test as AtStart, listpos equal to zero.
    /// </summary>
    public virtual bool AtStartPart
    {
      get
      {
        bool  bAtStartPart;

        bAtStartPart = (listpos == 0);

        if (log.IsDebugEnabled) log.Debug("leaving PelteLinObjects.isAtStartPart() returning " + bAtStartPart);

        return bAtStartPart;
      }
    }

    /// <summary>
    /// Highest Index over all items, deleted and failed ones included, or -1 for an empty list.
    /// </summary>
    public virtual int MaxIdx
    {
      get
      {
        int i;
        int idx = -1;

        for (i=0; i<this.Count; i++)
        {
          if (((PelteLinObject)this[i]).Index > idx) idx = ((PelteLinObject)this[i]).Index;
        }

        return idx;
      }
    }

    public virtual int LastDel
    {
      get
      {
        return lastdel;
      }
    }

    public virtual int LastIns
    {
      get
      {
        return lastins;
      }
    }

    public virtual int LastUpd
    {
      get
      {
        return lastupd;
      }
    }

    /// <summary>
    /// Sum of the three counters from the latest store; e.g. 2 inserts, 1 update and 0 deletes give
    /// 3.
    /// </summary>
    public virtual int LastModified
    {
      get
      {
        return lastdel + lastins + lastupd;
      }
    }

    /// <summary>
    /// Counts only items whose state is neither OBJ_STORE_ERR nor OBJ_DELETED, so it can be below
    /// Count until removeDeleted runs.
    /// </summary>
    public virtual int RealSize
    {
      get
      {
        int i;
        int iSize = 0;
        PelteLinObject o;

        for (i=0; i<this.Count; i++)
        {
          o = (PelteLinObject)this[i];
          if (o.State != EDBState.OBJ_STORE_ERR && 
              o.State != EDBState.OBJ_DELETED)
            iSize++;
        }

        if (log.IsDebugEnabled) log.Debug("leaving PelteLinObjects.getRealSize() returning " + iSize);

        return iSize;
      }
    }

    /// <summary>
    /// The item type is resolved from this name on every read; the DateTime(0) timestamps stand for
    /// never read and never stored.
    /// </summary>
    public PelteLinObjects(string theObjectname) 
      {
      InitBlock();
      sObjectname = theObjectname;
      fFieldDefs  = new SWDataFieldDefs();

      fTSread     = new DateTime(0);
      fTSrefresh  = new DateTime(0);
      fTSstored   = new DateTime(0);
      fSQL        = "";
      fParentObj  = null;
      fUseSelection = false;
      }

    /// <summary>
    /// The item type is given directly, and readCollFromDB and readPagingFromDB use it in
    /// preference to sObjectname.
    /// </summary>
    public PelteLinObjects(Type theObjectname) 
      {
      InitBlock();
      tObjectname = theObjectname;
      fFieldDefs  = new SWDataFieldDefs();

      fTSread     = new DateTime(0);
      fTSrefresh  = new DateTime(0);
      fTSstored   = new DateTime(0);
      fSQL        = "";
      fParentObj  = null;
      fUseSelection = false;
      }

    /// <summary>
    /// Instantiates classType through its public parameterless constructor by reflection; throws
    /// UnauthorizedAccessException when the type has no public constructor and
    /// MethodAccessException when none of them is parameterless.
    /// </summary>
    public Object CreateNewInstance( Type classType )
    {
      Object retobj = null;
      Type[] types = new Type[0] ; // type array for to instantiate the class
      ConstructorInfo[] theConstructorInfo = null;

      theConstructorInfo = classType.GetConstructors();
      if ( theConstructorInfo.Length == 0 )
        throw new UnauthorizedAccessException();

      // The throw fires only while checking the last constructor, so a parameterless one anywhere
      // in the array is still found first.
      for ( int i = 0 ; i < theConstructorInfo.Length ; i++ )
      {
        ParameterInfo[] paramInfo = theConstructorInfo[i].GetParameters();
        // retrieve default constructor
        if ( paramInfo.Length == 0 )
        {
            // create a new object
            retobj = classType.GetConstructor(types).Invoke(new object[]{});
            break;
        }
        else
        {
            // do we run out of constructors?
            if ( i == theConstructorInfo.Length - 1 )
                throw new MethodAccessException();
        }
      }
      return retobj;
    }

    /// <summary>
    /// Methode zum Lesen der Objekte aus einer Tabelle/Query aus der DB.
    /// Parameter: SJDBProperty
    /// </summary>
    public virtual bool readCollFromDB(SJDBProperty dbp, string sDoSQL)
    {
      // A timeout of -1 leaves the command's own timeout unchanged.
      return readCollFromDB(dbp, sDoSQL, -1);
    }

    /// <summary>
    /// Methode zum Lesen der Objekte aus einer Tabelle/Query aus der DB.
    /// Parameter: SJDBProperty
    /// </summary>
    public virtual bool readCollFromDB(SJDBProperty dbp, string sDoSQL, int commandTimeout)
    {
      if (log.IsDebugEnabled) log.Debug("called PelteLinObjects.readCollFromDB('" + sDoSQL + "')...");

      bool bOK = false;
      // A null dbp is only logged; dbp.SJQuery below runs outside the try, so a null dbp throws
      // NullReferenceException to the caller instead of returning false.
      if (dbp == null) log.Error(" readCollFromDB() dbp is null!");

      // The list is emptied before the query runs, so after an error it holds only the items read
      // up to that point.
      Clear();

      SJQuery wkQuery = dbp.SJQuery;
      if (wkQuery == null) log.Error(" readCollFromDB() SJQuery is null!");
      try
      {
        // fSQL muss vor der aufgerufenen Methode sein, da readFromRecord das Feld fSQL
        // evtl. auslesen will
        fSQL = sDoSQL;
        wkQuery.SQL = fSQL;
        // Only zero or positive values reach the command; negative ones keep its default.
        if (commandTimeout >= 0)
          wkQuery.Statement.CommandTimeout = commandTimeout;
        wkQuery.open();

        Type tType;
        bool bReadAllOK = false;
        // Each row becomes one item whose index is this.Count before the Add, so indices run 0, 1,
        // 2 in read order.
        while (wkQuery.ResultSet.Read())
        {

          // tObjectname wins when set; otherwise Type.GetType with throwOnError true throws for an
          // unknown name, and the catch turns that into a false result.
          if (this.tObjectname != null)
          {
            tType = this.tObjectname;
          }
          else
          {
            tType = Type.GetType(sObjectname, true);
          }
          PelteLinObject o = (PelteLinObject)CreateNewInstance(tType);
          o.initObject(this, this.Count);



          // bReadAllOK is set when any record fails to load, yet that item is still added, so the
          // list holds every row while the method returns false.
          if (!o.readFromRecord(dbp, wkQuery.ResultSet))
            bReadAllOK = true;
          this.Add(o);
        }

        if (log.IsDebugEnabled) log.Debug(" readCollFromDB() has read " + Convert.ToString(this.Count) + " objects.");

        // A fresh read means nothing has been stored since, so fTSstored goes back to DateTime(0).
        fTSread    = DateTime.Now;
        fTSstored  = new DateTime(0);

        bOK = !bReadAllOK;
      }
      catch (Exception e)
      {
        log.Error("Error in PelteLinObjects::readCollFromDB: " + e.Message, e);
        if (wkQuery!=null) log.Error(" used statement: '" + wkQuery.SQL + "'");
        bOK = false;
      }

      // The query is freed on both the success and the failure path before the result is returned.
      if (wkQuery!=null) wkQuery.setFree();
      return bOK;
    }

    /// <summary>
    /// Runs CountQuery at most once per PartQuery and caches the result; a missing query or a
    /// failing count yields 0, which is cached as well, so later calls do not retry until PartQuery
    /// is set again.
    /// </summary>
    public virtual int getTotalRecords(SJDBProperty dbp)
    {
      if (totalAtParts < 0)
      {
        if (countQuery != null && !countQuery.Equals(""))
        {
          try
          {
            totalAtParts = dbp.getInt(countQuery, "anz");
          }
          catch (Exception e)
          {
            log.Error("Error in PelteLinObjects::getTotalRecords: " + e.Message, e);
            totalAtParts = 0;
          }
        }
        else
        {
          log.Warn("  getTotalRecords has no countQuery");
          totalAtParts = 0;
        }
      }

      if (log.IsDebugEnabled) log.Debug("leaving PelteLinObjects.getTotalRecords() returning " + totalAtParts);

      return totalAtParts;
    }

    /// <summary>
    /// Methode zum Lesen eines Ausschnitts (Parts) an Objekte aus einer Tabelle/Query aus der DB.
    /// Parameter: SJDBProperty, Startposition, Anzahl ab Startposition
    /// </summary>
    public virtual bool readPartFromDB(SJDBProperty dbp, int pos, int cnt)
    {
      if (log.IsDebugEnabled) log.Debug("called PelteLinObjects.readPartFromDB(pos=" + pos + ", cnt=" + cnt + ")...");

      bool bOK = false;
      // Positions are one-based, so 0 is taken as 1.
      if (pos == 0) pos = 1;
      Clear();

      SJQuery wkQuery = dbp.SJQuery;
      if (wkQuery == null) log.Error(" readPartFromDB() SJQuery is null!");

      try
      {
        // An empty partQuery throws here, and the catch logs it and returns false.
        if ("".Equals(partQuery))
          throw new PelteLinException("readPartFromDB: no query set.");

        // Wraps partQuery in a ROWNUM window that keeps rows pos to pos+cnt-1; e.g. pos 11, cnt 10
        // gives rownum < 21 and r >= 11, rows 11 to 20. With cnt 0 the window is empty.
        fSQL = "select * from (select a.*, rownum r from (" + partQuery + ") a where rownum < " + (pos + cnt) + ") b where r >= " + pos;
        wkQuery.SQL = fSQL;
        wkQuery.open();

        if (log.IsDebugEnabled) log.Debug(" readPartFromDB() query open: '" + fSQL + "'");

        bool bReadAllOK = false;
        while (wkQuery.ResultSet.Read())
        {
          Type tType = Type.GetType(sObjectname);
          PelteLinObject o = (PelteLinObject)CreateNewInstance(tType);
          o.initObject(this, this.Count);
          if (!o.readFromRecord(dbp, wkQuery.ResultSet))
            bReadAllOK = true;
          this.Add(o);
        }

        if (log.IsDebugEnabled) log.Debug(" readPartFromDB() has read " + Convert.ToString(this.Count) + " objects.");

        fTSread    = DateTime.Now;
        fTSstored  = new DateTime(0);

        bOK = !bReadAllOK;
      }
      catch (Exception e)
      {
        log.Error("Error in PelteLinObjects::readPartFromDB: " + e.Message, e);
        if (wkQuery!=null) log.Error(" used statement: '" + wkQuery.SQL + "'");
        bOK = false;
      }

      if (wkQuery!=null) wkQuery.setFree();
      return bOK;
    }

    /// <summary>
    /// Methode zum Lesen als Part von Objekt aus der DB.
    /// Parameter: SJDBProperty, PartQuery, CountQuery
    /// </summary>
    public virtual bool readCollFromDBasPart(SJDBProperty dbp, string partQry, string countQry)
    {
      if (log.IsDebugEnabled) log.Debug("called PelteLinObjects.readCollFromDBasPart('" + partQry + "', '" + countQry + "')...");

      // Goes through the property setters so the cached total is reset, then reads the first page;
      // listlen must already be set, since it is passed on as the page size.
      PartQuery = partQry;
      CountQuery = countQry;
      listpos    = 0;
      
      return readPartFromDB(dbp, listpos, listlen);
    }

    /// <summary>
    /// Returns the first item whose ID field equals sID, skipping OBJ_STORE_ERR and OBJ_DELETED
    /// items, or null.
    /// </summary>
    public virtual PelteLinObject findObjectByID(string sID)
    {
      if (log.IsDebugEnabled) log.Debug("called PelteLinObjects.findObjectByID('" + sID + "')...");

      PelteLinObject oFound = null;

      for (int i=0;i<this.Count; i++)
      {
      	if (((PelteLinObject)this[i]).State != EDBState.OBJ_STORE_ERR && 
      	    ((PelteLinObject)this[i]).State != EDBState.OBJ_DELETED && 
      	    ((PelteLinObject)this[i]).Fields.ID.Equals(sID))
        {
      	  oFound = (PelteLinObject)this[i];
      	  break;
      	}
      }

      if (log.IsDebugEnabled)
        if (oFound == null) log.Debug("PelteLinObjects.findObjectByID found none.");
        else                log.Debug("PelteLinObjects.findObjectByID found an object.");

      return oFound;
    }

    /// <summary>
    /// Matches by reference and ignores the item's state, unlike the other find methods; returns
    /// null when obj is not in the list.
    /// </summary>
    public virtual PelteLinObject findObject(PelteLinObject obj)
    {
      PelteLinObject oFound = null;

      for (int i=0;i<this.Count; i++)
      {
      	if (this[i] == obj)
        {
      	  oFound = (PelteLinObject)this[i];
      	  break;
      	}
      }

      if (log.IsDebugEnabled)
        if (oFound == null) log.Debug("PelteLinObjects.findObject found none.");
        else                log.Debug("PelteLinObjects.findObject found an object.");

      return oFound;
    }

    /// <summary>
    /// Methode zum Lesen eines Ausschnitt (Part) an Objekte aus einer Tabelle/Query aus der DB.
    /// Parameter: SJDBProperty, Startposition, Anzahl ab Startposition, Tabellenname, ORDER BY, WHERE
    /// </summary>
    public virtual bool readPagingFromDB(SJDBProperty dbp, int pos, int cnt, string tablename, string order, string where_with_where)
    {
      if (log.IsDebugEnabled) log.Debug("called PelteLinObjects.readPagingFromDB(pos=" + pos + ", cnt=" + cnt + ", tablename=" + tablename + ", order=" + order + ", where=" + where_with_where + "...");

      bool bOK = false;
      if (pos == 0) pos = 1;
      Clear();

      SJQuery wkQuery = dbp.SJQuery;
      if (wkQuery == null) log.Error(" readPagingFromDB() SJQuery is null!");

      try
      {
        // Numbers the rows of tablename by order with ROW_NUMBER; where_with_where must carry its
        // own WHERE keyword. pos 1 and cnt 10 select row numbers 1 to 10 inclusive.
        fSQL = "WITH Ordered AS (SELECT ROW_NUMBER() OVER (ORDER BY " + order + 
          ") AS RowNumber, * FROM "+ tablename + " " + where_with_where + ")";
        fSQL = fSQL +
              "SELECT * FROM Ordered WHERE RowNumber between " + pos + " and " + (pos+cnt-1) + ";";
        
        wkQuery.SQL = fSQL;
      
        wkQuery.open();

        if (log.IsDebugEnabled) log.Debug(" readPagingFromDB() query open: '" + fSQL + "'");

        bool bReadAllOK = false;
        while (wkQuery.ResultSet.Read())
        {
          Type tType;

          if (tObjectname != null)
          {
            tType = this.tObjectname;
          }
          else
          {
            tType = Type.GetType(sObjectname, true);
          }

          PelteLinObject o = (PelteLinObject)CreateNewInstance(tType);
          o.initObject(this, this.Count);
          if (!o.readFromRecord(dbp, wkQuery.ResultSet))
            bReadAllOK = true;
          this.Add(o);
        }

        if (log.IsDebugEnabled) log.Debug(" readPagingFromDB() has read " + Convert.ToString(this.Count) + " objects.");

        fTSread    = DateTime.Now;
        fTSstored  = new DateTime(0);

        bOK = !bReadAllOK;
      }
      catch (Exception e)
      {
        log.Error("Error in PelteLinObjects::readPagingFromDB: " + e.Message, e);
        if (wkQuery!=null) log.Error(" used statement: '" + wkQuery.SQL + "'");
        bOK = false;
      }

      if (wkQuery!=null) wkQuery.setFree();
      return bOK;
    }

    /// <summary>
    /// Compares the named field's string form with sVal, exactly and case-sensitively, and returns
    /// the first live match or null.
    /// </summary>
    public virtual PelteLinObject findObjectByVal(string sField, string sVal)
    {
      if (log.IsDebugEnabled) log.Debug("called PelteLinObjects.findObjectByVal(field='" + sField + "', value='" + sVal + "')...");

      PelteLinObject oFound = null;

      for (int i=0;i<this.Count; i++)
      {
      	if (((PelteLinObject)this[i]).State != EDBState.OBJ_STORE_ERR && 
      	    ((PelteLinObject)this[i]).State != EDBState.OBJ_DELETED && 
      	    ((PelteLinObject)this[i]).getFieldByName(sField).AsString.Equals(sVal))
        {
      	  oFound = (PelteLinObject)this[i];
      	  break;
      	}
      }

      if (log.IsDebugEnabled)
        if (oFound == null) log.Debug("PelteLinObjects.findObjectByVal found none.");
        else                log.Debug("PelteLinObjects.findObjectByVal found an object.");

      return oFound;
    }

    /// <summary>
    /// Matches the item's Index value rather than its list position, returning the first live item
    /// with that index or null.
    /// </summary>
    public virtual PelteLinObject findObjectByIndex(int idx)
    {
      if (log.IsDebugEnabled) log.Debug("called PelteLinObjects.findObjectByIndex(" + idx + ")...");

      PelteLinObject oFound = null;

      for (int i=0; i<this.Count; i++)
      {
      	if (((PelteLinObject)this[i]).State != EDBState.OBJ_STORE_ERR && 
      	    ((PelteLinObject)this[i]).State != EDBState.OBJ_DELETED && 
      	    ((PelteLinObject)this[i]).Index == idx)
        {
      	  oFound = (PelteLinObject)this[i];
      	  break;
      	}
      }

      if (log.IsDebugEnabled)
        if (oFound == null) log.Debug("PelteLinObjects.findObjectByIndex found none.");
        else                log.Debug("PelteLinObjects.findObjectByIndex found an object.");

      return oFound;
    }

    /// <summary>
    /// Returns the first live item in list order with a larger Index, else the nearest live one
    /// below idx. E.g. live indices 0, 1, 3 and idx 3 find nothing above; the downward search
    /// misses 2 and returns the item with index 1. Each downward step rescans the whole list.
    /// </summary>
    public virtual PelteLinObject findObjectByIndexNext(int idx)
    {
      if (log.IsDebugEnabled) log.Debug("called PelteLinObjects.findObjectByIndexNext(" + idx + ")...");

      PelteLinObject oFound = null;
      
      for (int i=0;i<this.Count;i++)
      {
        if (((PelteLinObject)this[i]).State != EDBState.OBJ_STORE_ERR && 
            ((PelteLinObject)this[i]).State != EDBState.OBJ_DELETED && 
            ((PelteLinObject)this[i]).Index > idx)
        {
          oFound = (PelteLinObject)this[i];
          break;
        }
      }
      
      if (oFound == null)
      {
        PelteLinObject wk;
        for (int i=idx-1;i>=0;i--)
        {
          wk = this.findObjectByIndex(i);
          if (wk != null)
          {
            oFound = wk;
            break;
          }
        }
      }
      
      if (log.IsDebugEnabled)
        if (oFound == null) log.Debug("PelteLinObjects.findObjectByIndexNext found none.");
        else                log.Debug("PelteLinObjects.findObjectByIndexNext found an object.");

      return oFound;
    }

    /// <summary>
    /// Stores each item through storeInRecord, then removes the items that ended up OBJ_DELETED.
    /// Because &amp;&amp; short-circuits, once one item returns false the later items are not
    /// stored in this call.
    /// </summary>
    public virtual bool storeCollInDB(SJDBProperty dbp)
    {
      bool bAllOK = true;
      this.lastdel = 0;
      this.lastins = 0;
      this.lastupd = 0;

      try
      {
        if (log.IsDebugEnabled) log.Debug("StoreCollInDB: now storing necessary items out of " + Convert.ToString(this.Count));

        for (int i=0; i<this.Count; i++)
        {
          bAllOK = bAllOK && ((PelteLinObject)this[i]).storeInRecord(dbp);
        }

        fTSstored = DateTime.Now;

        if (log.IsDebugEnabled) log.Debug(" Results --> out of " + Convert.ToString(this.Count) + ": inserted=" + lastins + ", updated=" + lastupd + ", deleted=" + lastdel);

        // Runs only when no exception was thrown, so after a throw the deleted items stay in the
        // list.
        removeDeleted();
      }
      catch (Exception e)
      {
        log.Error("Error in PelteLinObjects.storeCollInDB.", e);
        bAllOK = false;
      }

      return bAllOK;
    }

    /// <summary>
    /// True only when obj is in the list by reference and is neither OBJ_STORE_ERR nor OBJ_DELETED.
    /// </summary>
    public virtual bool isInCollAndNotDeleted(PelteLinObject obj)
    {
      bool bRet = false;

      for (int i=0; i<this.Count; i++)
      {
      	if (this[i] == obj)
        {
          if (((PelteLinObject)this[i]).State != EDBState.OBJ_STORE_ERR && 
              ((PelteLinObject)this[i]).State != EDBState.OBJ_DELETED)
            bRet = true;
          break;
        }
      }

      return bRet;
    }

    /// <summary>
    /// Handles obj by state: a new item has never been stored and is only dropped from the list. An
    /// unchanged one is marked OBJ_STORE_ERR and the whole collection is stored. Already deleted
    /// items are only logged, and any other state leaves the object as it is and returns true.
    /// </summary>
    public virtual bool deleteObject(SJDBProperty dbp, PelteLinObject obj)
    {
      bool bOK = true;

      try
      {
        switch (obj.State)
        {
        case EDBState.OBJ_NEW         : // new objects will be directly removed
                                        log.Debug("Object to delete is new...");
                                        RemoveAt(obj.Index); break;
        case EDBState.OBJ_UNCHANGED   : obj.State = EDBState.OBJ_STORE_ERR;  // mark as to be deleted.
                                        // Storing here writes every pending change in the
                                        // collection, not only this deletion.
                                        if (!this.storeCollInDB(dbp))
                                        {
                                            log.Error("Saving data after deletion failed.");
                                            bOK = false;
                                        }
                                        else
                                        {
                                          // at this point the object might be already out of the collection, as of the former save operation remove dropped it out!
                                          if (obj.State == EDBState.OBJ_DELETED)
                                          {
                                            log.Debug("Remove deleted object from collection...");
                                            RemoveAt(obj.Index);
                                          }
                                        }
                                        break;
        case EDBState.OBJ_STORE_ERR   :
        case EDBState.OBJ_DELETED     : log.Info("Object already deleted..."); break;
        }
      }
      catch (Exception e)
      {
        log.Error("Error in PelteLinObjects::deleteObject.", e);
        bOK = false;
      }

      if (log.IsDebugEnabled) log.Debug("leaving PelteLinObjects.deleteObject() returning " + bOK);

      return bOK;
    }

    /// <summary>
    /// i only advances when nothing was removed, because RemoveAt shifts the next item into
    /// position i; e.g. deleted items at 3 and 4 are both removed while i stays 3.
    /// </summary>
    public virtual void removeDeleted()
    {
      int i = 0;

      while (i < this.Count)
      {
      	if (((PelteLinObject)this[i]).State == EDBState.OBJ_DELETED)
        {
          this.RemoveAt(i);  // so Array is implicitly shortened :^)
        }
        else
      	  i++;
      }
    }

    /// <summary>
    /// Writes sVal into the named field of each item, deleted ones included, and marks changed only
    /// the items whose value differed.
    /// </summary>
    public virtual void integrateToFamily(string sFieldname, string sVal)
    {
      if (log.IsDebugEnabled) log.Debug("called PelteLinObjects.integrateToFamily(field='" + sFieldname + "', value='" + sVal + "')...");

      for (int i=0;i<this.Count; i++)
      {
      	if (!((PelteLinObject)this[i]).getFieldByName(sFieldname).AsString.Equals(sVal))
        {
        	((PelteLinObject)this[i]).getFieldByName(sFieldname).putAsString(sVal);
        	((PelteLinObject)this[i]).setChanged(true);
        }
      }
    }

    /// <summary>
    /// Acts only on items whose two fields already equal sVal1 and sVal2, writing the same values
    /// back and marking those items changed.
    /// </summary>
    public virtual void integrateToFamily(string sFieldname1, string sVal1, string sFieldname2, string sVal2)
    {
      if (log.IsDebugEnabled) log.Debug("called PelteLinObjects.integrateToFamily(field1='" + sFieldname1 + "', value1='" + sVal1 + "', field2='" + sFieldname2 + "', value2='" + sVal2 + "')...");

      for (int i=0;i<this.Count; i++)
      {
      	if (((PelteLinObject)this[i]).getFieldByName(sFieldname1).AsString.Equals(sVal1) &&
      		((PelteLinObject)this[i]).getFieldByName(sFieldname2).AsString.Equals(sVal2))
        {
        	((PelteLinObject)this[i]).getFieldByName(sFieldname1).putAsString(sVal1);
        	((PelteLinObject)this[i]).getFieldByName(sFieldname2).putAsString(sVal2);
        	((PelteLinObject)this[i]).setChanged(true);
        }
      }
    }

    /// <summary>
    /// Flags each item regardless of its state.
    /// </summary>
    public virtual void selectAll()
    {
      if (log.IsDebugEnabled) log.Debug("called PelteLinObjects.selectAll()...");

      for (int i=0;i<this.Count; i++)
      {
      	((PelteLinObject)this[i]).Selected = true;
      }
    }

    public virtual void unselectAll()
    {
      if (log.IsDebugEnabled) log.Debug("called PelteLinObjects.unselectAll()...");

      for (int i=0;i<this.Count; i++)
      {
      	((PelteLinObject)this[i]).Selected = false;
      }
    }

    /// <summary>
    /// Like ListposPageStart but capped by the database total from getTotalRecords instead of
    /// Count; e.g. listpos 20 with 23 records gives 21.
    /// </summary>
    public virtual int getListposPageStartPart(SJDBProperty dbp)
    {
      int wkPos;

      if (listpos+1 < this.getTotalRecords(dbp))
        wkPos = listpos+1;
      else
        wkPos = this.getTotalRecords(dbp);

      if (log.IsDebugEnabled) log.Debug("leaving PelteLinObjects.getListposPageStartPart() returning " + wkPos);

      return wkPos;
    }

    /// <summary>
    /// Capped by the database total; listpos 20, listlen 10 and 23 records give 23.
    /// </summary>
    public virtual int getListposPageEndPart(SJDBProperty dbp)
    {
      int wkPos;

      if (listpos+listlen < this.getTotalRecords(dbp))
        wkPos = listpos+listlen;
      else
        wkPos = this.getTotalRecords(dbp);

      if (log.IsDebugEnabled) log.Debug("leaving PelteLinObjects.getListposPageEndPart() returning " + wkPos);

      return wkPos;
    }

    /// <summary>
    /// True on the last page, when the capped end equals the total; with no CountQuery the total is
    /// 0, so the result is true.
    /// </summary>
    public virtual bool isEndReachedPart(SJDBProperty dbp)
    {
      bool  bEndReached;

      bEndReached = (this.getListposPageEndPart(dbp) == this.getTotalRecords(dbp));

      if (log.IsDebugEnabled) log.Debug("leaving PelteLinObjects.isEndReachedPart() returning " + bEndReached);

      return bEndReached;
    }

    /// <summary>
    /// Moves listpos forward one page only when another page starts before Listsize, and returns
    /// whether it moved. E.g. listpos 10, listlen 10, Listsize 25 moves to 20; from 20 it stays,
    /// since 30 is not below 25.
    /// </summary>
    public virtual bool nextParts()
    {
      bool bAllOK = false;

      if (listpos + listlen < this.Listsize)
      {
        listpos += listlen;
        bAllOK   = true;
      }

      // If listpos was set at or past the end, it is put one page before Listsize.
      if (listpos >= this.Listsize)
        listpos = this.Listsize - listlen;

      if (log.IsDebugEnabled) log.Debug("leaving PelteLinObjects.nextParts() returning " + bAllOK);

      return bAllOK;
    }

    /// <summary>
    /// Steps back one page and clamps at zero; listpos 5 with listlen 10 goes to 0 and still
    /// returns true.
    /// </summary>
    public virtual bool prevParts()
    {
      bool bAllOK = false;

      if ((listpos) > 0)
      {
        listpos -= listlen;
        bAllOK   = true;
      }

      if (listpos < 0 ) listpos = 0;

      if (log.IsDebugEnabled) log.Debug("leaving PelteLinObjects.prevParts() returning " + bAllOK);

      return bAllOK;
    }

    /// <summary>
    /// Laden des nächsten Ausschnitt (Part) an Objekten aus einer Tabelle/Query aus der DB.
    /// +Parameter: SJDBProperty
    /// </summary>
    public virtual bool loadNextParts(SJDBProperty dbp)
    {
      // Advances listpos one page while the database total leaves room, clamps it to the last
      // page, then reads it; listpos is zero-based, so listpos + 1 is passed. E.g. listpos 0,
      // listlen 10 and 35 records read positions 11 to 20.
      bool bAllOK = false;

      if (listpos + listlen < this.getTotalRecords(dbp))
      {
        listpos += listlen;
      }

      if (listpos >= this.getTotalRecords(dbp))
        listpos = this.getTotalRecords(dbp) - listlen;

      try
      {
        bAllOK = this.readPartFromDB(dbp, listpos + 1, listlen);
      }
      catch (Exception e)
      {
        log.Error("loadNextParts failed.", e);
      }

      if (log.IsDebugEnabled) log.Debug("leaving PelteLinObjects.loadNextParts() returning " + bAllOK);

      return bAllOK;
    }

    public virtual bool loadPrevParts(SJDBProperty dbp)
    {
      // Steps listpos back one page, clamped at zero, and reloads from listpos through
      // readPartFromDB, which reads position 0 as 1.
      bool bAllOK = false;

      if ((listpos) > 0)
      {
        listpos -= listlen;
      }

      if (listpos < 0) listpos = 0;

      try
      {
        bAllOK = this.readPartFromDB(dbp, listpos, listlen);
      }
      catch (Exception e)
      {
        log.Error("loadPrevParts failed.", e);
      }

      if (log.IsDebugEnabled) log.Debug("leaving PelteLinObjects.loadPrevParts() returning " + bAllOK);

      return bAllOK;
    }

    public virtual void addDel()
    {
      // These feed LastDel, LastIns, LastUpd and LastModified; storeCollInDB zeroes them before
      // each store.
      this.lastdel++;
    }

    public virtual void addIns()
    {
      this.lastins++;
    }

    public virtual void addUpd()
    {
      this.lastupd++;
    }

    /// <summary>
    /// Marks every live item OBJ_NEW, leaving OBJ_STORE_ERR and OBJ_DELETED items as they are.
    /// </summary>
    public virtual void setAllNew()
    {
      if (log.IsDebugEnabled) log.Debug("called PelteLinObjects.setAllNew()...");

      for (int i=0;i<this.Count; i++)
      {
      	if (((PelteLinObject)this[i]).State != EDBState.OBJ_STORE_ERR && 
      	    ((PelteLinObject)this[i]).State != EDBState.OBJ_DELETED)
        {
      	  ((PelteLinObject)this[i]).State = EDBState.OBJ_NEW;
      	}
      }
    }

    /// <summary>
    /// Items never stored (OBJ_NEW) or already OBJ_DELETED become OBJ_DELETED, so removeDeleted
    /// just drops them; all others become OBJ_STORE_ERR, the state deleteObject uses to mark an
    /// item as to be deleted.
    /// </summary>
    public virtual void setAllDel()
    {
      if (log.IsDebugEnabled) log.Debug("called PelteLinObjects.setAllDel()...");

      for (int i=0; i<this.Count; i++)
      {
      	int state = ((PelteLinObject)this[i]).State;
      	if (state == EDBState.OBJ_NEW || state == EDBState.OBJ_DELETED)
      	{
      	  ((PelteLinObject)this[i]).State = EDBState.OBJ_DELETED;
      	}
        else
      	{
      	  ((PelteLinObject)this[i]).State = EDBState.OBJ_STORE_ERR;
      	}
      }
    }

    /// <summary>
    /// Logs each item at Info level through its own logObject with showOrg passed on, and logs null
    /// entries instead of calling them.
    /// </summary>
    public virtual void logObjects(bool showOrg)
    {
      if (this.Count > 0)
      {
        log.Info("Logging all " + this.Count + " objects of " + this.FieldDefs.Tablename + "\n---------------------------");
        for (int i=0; i<this.Count; i++)
        {
          log.Info("  item no " + i + ": ");

          if (this[i] != null)
          {
            ((PelteLinObject)this[i]).logObject(showOrg);
          }
          else
          {
            log.Info("   object is null!");
          }
        }
      }
      else
      {
        log.Info("No items of " + this.FieldDefs.Tablename);
      }
    }

    /// <summary>
    /// Joins the items' JSON with commas inside brackets; an empty list gives [].
    /// </summary>
    public virtual string toJSON()
    {
      string t = string.Empty;
      foreach (PelteLinObject o in this)
      {
        t = t + (String.IsNullOrEmpty(t) ? string.Empty : ",") + o.toJSON();
      }
      return "[" + t + "]";
    }

    /// <summary>
    /// Merges a JSON array into the list, matching items by the first field of type IDID. An empty
    /// string or [] marks every item through setAllDel. All existing items must be of type T, since
    /// they are cast to T.
    /// </summary>
    public virtual void fromJSON<T>(string json) where T : PelteLinObject, new()
    {
      if (string.IsNullOrEmpty(json) || json == "[]")
      {
        this.setAllDel();
        return;
      }
      log.Debug("PelteLinObjects.fromJSON called with: " + json);
      string idf = string.Empty;

      foreach (SWDataFieldDef fd in this.fFieldDefs)
      {
        if (fd.Fieldtype == EFieldtype.IDID)
        {
          idf = fd.Fieldname;
          break;
        }
      }

      if (!string.IsNullOrEmpty(idf))
      { 
        // Strips the leading [{ and trailing }] and splits on },{, then each piece gets its braces
        // back; e.g. [{a},{b}] gives a},{b, then {a} and {b}.
        string obs = json.Substring(2, (json.Length-4));
        string[] splitArray = obs.Split(new string[] { @"},{" }, StringSplitOptions.RemoveEmptyEntries);
        ArrayList ids = new ArrayList();

        foreach (string sN in splitArray)
        {
          T oN = new T();
          oN.initObject(this);
          oN.fromJSON("{" + sN + "}");
          
          string nV = oN.getFieldByName(idf).AsString;
          // Each parsed ID is recorded, an empty one included, so the pass below does not mark
          // items whose ID is empty.
          ids.Add(nV); 
          
          // An empty ID means a new record, which is appended. A set ID replaces the item with
          // that ID by the parsed object, as unchanged with its original data captured; if no item
          // has that ID, the parsed object is dropped.
          if (string.IsNullOrEmpty(nV))
          {
            this.Add(oN);
          }
          else
          {
            oN.State = EDBState.OBJ_UNCHANGED; // as it is saved, this should be the only concern.
            oN.setOrgData();
            for (int i=0; i<this.Count; i++)
            {
              T o = (T)this[i];
              if (o.getFieldByName(idf).AsString == nV)
              {
                this[i] = oN;
                break;
              }
            }
          }
          
        }

        // Handle deletion
        for (int i=0; i<this.Count; i++)
        {
          // Any item whose ID is not among the parsed IDs is set to OBJ_STORE_ERR, the state used
          // to mark items as to be deleted.
          bool foundOn = false;
          foreach (string nV in ids)
          {
            T o = (T)this[i];
            if (o.getFieldByName(idf).AsString == nV)
            {
              foundOn = true;
              break;
            }
          }
          if (!foundOn) 
          {
            T o = (T)this[i];
            o.State = EDBState.OBJ_STORE_ERR;
          }
        }


      }
      else
      {
        // Without an IDID field the list is left unchanged.
        log.Error("Unable to determine IDField!");
      }
    }
  }
}
