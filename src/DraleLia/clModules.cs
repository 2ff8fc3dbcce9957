/*
 * Holds licence-module records read from the Product entries of an XML config file, and unpacks
 * request parameters sent by a control. ReadModules loads the file and hands each
 * Product/Modules/Module node to readFromNodeList, then adds or flags the modules named by each
 * Product's ProductID. ASRPs.unpackParams decodes a coded string with the web project's password
 * and stores the embedded Ticket, whose setter parses and shifts the time. It then checks that
 * ticket against the project's allowed minutes and passes the remaining XML to buildASRP, which
 * fills the collection with ASRP token/value pairs. Methods return numeric codes where 0 is
 * success and values from 3002 upward name the failing step.
 */
using System;
using System.Collections;
using System.Xml;

using System.IO;
using System.Web;

using System.Data.SqlClient;
using System.Reflection;

using PelteLin.NET;

using log4net;

namespace DraleLia
{
  /// <summary>
  /// One licence module as described by a Module node of the config file; every field is plain
  /// state filled by readFromNodeList or by ReadModules directly.
  /// </summary>
  public class clModule_VERALTET
  {
    #region private members 
    
    int iDays;
    int iWebActivation;
    bool bDemoversion;
    bool bFixedValue;
    bool bAbsoluteLics;
    bool bAbsoluteDays;
    bool bForceOnlineCheck;
    bool bIsProductId;

    string sModuleNumber;
    string sValue;
    string sValidUntilDay;
    string sModuleName;
    string sModuleType;
    /// <summary>
    /// Empty text means no verification end date was read; readFromNodeList writes the node text
    /// unchanged.
    /// </summary>
    string sEndOfVerification = "";

    int iLicenceMoveType;
    /// <summary>
    /// -2 is the value kept when the config has no CheckModuleDays node, distinct from the 0 a
    /// present but unusable entry can yield.
    /// </summary>
    int iCheckModuleDays = -2;

    bool bIsSerial;
    bool bIsConfiguredForALG;
    
    /// <summary>
    /// This field is not set in the constructor, so it starts at the int default 0, the same value
    /// readFromNodeList uses for a missing or non-numeric entry.
    /// </summary>
    int iActivationStateAfterCPon;
    
    #endregion

    #region constructor

    /// <summary>
    /// Every text field starts empty rather than null, so the string.IsNullOrEmpty checks in
    /// readFromNodeList's partial mode treat a fresh module as having nothing filled in.
    /// </summary>
    public clModule_VERALTET()
    {
      iDays = 0;
      iWebActivation = 0;
      bDemoversion = false;
      bFixedValue = false;
      bAbsoluteLics = false;
      bAbsoluteDays = false;
      bForceOnlineCheck = false;
      bIsProductId = false;

      sModuleNumber = "";
      sValue = "";
      sValidUntilDay = "";
      sModuleName = "";
      sModuleType = "";
      sEndOfVerification = "";

      iLicenceMoveType = 0;

      iCheckModuleDays = -2;

      bIsSerial = false;

      bIsConfiguredForALG = false;

    }
    #endregion

    #region properties

    /// <summary>
    ///  Tage bis Auslaufen
    /// </summary>
    public int Days
    {
      get { return iDays; }
      set { iDays = value; }
    }

    /// <summary>
    ///  Stufe der Fernfreischaltung (keine, nur online, online/telefonisch)
    /// </summary>
    public int WebActivation
    {
      get { return iWebActivation; }
      set { iWebActivation = value; }
    }

    /// <summary>
    ///  Ist Modul Demolizensierung
    /// </summary>
    public bool Demoversion
    {
      get { return bDemoversion; }
      set { bDemoversion = value; }
    }

    /// <summary>
    /// Ist Modul grünfest 1 bei Instanzen
    /// </summary>
    public bool FixedValue
    {
      get { return bFixedValue; }
      set { bFixedValue = value; }
    }

    /// <summary>
    /// Ist Lizenz-Datum ein absolutes Datum
    /// </summary>
    public bool AbsoluteLics
    {
      get { return bAbsoluteLics; }
      set { bAbsoluteLics = value; }
    }

    /// <summary>
    /// Läuft bei absolutem Datum LIcens aus
    /// </summary>
    public bool AbsoluteDays
    {
      get { return bAbsoluteDays; }
      set { bAbsoluteDays = value; }
    }

    /// <summary>
    /// Ist Online-Prüfung erzwungen
    /// </summary>
    public bool ForceOnlineCheck
    {
      get { return bForceOnlineCheck; }
      set { bForceOnlineCheck = value; }
    }

    /// <summary>
    /// Ist Module-ID aus dem ConfigFile so nicht verwendetem Produktzwang.
    /// </summary>
    public bool IsProductId
    {
      get { return bIsProductId; }
      set { bIsProductId = value; }
    }

    /// <summary>
    ///  Freischaltcodenummer
    /// </summary>
    public string ModuleNumber
    {
      get { return sModuleNumber; }
      set { sModuleNumber = value; }
    }

    /// <summary>
    ///  Anzahl Lizenzen in diesem Modul
    /// </summary>
    public string Value
    {
      get { return sValue; }
      set { sValue = value; }
    }

    /// <summary>
    ///  Wert Ablaufdatum
    /// </summary>
    public string ValidUntilDay
    {
      get { return sValidUntilDay; }
      set { sValidUntilDay = value; }
    }

    /// <summary>
    ///  Name des Moduls
    /// </summary>
    public string ModuleName
    {
      get { return sModuleName; }
      set { sModuleName = value; }
    }

    /// <summary>
    /// Serial verwendet ja/nein
    /// </summary>
    public bool IsSerial
    {
      get { return bIsSerial; }
      set { bIsSerial = value; }
    }

    /// <summary>
    ///  Kürzel Modultyp
    /// </summary>
    public string ModuleTypeChar
    {
      // Reverse of the ModuleType setter's mapping: "1" to "7" become the letters u, s, c, y, i,
      // r, a. Any other stored value, including a numeric code outside 1 to 7, yields an empty
      // string. Example: setting ModuleType to "Counter" stores "3", and this getter then returns
      // "c".
      get 
      {
        string result= "";
        switch (sModuleType)
        {
          case "1":
            result = "u";
            break;
          case "2":
            result = "s";
            break;
          case "3":
            result = "c";
            break;
          case "4":
            result = "y";
            break;
          case "5":
            result = "i";
            break;
          case "6":
            result = "r";
            break;
          case "7":
            result = "a";
            break;
              
          
        }
      
       
        return result; 
      }
      
    }
    
    /// <summary>
    ///  Modultyp
    /// </summary>
    public string ModuleType
    {
      get {return sModuleType; }
      set 
      {
        try
        {
          // A value that parses as a base-10 integer is stored as given, so "42" is kept even
          // though no letter maps to it.
          System.Convert.ToInt32(value, 10);
          sModuleType = value;
        }
        catch (Exception)
        {
        // Non-numeric input is matched case-insensitively against the long name or the one-letter
        // code. Text matching no case leaves the previous type unchanged.
        switch (value.ToLower())
        {
          case "user":
          case "u":
            sModuleType = "1";
            break;
          case "computer":
          case "s":
            sModuleType = "2";
            break;
          case "counter":
          case "c":
            sModuleType = "3";
            break;
          case "yesno":
          case "y":
            sModuleType = "4";
            break;
          case "item":
          case "i":
            sModuleType = "5";
            break;
          case "concurrent":
          case "r":
            sModuleType = "6";
            break;
           case "usage":
          case "a":
            sModuleType = "7";
            break;

        }
        }
      }
    }

    

    public bool IsConfiguredForALG
    {
      get { return bIsConfiguredForALG; }
      set { bIsConfiguredForALG = value; }
    }
      

    /// <summary>
    /// Das gültig bis Datum von notverification
    /// </summary>
    public string EndOfVerification
    {
      get { return sEndOfVerification ; }
      set { sEndOfVerification  = value; }
    }

    /// <summary>
    /// Wie der Lizenzwechsel erfolgt // alle Lizenzen oder 1
    /// </summary>
    public int LicenceMoveType
    {
      get { return iLicenceMoveType; }
      set { iLicenceMoveType = value; }
    }

    /// <summary>
    /// Anzahl Tage zwischen Abfragtn, wann das Modul gefahren werden muss.
    /// </summary>
    public int CheckModuleDays
    {
      get { return iCheckModuleDays; }
      set { iCheckModuleDays = value; }
    }
    
    /// <summary>
    /// Speichert die Aktivierugsstufe nach Charge-Point-Aktualsierung BEVOR ALG das Modul freischaltet.
    /// liegt im config-File
    /// </summary>
    public int ActivationStateAfterCPon
   {
     get { return iActivationStateAfterCPon ; }
     set { iActivationStateAfterCPon  = value; }
   }

    #endregion

    #region Funktionen für Config-File read/write

    
    /// <summary>
    /// Liest aus einer FreischaltModule-Node des config-Les alle Modul-Informationen.
    /// </summary>
    /// <param name="item">da se modul</param>
    /// <param name="justUpdateEmpty">Teilupdate, bei lesen des Produkts</param>
    /// <returns></returns>
    public int readFromNodeList (XmlNode item, bool justUpdateEmpty)
    {
     int result = 0;
     try
     {
      // With justUpdateEmpty false every field is overwritten from the node. With it true, only
      // fields still empty or zero are filled, so values already read stay. ModuleNumber falls
      // back from a ModuleNumber node to a ModuleID node to an empty string.
      if (!justUpdateEmpty || string.IsNullOrEmpty(ModuleNumber))
      {
       if (item.SelectSingleNode("ModuleNumber") != null)
         ModuleNumber = item.SelectSingleNode("ModuleNumber").InnerText;
       else if (item.SelectSingleNode("ModuleID") != null)
         ModuleNumber = item.SelectSingleNode("ModuleID").InnerText;
       else
         ModuleNumber = "";
      }
      
      // Flag fields are only read in a full read; a partial update never touches them.
      // SWUtil.isStrYes turns the node text into the boolean.
      if (!justUpdateEmpty)
      {
       if (item.SelectSingleNode("Demoversion") != null)
         Demoversion = SWUtil.isStrYes(item.SelectSingleNode("Demoversion").InnerText);
       else // config-File of old version??
         Demoversion = false;
      }
      
      if (!justUpdateEmpty || string.IsNullOrEmpty(Value))
      {
       if (item.SelectSingleNode("Value") != null)
         Value = item.SelectSingleNode("Value").InnerText;
       else
         Value = "";
      }

      if (!justUpdateEmpty)
      {
       if (item.SelectSingleNode("FixedValue") != null)
         FixedValue = SWUtil.isStrYes(item.SelectSingleNode("FixedValue").InnerText);
       else // config-File of old version??
         FixedValue = false;
      }
      
      if (!justUpdateEmpty)
      {
       if (item.SelectSingleNode("AbsoluteLics") != null)
         AbsoluteLics = SWUtil.isStrYes(item.SelectSingleNode("AbsoluteLics").InnerText);
       else // config-File of old version??
         AbsoluteLics = false;
      }
      
      // In partial mode Days is refilled only while it is still 0, so a nonzero value read earlier
      // wins.
      if (!justUpdateEmpty || this.Days == 0)
      {
       if (item.SelectSingleNode("Days") != null)
       {
         // An empty Days node gives 0 without a warning; non-numeric text such as "ten" is caught,
         // logged as a warning and also gives 0.
         if (item.SelectSingleNode("Days").InnerText != "") 
         {
           try
           {
             Days = System.Convert.ToInt32(item.SelectSingleNode("Days").InnerText, 10);
           } 
           catch (Exception)
           {
             log.Warn("Days is no number. Using 0...");
             Days = 0;
           }
         }
         else
         {
           Days = 0;
         }
       }  
       else
       {
         // config-File of old version??
         Days = 0;
       }
      }  
      
      
      if (!justUpdateEmpty)
      {
       if (item.SelectSingleNode("AbsoluteDays") != null)
         AbsoluteDays = SWUtil.isStrYes(item.SelectSingleNode("AbsoluteDays").InnerText);
       else // config-File of old version??
         AbsoluteDays = false;
      }
      
      if (!justUpdateEmpty || string.IsNullOrEmpty(ValidUntilDay))
      {
       if (item.SelectSingleNode("ValidUntilDay") != null)
         ValidUntilDay = item.SelectSingleNode("ValidUntilDay").InnerText;
       else
         ValidUntilDay = "";
      }
     

      // Unlike most fields, a missing WebActivation node leaves the current value untouched, and
      // non-numeric text resets it to 0 with a debug message.
      if (!justUpdateEmpty || WebActivation == 0)
      {
       if (item.SelectSingleNode("WebActivation") != null)
       {
         try
         {
           WebActivation = System.Convert.ToInt32(item.SelectSingleNode("WebActivation").InnerText, 10);
         }
         catch(Exception)
         {
           WebActivation = 0;
           log.Debug("(unused) WebActivation info ignored...");
         }
       }
      }
      
           
      if (!justUpdateEmpty)
      {
       if (item.SelectSingleNode("ForceOnlineCheck") != null)
         ForceOnlineCheck = SWUtil.isStrYes(item.SelectSingleNode("ForceOnlineCheck").InnerText);
       else // config-File of old version??
         ForceOnlineCheck = false;
      }
      

      
      // This block is gated on Value rather than on EndOfVerification, so in partial mode
      // EndOfVerification is reread only while Value is still empty after the Value step above.
      if (!justUpdateEmpty || string.IsNullOrEmpty(Value))
      {
       if (item.SelectSingleNode("EndOfVerification") != null)
         EndOfVerification = item.SelectSingleNode("EndOfVerification").InnerText;
       else
         EndOfVerification = "";
      }
      
      // The gate uses WebActivation as it stands after the WebActivation step above, so in partial
      // mode these two fields are refilled only while that value is 0.
      if (!justUpdateEmpty || WebActivation == 0)
      {
       if (item.SelectSingleNode("LicenceMoveType") != null)
         LicenceMoveType = SWUtil.strToIntDef(item.SelectSingleNode("LicenceMoveType").InnerText, 0);
       else // config-File of old version??
         LicenceMoveType = 0;
      }

      if (!justUpdateEmpty || WebActivation == 0)
      {
       // A missing node gives -2, while a present node is converted by SWUtil.strToIntDef with 0
       // as its second argument.
       if (item.SelectSingleNode("CheckModuleDays") != null)
         CheckModuleDays = SWUtil.strToIntDef(item.SelectSingleNode("CheckModuleDays").InnerText, 0); 
       else // config-File of old version??
         CheckModuleDays = -2;
      }

      if (!justUpdateEmpty)
      {
      
      // Full reads only; a missing node or text that Convert.ToInt32 rejects both leave 0.
      if (item.SelectSingleNode("ActivationStateAfterCPon") != null)
      {
       try
       {
         ActivationStateAfterCPon = System.Convert.ToInt32(item.SelectSingleNode("ActivationStateAfterCPon").InnerText);
       }
       catch (Exception)
       {
         ActivationStateAfterCPon = 0;
       }
      }
      
      else
       ActivationStateAfterCPon = 0;
      
      }

    }
     catch (Exception ex)
    {
       log.Error("clModule_VERALTET.readFromNodeList in config failed", ex);
       // Any exception, for example a null item, ends the read at that point and returns 3002.
       // Fields set before the failure keep their new values.
       result = 3002;
    }


    return result;
   }


    #endregion
    private static ILog log = LogManager.GetLogger( 
                                  MethodBase.GetCurrentMethod().DeclaringType );

  }

  /// <summary>
  /// Collection Object for Modules
  /// </summary>
  public class clModules_VERALTET_VERALTET : ArrayList
  {
    #region private members
    
    string sPath;
    
    #endregion


    #region constructor and default indexer
    
    public clModules_VERALTET_VERALTET()
    {
      sPath = "";
    }
    
    /// <summary>
    /// Positional access casts the stored object, so an element that is not a clModule_VERALTET
    /// comes back as null.
    /// </summary>
    public clModule_VERALTET this[int index]
    {
      get { return base[index] as clModule_VERALTET; }
      set { base[index] = value; }
    }
    #endregion
    
    #region properties
    
    /// <summary>
    /// Path to config-File
    /// </summary>
    public string Path
    {
      get { return sPath; }
      set { sPath = value; }
    }

    #endregion 

    #region default indexer by key
    
    /// <summary>
    /// Default key indexer for getting or setting a Module
    /// </summary>
    public clModule_VERALTET this[string moduleId]
    {    
      // Linear search on ModuleNumber; the first match is returned, and null when nothing matches.
      get 
      {
        for (int i=0; i < Count; i++) 
          if (this[i].ModuleNumber == moduleId) 
            return this[i];
        return null;
      }
      // Replaces every element whose ModuleNumber equals the key. No element is added when there
      // is no match.
      set 
      {
        for (int i=0; i < Count; i++) 
          if (this[i].ModuleNumber == moduleId) 
            this[i] = value;
      }
    }
    
    #endregion

    #region Funktionen für Config-File read/write

    
    /// <summary>
    /// Liest aus dem LV-Config-File alle Module, inkl. Module für ALG, die in extra Tag
    /// gepackt sind und somit noch nicht in den Modulen erfasst sind.
    /// </summary>
    /// <returns>Ergebnis</returns>
    public int ReadModules()
    {
     int result = 0;
     XmlDocument doc = new XmlDocument();
     
     
     // A missing file returns 3002 without touching the list. An existing file that is not
     // well-formed XML makes doc.Load throw, and nothing here catches it.
     if (System.IO.File.Exists(sPath))
     {
       // Modules are appended to whatever the list already holds, so calling ReadModules twice on
       // one instance duplicates every module.
       doc.Load(sPath);
       
       XmlNodeList xmlNodes = doc.GetElementsByTagName("Product");
       clModule_VERALTET Module;
       
       // The product name is declared outside the loop, so a Product without a ProductName child
       // inherits the name of the previous Product.
       string sProductName="";

       for (int i=0; i < xmlNodes.Count; i++)
       {
        // Only direct children named Modules, and inside them direct children named Module, are
        // read; other nodes at either level are skipped.
        if (xmlNodes.Item(i).SelectSingleNode("ProductName") != null)
         sProductName = xmlNodes.Item(i).SelectSingleNode("ProductName").InnerText;
       
        for (int j=0; j < xmlNodes.Item(i).ChildNodes.Count; j++) 
        {
          if (xmlNodes.Item(i).ChildNodes.Item(j).Name == "Modules")
          {
            for (int k=0; k < xmlNodes.Item(i).ChildNodes.Item(j).ChildNodes.Count; k++) 
            {
              if (xmlNodes.Item(i).ChildNodes.Item(j).ChildNodes.Item(k).Name == "Module")
              {
               Module = new clModule_VERALTET();
               // Each call overwrites result, so after this pass result holds only the code of the
               // last module read.
               result = Module.readFromNodeList(xmlNodes.Item(i).ChildNodes.Item(j).ChildNodes.Item(k),false);
               
               // The module name is taken from the enclosing product, overwriting nothing read
               // from the Module node itself, since readFromNodeList never sets ModuleName.
               Module.ModuleName = sProductName;
               
               // All modules found under a Product are marked for ALG.
               Module.IsConfiguredForALG = true;
               
               Add(Module);
              }
            } // for (int k...
          }

        } // for (int j...

       } // for (int i...
       
      // noch die ALG-Module mit reinnehmen, die nicht in Module stehen oder doppelte eintraege :-(
      
      for (int i=0; i < xmlNodes.Count; i++)
      {
       // Second pass over the same Product nodes: a ProductID naming no loaded module becomes a
       // new module with only number, name and flags set. A ProductID that is already loaded only
       // sets IsProductId on it.
       if (xmlNodes.Item(i).SelectSingleNode("ProductID") != null)
       {
       // gibt's das Modul schon ???
       
         if (!ModulenumberAlreadyExists(xmlNodes.Item(i).SelectSingleNode("ProductID").InnerText))
         {
           // ein neues Modul ist im ALG dabei, vorher war das nicht in Modules.
           Module = new clModule_VERALTET();
           
           // This module gets none of the other config fields, so they keep their constructor
           // defaults.
           Module.ModuleNumber = xmlNodes.Item(i).SelectSingleNode("ProductID").InnerText;
           
           if (xmlNodes.Item(i).SelectSingleNode("ProductName") != null)
             Module.ModuleName = xmlNodes.Item(i).SelectSingleNode("ProductName").InnerText;

           Module.IsProductId = true;               
           Module.IsConfiguredForALG = true;               
           Add(Module);
         }
         else // das gibt's schon, dann muss man diese ProductID nur setzen
         {
           // The string indexer returns the first module with that number, so only that one is
           // flagged when duplicates exist.
           this[xmlNodes.Item(i).SelectSingleNode("ProductID").InnerText].IsProductId = true;
         }
        }
        else
        {
         // A Product without ProductID sets 3003 but does not stop the loop, so later products are
         // still processed and the code stays 3003.
         result= 3003;
         log.Error("clModules_VERALTET.ReadModules failed: unsufficient project data!");
        }

      }
    }
     else
     {
      // Checked before any parsing; the path comes from the Path property, which is empty by
      // default.
      result = 3002;
      log.Error("clModules_VERALTET.ReadModules failed: file '" + sPath + "' doesn't exist!");
     }

    return result;
  }
  /// <summary>
  /// Checks if the modulenumber alrready exists
  /// </summary>
  /// <param name="number">Modulenumber</param>
  /// <returns>true if number alraedy exists</returns>
  private bool ModulenumberAlreadyExists(string number)
  {
    // Same comparison as the string indexer's getter, returning a boolean instead of the module.
    for (int i=0; i < Count; i++)
          if (this[i].ModuleNumber == number) 
            return true;
    return false;
  }
    
    /// <summary>
    /// Sucht das angeforderte Modul anhand der Modulnummer.
    /// </summary>
    /// <param name="module">zu suchende Module-ID</param>
    /// <returns>Empty-ID wenn nicht gefunden.</returns>
    public clModule_VERALTET findModule(string module)
    {
     // Returns null when no module matches; ModuleNumber.Equals is called on each element, so
     // every element must have a non-null ModuleNumber.
     clModule_VERALTET gefunden = null;
    
     foreach (clModule_VERALTET mod in this)
     {
      // Ordinal, case-sensitive comparison, like the string indexer.
      if (mod.ModuleNumber.Equals(module))
      {
       gefunden = mod;
       break;
      }
     }
  
     return gefunden;
    }


    #endregion

    private static ILog log = LogManager.GetLogger( 
                                  MethodBase.GetCurrentMethod().DeclaringType );
  }

 

  /// <summary>
  /// REQUEST Parameters, either standard GET, codedGET, codedPOST or MAC
  /// </summary>
  public class ASRP
  {
   /// <summary>
   /// The owning collection, used only to reject a token that is already present. It stays null
   /// with the parameterless constructor, which turns that check off.
   /// </summary>
   ASRPs collection;
   
   private string sToken="";
   public string Token
   {
    get {return sToken;} 
    set {sToken = value;}
   }

   private string sValueString="";
   public string ValueString
   {
    get {return sValueString;} 
    set {sValueString = value;}
   }
   

   
   /// <summary>
   /// Reads one Ps node: its Tk attribute becomes Token and its inner text becomes ValueString.
   /// Structural problems (null node, missing or empty Tk, duplicate token) return 3061; any other
   /// exception returns 3998. Example: &lt;Ps Tk="a"&gt;1&lt;/Ps&gt; gives Token "a" and
   /// ValueString "1".
   /// </summary>
   public int readFromNode(XmlNode item)
    {
     int result = 0;
     try
     {
      if (item != null)
      
      {
       XmlAttribute TokenAttribute = item.Attributes["Tk"];
       if (TokenAttribute != null)
       {
         string tokenString = TokenAttribute.InnerText;
         if (tokenString != "")
         {
          // The lookup sees only parameters already added, and buildASRP adds a parameter only
          // after this method returns 0, so a second Ps with the same Tk is rejected.
          if (collection != null && (collection[tokenString])!=null)
          {
           result = 3061;
           throw new Exception("Token already exists");
          }
         }
         else
         {
          result = 3061;
          throw new Exception("Empty Token attribute");
         }
         // Token is assigned only after all checks pass, but ValueString is set afterwards, so a
         // failure leaves the object unchanged.
         this.Token = tokenString;
       }
       else
       {
        result = 3061;
        throw new Exception("No Token attribute found");
       }
       
       this.ValueString = item.InnerText;
      }
      else
      {
       result = 3061;
       throw new Exception("Empty ASReq-Param Node");
      }

    }
     catch (Exception ex)
    {
       log.Error("Error reading data for ASReq-Param", ex);
       // The specific code set before a throw is kept; 3998 marks an unexpected error.
       if (result == 0)  
        result = 3998;
    }


    
    return result;
    }

    /// <summary>
    /// Log this parameter to the logfile.
    /// </summary>
    /// <remarks>Debugging relevant only</remarks>
    public void logMe()
    {
     log.Debug("Token '" + Token + "': '" + ValueString + "'");
    }
    
    public ASRP()
    { }
    
    /// <summary>
    /// Pass the owning collection so readFromNode can reject duplicate tokens.
    /// </summary>
    public ASRP(ASRPs coll)
    {
       collection = coll;
    }
    

    private static ILog log = LogManager.GetLogger( 
                                  MethodBase.GetCurrentMethod().DeclaringType );


  }

  # region ASRPs
  /// <summary>
  /// Collection of all Request Parameters, either standard GET, codedGET, codedPOST or MAC
  /// </summary>
  public class ASRPs : ArrayList
  {
    #region private vars
        private string sRequesttype = "";
        private string sRPW = "";
        private string sProjectname = "";
        private string sTicket = "";
        private int iControlType; 
        private string sUncodedParams = "";
        /// <summary>
        /// Holds the shifted UTC time computed by the Ticket setter. It stays at DateTime's default
        /// until a ticket parses.
        /// </summary>
        private DateTime dtTicketInUTC;
        /// <summary>
        /// True only after the last Ticket assignment parsed successfully; isTicketValid refuses
        /// the ticket while it is false.
        /// </summary>
        private bool bTicket;

        /// <summary>
        /// Supplies the password used for decoding and the allowed ticket age. With it null,
        /// unpackParams returns 3063 and ProjectPassword returns "".
        /// </summary>
        private WebProject theWebProject;    
    #endregion
    #region constructor
    public ASRPs()
    {
    }

    public ASRPs(int ctype, WebProject proj)
    {
        this.ControlType = ctype;
        theWebProject = proj;
    }
    #endregion

    #region propertis
    /// <summary>
    /// Order inside the params, description
    /// </summary>
    public string Requesttype
    {
        get { return sRequesttype; }
        set { sRequesttype = value; }
    }

          
    /// <summary>
    /// Password for Request to avoid inside contol
    /// </summary>
    public string RPW
    {
        get { return sRPW; }
        set { sRPW = value; }
    }


    /// <summary>
    /// Name of Project
    /// </summary>
    public string Projectname
    {
        get { return sProjectname; }
        set { sProjectname = value; }
    }

    /// <summary>
    /// TimeStamp of Request sending
    /// </summary>
    public string Ticket
    {
        get { return sTicket; }
        set 
        {
         sTicket = value;
         if (!string.IsNullOrEmpty(sTicket))
         {
          try
          {
           // set the Ticket and parse it for converting into a datetime;
           DateTime ticketTime = SWUtil.parseISO(sTicket).ToUniversalTime();
           // The parsed time, converted to UTC, is shifted by the current local year Y: minus Y
           // hours, then plus Y−5 minutes. isTicketValid compares this shifted value, not the raw
           // ticket time, with the current UTC time.
           ticketTime = ticketTime.AddHours((double)(-1 * DateTime.Now.Year));
           ticketTime = ticketTime.AddMinutes((double)(DateTime.Now.Year - 5));
           // A parse failure is caught and logged, leaving the previous TicketTSinUTC in place but
           // setting bTicket false.
           dtTicketInUTC = ticketTime;
           bTicket = true;
          }
          catch (Exception ex)
          {
           log.Error("Ticket can not be interpreted correctly",ex);
           bTicket = false;
          }
         }
         else
         {
          log.Error("Ticket is empty");
          bTicket = false;
         }
        }
    }

    /// <summary>
    /// Read-only; it changes only through the Ticket setter.
    /// </summary>
    public DateTime TicketTSinUTC
    {
     get { return dtTicketInUTC; }
    }
    
    /// <summary>
    /// Verschlüsselungsverfahren
    /// </summary>
    public int ControlType
    {
        get { return iControlType; }
        set { iControlType = value; }
    }
    
    /// <summary>
    /// Verschlüsselte Parameter, wie vom Control empfangen
    /// </summary>
    public string UncodedParams
    {
        get { return sUncodedParams; }
        set { sUncodedParams = value; }
    }
    
    /// <summary>
    /// WebProject Project Password
    /// </summary>
    public string ProjectPassword
    {
     // Returns "" and logs an error when no web project was given to the constructor.
     get
     {
     
        string result = "";
        if (theWebProject != null)
        {
         result = theWebProject.ProjectPassword;
        }
        else
        {
         log.Error("No Project Password found!");
         result = "";
        }
        

        return result;
     }
    }
    
    #endregion

    #region default indexer
    
    /// <summary>
    /// Default key indexer for getting or setting a Definition
    /// </summary>
    public ASRP this[string token]
    {    
      // Returns the first parameter whose Token matches exactly, or null; readFromNode relies on
      // that null to detect new tokens.
      get 
      {
        for (int i=0; i < Count; i++) 
          if (this[i].Token == token) 
            return this[i];
        return null;
      }
      // Replaces every parameter with that token; an unknown token adds nothing.
      set 
      {
        for (int i=0; i < Count; i++) 
          if (this[i].Token == token) 
            this[i] = value;
      }
    }
    
    public ASRP this[int index]
    {
      // Casts the stored object, so a non-ASRP element reads as null.
      get { return base[index] as ASRP; }
      set { base[index] = value; }
    }
    #endregion

    #region public methods

    /// <summary>
   /// Build the List with the parameters out of the Datafrom Control
   /// </summary>
   /// <param name="xmlstring">XML-String with request param. form</param>
   /// <returns></returns>
   public int buildASRP(string xmlstring)
    {
     // Parameters are appended to the current list; parameters from an earlier call are kept.
     int result = 0;

     try
     {
      XmlDocument asRP = new XmlDocument();
      try
      {
        asRP.LoadXml(xmlstring);         
      }
      catch(Exception)
      {
        log.Error("No valid Request Parameters.");
        result = 3061;
        // Rethrown to the outer catch, which keeps 3061 because result is already nonzero.
        throw;
      }
      
     
      XmlNode oXMLNode;
    
      XmlElement theRoot = asRP.DocumentElement;
      if (theRoot != null)
      {
        // The root element must be named ASRPs, and it must contain a Pars child carrying
        // non-empty rtype and rpw attributes. Example: <ASRPs><Pars rtype="x" rpw="y"><Ps
        // Tk="a">1</Ps></Pars></ASRPs> yields Requesttype "x", RPW "y" and one parameter.
        if (theRoot.Name != "ASRPs")
        {
         result = 3061;
         throw new Exception("Invalid Request Parameter Structure");
        }
      } 
      else
      {
         result = 3061;
         throw new Exception("Strange Request Parameter Structure");
      }
    
       // Only the first Pars child is read.
       XmlNode xmlParams = theRoot.SelectSingleNode("Pars");
       if (xmlParams != null)
       {
          XmlAttribute typeAttribute = xmlParams.Attributes["rtype"]; 
          if (typeAttribute != null)
          {
              this.Requesttype = typeAttribute.InnerText;
              if (this.Requesttype == "")
              {
               result = 3061;
               throw new Exception("Empty requesttype set in ASReq");
              }
              XmlAttribute rpwAttribute = xmlParams.Attributes["rpw"];
              if (rpwAttribute != null)
              {
               this.RPW  = rpwAttribute.InnerText;
               // Requesttype is already set when an rpw problem aborts, so a failed call can leave
               // a partially updated collection.
               if (String.IsNullOrEmpty(this.RPW))
               {
                result = 3061;
                throw new Exception("Empty rpw set in ASReq");
               }
              }
              else
              {
               result = 3061;
               throw new Exception("No rpw set in ASReq");
              }
              
              // Only direct children named Ps become parameters; other nodes are skipped.
              oXMLNode = xmlParams.FirstChild;
              
              if (oXMLNode != null)
              {
              while (oXMLNode != null)
              {
               if (oXMLNode.Name == "Ps")
               {
                ASRP requestparam = new ASRP(this);
                // A parameter that fails to read is logged and dropped, and the method still
                // returns 0 if nothing else fails.
                if (requestparam.readFromNode(oXMLNode) ==0)
                {
                  this.Add(requestparam);
                }
                else
                  log.Warn("A Parameter in ASReq can not be read");
               }
               oXMLNode = oXMLNode.NextSibling;
              }
              }
              else
               log.Warn("No Parameters in ASReq");
           }
          else
          {
           result = 3061;
           throw new Exception("No requesttype set in ASReq");
          }
        }
       else
       {
        result = 3061;
        throw new Exception("Missing Parameters in ASReq");
       }
    
     }
     catch (Exception ex)
    {
       log.Error("Error reading ASReq Parameters", ex);
       // Codes set before an explicit throw survive; any other exception becomes 3998.
       if (result == 0)  
        result = 3998;
    }

     return result;
   }
   
   /// <summary>
   /// Log this Parameter-String tp the Logfile
   /// </summary>
   public void logMe()
   {
    log.Debug("ASReq Parameters:");
    log.Debug("Requesttype=" + this.Requesttype);
    for (int index=0; index < this.Count;index++)
    {
      this[index].logMe();
    }
    log.Debug("-----------------------");
   }
   
   /// <summary>
   /// Decode the transmitted params and take over all params inside.
   /// </summary>
   public int unpackParams(string codedParams)
   {
       int result = 0;

       // Steps run in a fixed order, each only when the previous one succeeded: decode (which also
       // sets Ticket), check the ticket, then build the parameters. ControlType 0 gives 3062, a
       // missing project 3063 and a rejected ticket 3064; decode and takeover codes pass through
       // unchanged.
       if (ControlType != 0)
       {
           
        if (theWebProject != null)
        {
         // Only control type 101 can return 0; type 49 leaves decodeParams at its initial 3999,
         // which is reported here as a decoding failure.
         int decodeResult = decodeParams(ControlType, theWebProject.ProjectPassword,codedParams);
         if (decodeResult == 0)
         {
          // This relies on decodeParams having just assigned Ticket, since the setter computes the
          // timestamp and bTicket used here.
          if (isTicketValid())
          {
           int takeoverResult = takeOverParams();
           if (takeoverResult == 0)
            log.Debug("Successfully unpacked Params");
           else
           {
            log.Error("Taking over params failed with error " + takeoverResult.ToString());
            result = takeoverResult;
           }
          }
          else
          {
            log.Error("Invalid ticket!");
            result = 3064;
          }
         }
         else
         {
          log.Error("Decoding params failed with error " + decodeResult.ToString());
          result = decodeResult;
         }
        } 
        else
        {
         log.Error("Web project dows not exist!");
         result = 3063;
        }
       }
       else
       {
         log.Error("Unknown or unset ControlType " + ControlType.ToString());
         result = 3062;
       } 

 
       return result;   
   }

   #endregion

    #region private methods
    /// <summary>
    /// Decode the transmitted params and take over all params inside into a new TheASRParameters obj. only!!!
    /// </summary>
    /// <param name="ctrlType">Control Type, either standard GET, codedGET or codedPOST or MAC</param>
    /// <param name="projectPw">ProjectPassword used for Hashes</param>
    /// <param name="theCodedParams">Coded Params</param>
    /// <returns>Ergebnis</returns>
    private int decodeParams(int ctrlType, string projectPw, string theCodedParams)
    {
     int result = 3999;
     try
     {
      switch (ctrlType)
      {
       // Returns without changing result, so 3999 is what comes back for this type.
       case 49:
        break;
       case 101:
        // hier dann mit der Macaddresse berechnen ...
        // Das PW wird nciht entschündelt. Es wird mit den gleichen Variablen 
        // aufgerufen, mit denen auch verschlüsselt worden ist
       string mac = LPUtils.getMacPw3(projectPw);
       // The MAC-derived password from LPUtils.getMacPw3 is empty on failure, which gives 3065, as
       // does an empty decoding result.
       if (!string.IsNullOrEmpty(mac))
       {
        string decodedParams = LPUtils.decodeStringForMac(theCodedParams, mac);
        if (!string.IsNullOrEmpty(decodedParams))
        {
          // String zerlegen !!! 
          string theCheckArea = SWUtil.getStrFrom(decodedParams, "##*#+", "");
          // Only the text after the "##*#+" marker is used; without it the result is 3066.
          if (!string.IsNullOrEmpty(theCheckArea))
          {
           // Text before "#++#*#" is assigned to Ticket, which parses it at once. Text after it
           // becomes UncodedParams, the XML later given to buildASRP.
           this.Ticket = SWUtil.getStrUpTo(theCheckArea, "#++#*#", "");
           this.UncodedParams = SWUtil.getStrFrom(theCheckArea, "#++#*#", "");
           result = 0;
          }
          else
          {
             log.Error("Param seem to be invalid. Expecting MAC-type...");
             result = 3066;
          }
        }
        else
        {
          log.Error("Decoding params failed Please check ProjectPassword in config!");
          result = 3065;
        }
       }
       else
       {
        //  aber das dürfte nicht passieren.
        log.Error("Can not get my Security info");
        result = 3065;
       }
        break;
       default:
        // Any other control type throws and is turned into 3998 by the catch below.
        throw new Exception("Unknown control type " + ctrlType.ToString());
        
      }
    }
     catch (Exception ex)
    {
       log.Error("Error decoding params for controltype " + ctrlType.ToString() + ".", ex);
       result = 3998;
    }


    
    return result;
    }
    
    /// <summary>
    /// Check, if Ticket is present and thus the ticket is in the valid time period
    /// </summary>
    /// <remarks>
    /// Ticket is in UTC!
    /// </remarks>
    /// <returns>true if valid</returns>
    private bool isTicketValid()
    {
      // A ticket counts as valid only when it is non-empty, parsed successfully, a web project
      // exists, and the shifted ticket time lies within TicketValidMinutes of the current UTC time
      // in either direction.
      bool isValid = false;
      
      try
      {
       if (this.Ticket != null && this.Ticket != "")
       {
         if (bTicket)
         {
          // Example: with TicketValidMinutes 10, a diff of -7 or 7 passes and 12 fails. The sign
          // of diff depends on SWUtil.diffInMinutes, but Math.Abs makes the check symmetric.
          int diff = SWUtil.diffInMinutes(this.TicketTSinUTC, System.DateTime.Now.ToUniversalTime());
          // Without a project there is no time limit to compare against, so the ticket is
          // rejected.
          if (theWebProject != null)
          {
            // Is the ticket inside a valid time period?
            if (System.Math.Abs(diff) <= theWebProject.TicketValidMinutes)
            {
              isValid = true;
            }
            else
            {
              log.Error("Ticket mismatch(" + diff +") at " + DateTime.Now.ToLongTimeString()); 
              isValid = false;
            }
          }
          else
          {
           log.Error("No Web project to check Ticket Validity");
           isValid = false;
          }
         }
         else
         {
          log.Error("Unparsable Ticket to check!");
          isValid = false;
         }
       }
       else
       {
        // Ticket ist leer - obwohl Modul ein gefordert und Verschlüsselung verwendet wird 
        log.Error("No Ticket to check!");
        isValid = false;
       }
      }
     catch (Exception ex)
    {
       log.Error("Checking Ticket Validity failed", ex);
       isValid = false;
    }


    return isValid;
    }
    
    /// <summary>
    /// Build the ASRequestParameterObject ...
    /// </summary>
    private int takeOverParams()
    {
     int result = 3998;
     
     try
     {
      if (UncodedParams != null && UncodedParams!= "")
      {
       // The decoded XML is parsed into this same collection, so the parameters end up in the
       // object that called unpackParams.
       result = buildASRP(UncodedParams);
      }
      else
      {
       log.Error("No params to take over");
       result = 3067;
      }
     }
     catch (Exception ex)
    {
       log.Error("Taking over params failed", ex);
       result = 3067;
    }


    
    return result;
    }
    
    #endregion
   
    private static ILog log = LogManager.GetLogger( 
                                  MethodBase.GetCurrentMethod().DeclaringType );


  }
  # endregion
}
