/*
 * Tracks one activation-key record and decides whether its key may be used again, based on the
 * record's own lock, expiry, version and try-count fields. isKeyOk is the consuming check: when it
 * allows a use, it increments Tries and fills in the supplied History record, while checkKeyOk
 * only returns a status code. History rows are loaded by readHistories through readAllData, and
 * storeAllData links them to this record's ID and writes them back. removeTry deletes one
 * request's History rows and then lowers Tries. readAllData and storeAllData leave exceptions to
 * the caller.
 */
using System.IO;using System.Xml.XPath;using System.Xml;using AjaxPro;using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;


using System.Reflection;
using log4net;
using log4net.Core;
using log4net.Appender;
using log4net.Layout;

using PelteLin.NET;

using System.Data.SqlClient;
using System.Data.Odbc;
namespace DraleLia
{
	public class WASActivation : PelteLinObject
	{
	private static readonly log4net.ILog log = log4net.LogManager.GetLogger(
 System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

	/// <summary>
	/// Replaced with a freshly loaded collection on each readHistories call; storeAllData saves
	/// whatever collection is current.
	/// </summary>
	private Histories histories;
	public WASActivation ()
	{
		InitBlock ();
		histories = new Histories ();
	}
	private void InitBlock ()
	{
	}
	public bool isKeyOk(int maxTries, int idxWASRequest, History hist) {
	  bool ok = false;
	  log.Debug ("isKeyOk()...");
	  if (getFieldByName ("IsLocked").AsBoolean) {
	    log.Info("Key '" + getFieldByName("Entrykey").AsString + "' is locked!");
	    ok = false;
	  } else if (!getFieldByName ("ExpiresAt").Null && getFieldByName("ExpiresAt").AsDate.Date < DateTime.Now.Date) {
	     log.Info("Key '" + getFieldByName("Entrykey").AsString + "' has expired!");
	     ok = false;
	  } else {
			// A nonzero MaxTries field overrides the caller's default, and -1 means unlimited. For
			// example, a default of 3 with a field of 5 gives 5, and a field of 0 keeps 3.
			int done_maxtries = maxTries;
			if (getFieldByName ("MaxTries").AsInteger != 0) {
			    done_maxtries = getFieldByName ("MaxTries").AsInteger;
			    log.Info ("Using MaxTries-value " + Convert.ToString (done_maxtries) + " for this WASActivation.");
			}
	    
	    // With Tries at 4 and a limit of 5 the use is allowed; with a limit of -1 any Tries count
	    // passes.
	    if (getFieldByName("Tries").AsInteger < done_maxtries || done_maxtries == -1) {
	      log.Info("Key found but another usage is allowed.");
	      ok = true;
	      /// Increase Tries already here: otherwise if 5 parallel instalations started, all instalations would have had the same code
	      getFieldByName("Tries").AsInteger = getFieldByName("Tries").AsInteger + 1;
	      // The history row records the count after the increment, so the first allowed use is
	      // recorded as try 1.
	      hist.getFieldByName("Try").AsInteger = getFieldByName("Tries").AsInteger;
	      hist.getFieldByName("Result").AsInteger = 1; /// maybe already success; later 8 in Activation fails, 3 in ClientAPI fails or 9 if all is OK
	      hist.getFieldByName("idxWASActivation").AsInteger =  getFieldByName("idWASActivation").AsInteger;
	    } else {
				log.Info ("Key '" + getFieldByName ("Entrykey").AsString + "' has exceeded the allowed tries (" + done_maxtries + ").");
	      ok = false;
	    }
	  }
    return ok;
	}
	
	/// <summary>
	/// Returns 0 when tries remain, 1 for an unlimited key, -1 when exhausted, -2 if locked, -4 if
	/// expired and -5 if the version is outdated, and sets isAbused from the IsAbused field. Unlike
	/// isKeyOk, it changes no fields.
	/// </summary>
	public int  checkKeyOk(int maxTries, ref bool isAbused, string currentversion) {
	  isAbused = getFieldByName("IsAbused").AsInteger == 1;
	  int retVal = -3;
	  log.Debug ("ckeckKeyOk()...");
	  if (getFieldByName ("IsLocked").AsBoolean) {
	    log.Info("Key '" + getFieldByName("Entrykey").AsString + "' is locked!");
	    retVal = -2;
	  } else if (!getFieldByName ("ExpiresAt").Null && getFieldByName("ExpiresAt").AsDate.Date < DateTime.Now.Date) {
	     log.Info("Key '" + getFieldByName("Entrykey").AsString + "' has expired!");
	     retVal = -4;
	  } else if (LPUtils.IsVersionOutdated(getFieldByName("MaxVersion").AsString, currentversion)) {
	     log.Info("Version " + getFieldByName("MaxVersion").AsString + " is outdated(" + currentversion + ")!");
	     retVal = -5;
	  } else {
			int done_maxtries = maxTries;
			if (getFieldByName ("MaxTries").AsInteger != 0) {
			    done_maxtries = getFieldByName ("MaxTries").AsInteger;
			    log.Info ("Using MaxTries-value " + Convert.ToString (done_maxtries) + " for this WASActivation.");
			}
	    
	    // A limit of -1 only reaches the unlimited branch when Tries is not below -1, so such keys
	    // normally return 1 rather than 0.
	    if (getFieldByName("Tries").AsInteger < done_maxtries) {
	      log.Info("(Another) usage is allowed.");
	      retVal = 0;
	    } else if (done_maxtries== -1) {
	      log.Info("Key found but infinite usage is allowed.");
	      retVal = 1;
	    } else {
				log.Info ("Key '" + getFieldByName ("Entrykey").AsString + "' has exceeded the allowed tries (" + done_maxtries + ").");
	      retVal = -1;
	    }
	  }
    return retVal;
	}
	  
	
	//try/catch done by calling function in WAS
	public bool readAllData(SJDBProperty dbp) {
	  bool success = true;
	  
	  log.Debug("called WASActivation.readAllData()...");
	  
	  if (success) success = readHistories (dbp);
	  log.Debug("WASActivation.readAllData leaving with " + success);
	  return success;
	}

	public bool readHistories(SJDBProperty dbp) {
	  
	  bool success = false;
	  
	  log.Debug("called WASActivation.readHistories()...");
	  
	  try {
	    histories = new Histories();
	    // Loads only the History rows whose idxWASActivation matches this record's ID.
	    if (histories.readCollFromDB (dbp, "select * from tblHistory where idxWASActivation = " + IDString)) {
	      log.Debug("   successful");
	      success = true;
	    } else {
	      log.Error("   failed!");
	    }
	  } catch (Exception x) {
	    log.Error("WASActivation.readHistories() failed.", x);
	  }
	  return success;
	}

	//try/catch done by calling function in WAS
	public bool storeAllData(SJDBProperty dbp) {
	  log.Debug("called WASActivation.storeAllData()...");
	  bool success = true;
	  
	  // Stamps every history in the collection with this record's ID before saving.
	  histories.integrateToFamily("idxWASActivation", IDString);
	  if (! histories.storeCollInDB(dbp)) {
	    log.Error("WASActivation.storeAllData: Saving of Histories failed.");
	    success = false;
	  }
	  return success;
	}

	public bool removeTry(SJDBProperty dbp) {
	  log.Debug("removeTry in WASActivation");
	  
	  bool success = true;
	  
	  try {
	    // The filter uses this record's own idxWASRequest field, and Tries is lowered only if the
	    // delete succeeds.
	    if (dbp.execQuery("delete from tblHistory  where idxWASActivation = " + getFieldByName("idWASActivation").AsInteger + " and idxWASRequest = " + getFieldByName("idxWASRequest").AsInteger)) {
	      log.Debug("deleted History entry successfully. Now reducing tries...");
	      
	      // Only the in-memory field changes; nothing in this method writes it to the database.
	      getFieldByName("Tries").AsInteger -= 1;
	      if (getFieldByName("Tries").AsInteger <= 0) {
	        log.Debug("WASActivation has to be removed...");
	        // Clamps Tries at zero so repeated removals cannot make it negative.
	        getFieldByName("Tries").AsInteger = 0;
	      } else {
	        log.Debug("WASActivation has now " + getFieldByName("Tries").AsInteger + " tries done.");
	      }
	    } else {
	      log.Error("Deleting from history failed.");
	      success = false;
	    }
	  } catch(Exception x) {
	    log.Error("removeTry failed.", x);
	    success = false;  
	  }
	  
	  return success;
	}  
	}
	
	
	
}
