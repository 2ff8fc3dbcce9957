/*
 * Stores one manually entered activation key as a new row in tblWASActivation. InsertIntoDB first
 * runs KeyAlreadyExists for the same project and key, then builds an INSERT whose column list
 * (Fields) and value list (Values) grow in step with the optional properties. AddValueParameters
 * binds the named parameters under the same conditions, and afterwards the highest activation id
 * is read back. It returns that id, -2 for an existing key or -1 on failure.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using PelteLin.NET;
using DraleLia;

using log4net;
using System.Reflection;

namespace MelriRa
{
  public class ManualActivation
  {
      
    #region private members
      
    private string sProject;
    private string sModuleId;
    private int iKeyType;
    private string sKey;
    private bool bIsLocked;
    /// <summary>
    /// -1 means not set: MaxTries and CheckLicenceDays are then left out of the INSERT entirely.
    /// </summary>
    private int iMaxTries = -1;
    private int iCheckLicenceDays = -1;
    /// <summary>
    /// Empty strings mean not set; ExternalGroup, ExternalId and Notice are only inserted when
    /// non-empty.
    /// </summary>
    private string sExternalGroup = "";
    private string sExternalId = "";
    private string sNotice = "";
    #endregion

    #region constants

    public static string sKey1 = "KEY_PART_1_PLACEHOLDER";
    public static string sKey3 = "KEY_PART_3_PLACEHOLDER";

    #endregion
      
    #region properties

    public string Project
    {
     get { return sProject;}
     set { sProject = value; }
    }
    public string ModuleId
    {
     get { return sModuleId;}
     set { sModuleId = value; }
    }
    public string Key
    {
     get { return sKey;}
     set { sKey = value; }
    }
    public string ExternalId
    {
     get { return sExternalId;}
     set { sExternalId = value; }
    }
    public string ExternalGroup
    {
     get { return sExternalGroup;}
     set { sExternalGroup = value; }
    }
    public string Notice
    {
     get { return sNotice;}
     set { sNotice = value; }
    }
    public int KeyType
    {
     get { return iKeyType;}
     set { iKeyType = value; }
    }
    public int MaxTries
    {
     get { return iMaxTries;}
     set { iMaxTries = value; }
    }
    public int CheckLicenceDays
    {
     get { return iCheckLicenceDays;}
     set { iCheckLicenceDays = value; }
    }
      public bool IsLocked
    {
     get { return bIsLocked;}
     set { bIsLocked = value; }
    }
    #endregion
    #region constructors

    public ManualActivation()
    {
      sProject = "";
      sModuleId = "";
      sKey = "";
      sExternalId = "";
      sExternalGroup = "";
      sNotice = "";
      iKeyType = -1;
      iMaxTries = -1;
      iCheckLicenceDays = -1;
      bIsLocked = false;
    }
    #endregion
      
    #region funktions

    /// <summary>
    /// Checks if the new activationKey already exists
    /// </summary>
    /// <returns>true, if key exists</returns>
    private bool KeyAlreadyExists()
    {
      // A database error is logged and reported as false, so InsertIntoDB then goes on to try the
      // insert.
      bool result = false;

      string theSQL = "SELECT * FROM tblWASActivation WHERE EntryKey = @EntryKey"
                      + " and Projectname = @Projectname";
      SqlConnection conn = new SqlConnection(ASConfiguration.ConnectionString);

      try
      {
        conn.Open();
       
        SqlCommand cmd = new SqlCommand(theSQL, conn);
        cmd.Parameters.AddWithValue("@EntryKey", Key ?? "");
        cmd.Parameters.AddWithValue("@Projectname", Project ?? "");
        SqlDataReader reader = cmd.ExecuteReader();
                       
        // Any matching row counts, however many there are; the rows themselves are not read.
        if (reader.HasRows)
        {
         result =  true; // key exists
        }
      }
      catch (Exception ex)
      {
        log.Error("ManualActivation.KeyAlreadyExists: Error while searhing for the new key: ", ex);
        result = false;
      } 
      finally
      {
        conn.Close();
      }
      
      return result;  
    }

    /// <summary>
    /// Insert the Activation in the Database
    /// </summary>
    /// <returns>the insert result</returns>
    public int InsertIntoDB(string username)
    {
      // The return value is the new id on success, -2 when the project already has this key and -1
      // when the insert or the id query fails.
      int result = -1; // insert failed

      log.Debug("ManualActivation.InsertIntoDB called for key " + Key);
      if (!KeyAlreadyExists())
      {
        // Both lists are built from the same fields, so their optional parts stay aligned. KeyType
        // must be 1, 2 or 3: any other value adds nothing for ModuleID and KeyType, so the value
        // list is two items short and the insert fails with -1.
        string theSQL = "INSERT INTO tblWASActivation (" + Fields() + ") VALUES ("
                      + Values(username) + ")";
        
        SqlConnection conn = new SqlConnection(ASConfiguration.ConnectionString);
        try
        {
          // execute insert
          conn.Open();
          SqlCommand cmd = new SqlCommand(theSQL, conn);
          // Parameters are bound under the same conditions that put their placeholders into
          // Values; otherwise the command would reference an unbound name.
          AddValueParameters(cmd, username);
          cmd.ExecuteNonQuery();
          cmd.Dispose();

          // get the new id
          theSQL = "SELECT MAX(idWASActivation) as NewId FROM tblWASActivation";
          cmd = new SqlCommand(theSQL, conn);
          SqlDataReader reader = cmd.ExecuteReader();
                        
          // The new id is taken as the highest idWASActivation in the whole table after the
          // insert.
          if (reader.HasRows)
          {
           reader.Read(); // get first Entry           
           // get new ID in Intem 1
           result = Convert.ToInt32(reader.GetValue(0));
          }
          
          log.Debug ("...key stored!");

        }
        catch (Exception ex)
        {
          log.Error("ManualActivation.InsertIntoDB: Error while saving the new activation: ", ex);
          result = -1;
        } 
        finally
        {
          conn.Close();
        }
      }
      else
      {
        log.Debug ("...key already exists!");
        result = -2; // key already exists
      }
      return result;  
    }

    /// <summary>
    /// Build the values of the INSERT statement
    /// </summary>
    /// <returns></returns>
    private string Values(string username)
    {
      // Key types give the ModuleID and KeyType pair: 1 gives an empty module id, 2 the bound
      // @ModuleID, and 3 the fixed text Licence. Example: KeyType 2 with MaxTries 5 gives
      // "@Projectname, @ModuleID, 2, @EntryKey, <locked>, getdate(), @Username, getdate(),
      // @Username, 5".
      string result = "@Projectname";
      switch (iKeyType)
      {
        case 1:
          result += ", '', 1";
          break;
        case 2:
          result += ", @ModuleID, 2";
          break;
        case 3:
          result += ", 'Licence', 3";
          break;
      }
      result += ", @EntryKey";
      // The lock flag is written as text from DraleLiaFrontend.BoolToSQL rather than as a
      // parameter.
      result += ", " + DraleLiaFrontend.BoolToSQL(bIsLocked) ;
      result += ", getdate()"; // Modified
      result += ", @Username"; // ModifiedBy
      result +=  ", getdate()"; // Created
      result += ", @Username"; // CreatedBy
      // The integers are inserted as text, so their order here must match the order of MaxTries
      // and CheckLicenceDays in Fields.
      if (iMaxTries != -1)
        result += ", " + iMaxTries;
      if (iCheckLicenceDays != -1)
        result += ", " + iCheckLicenceDays;
      if (sExternalGroup != "")
        result += ", @ExternalGroup";
      if (sExternalId != "")
        result += ", @ExternalID";
      if (sNotice != "")
        result += ", @Notice";

      return result;
    }

    /// <summary>
    /// Set the parameter values of the INSERT statement
    /// </summary>
    private void AddValueParameters(SqlCommand cmd, string username)
    {
      cmd.Parameters.AddWithValue("@Projectname", sProject ?? "");
      // @ModuleID exists only for key type 2, matching Values, where types 1 and 3 use literals.
      if (iKeyType == 2)
        cmd.Parameters.AddWithValue("@ModuleID", sModuleId ?? "");
      cmd.Parameters.AddWithValue("@EntryKey", sKey ?? "");
      cmd.Parameters.AddWithValue("@Username", username ?? "");
      if (sExternalGroup != "")
        cmd.Parameters.AddWithValue("@ExternalGroup", sExternalGroup ?? "");
      if (sExternalId != "")
        cmd.Parameters.AddWithValue("@ExternalID", sExternalId ?? "");
      if (sNotice != "")
        cmd.Parameters.AddWithValue("@Notice", sNotice ?? "");
    }
    
    /// <summary>
    /// Build the Fields of the INSERT statement
    /// </summary>
    /// <returns></returns>
    private string Fields()
    {
      // These nine columns are always present and match the fixed head of Values; the optional
      // columns follow in the same order as the values Values appends.
      string result = "Projectname, ModuleID, KeyType, EntryKey, IsLocked, Modified, ModifiedBy, Created, CreatedBy";
      if (iMaxTries != -1)
        result += ", MaxTries";
      if (iCheckLicenceDays != -1)
        result += ", CheckLicenceDays";
      if (sExternalGroup != "")
        result += ", ExternalGroup";
      if (sExternalId != "")
        result += ", ExternalID";
      if (sNotice != "")
        result += ", Notice";
        
      return result;
    }
    #endregion
    
    #region Members

    private static ILog log = LogManager.GetLogger( 
                              MethodBase.GetCurrentMethod().DeclaringType );

    #endregion
  }


}
