using System;
using System.Reflection;
using System.Collections;
using log4net;
using PelteLin.NET;

namespace DraleLia {
	/// <summary>
	/// This class is used to represent the LicValues and the child of 
	/// the LicValueParts collection
	/// </summary>
	public class LicValues : PelteLinObjects {

		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Maps onto tblLicValue. Within a part, each value is identified by LVToken. LVName,
		/// isVisible, isSystem and Tag are only used by some part kinds, as marked below.
		/// </summary>
		public LicValues(): base(new LicValue().GetType()) {
			if(log.IsDebugEnabled) log.Debug("LicValues is instantiated");
			FieldDefs.Tablename	= "tblLicValue";
			FieldDefs.add("idLicValue",	typeInt,	 4, false);
			FieldDefs.add("idxLicValuePart",	typeInt,	 1, true);
			FieldDefs.add("LVToken",	typeInt,	 1, false);
			FieldDefs.add("LVValue",	typeString,	 1, true, 4000);
			FieldDefs.add("LVName",		typeString,	 1, true, 255);	// only valid with config-tabs
			FieldDefs.add("Modifier",	typeInt,	 1, true);
			FieldDefs.add("LVChangeValue",	typeString,	 1, true, 4000);
			FieldDefs.add("isVisible",	11,	 1, true);		// only valid with config-tabs and lic-keys
			FieldDefs.add("isSystem",	11,	 1, true);		// only valid with config-tabs 
			FieldDefs.add("Tag",	typeInt,			 1, true);			// only valid with config-tabs 
            FieldDefs.add("LastApplied", typeDateTime, 1, true);
			FieldDefs.add("Created",	typeDateTime, 1, true);
			FieldDefs.add("CreatedBy",	typeString, 1, true, 40);
			FieldDefs.add("Modified",	typeDateTime, 1, true);
			FieldDefs.add("ModifiedBy",	typeString, 1, true, 40);
		}
		/// <summary>
		/// This method is used to get the value from the LicValues collection, if the token
		/// already exists in the LicValues collection else a new LicValue is created.
		/// </summary>
		/// <param name="token">The token to use</param>
		/// <param name="provide">Whether new LicValue has to be provide when not found in LicValues collection</param>
		/// <returns>Returns the value</returns>
		public LicValue getValue(int token, bool provide = true) {
			// The first value with the token wins. With provide false and no match, null is
			// returned.
			LicValue value = null;
			foreach(LicValue val in this) {
				if(val.getFieldByName("LVToken").AsInteger == token) {
					value = val;
					break;	
				}
			}
			if(value == null) {
				if(provide) {
					value = new LicValue();
					value.initObject(this);
					Add(value);
					value.getFieldByName("LVToken").AsInteger = token;
				}
			}
			// Found and newly created values alike are untagged before they are returned.
			if(value != null) {
				value.unTagIt();
			}
	
			return value;
		}
		/// <summary>
		/// The method is used to store the licence info in the LicValues
		/// collection.
		/// </summary>
		/// <param name="token">The token to use</param>
		/// <param name="value">The value to set</param>
		/// <param name="overwriteServerChanges">Whether server changes should be overwritten</param>
		/// <returns>Returns true if everything went fine else false</returns>
		public bool addLicenceData(int token, string value, bool overwriteServerChanges) {
			bool returnvalue = true;
			// getValue sits outside the try, so a failure there propagates instead of returning
			// false. A value it created stays in the collection even if the writes below fail.
			LicValue val = getValue(token, true);
			try {
				val.getFieldByName("LVValue").AsString = value;
				// Setting Modifier and LVChangeValue to null drops any server-side change recorded
				// for this value, so LVValue stands as given. With false, these fields are kept.
				if(overwriteServerChanges) {
					val.getFieldByName("Modifier").AsInteger = 0;
					val.getFieldByName("Modifier").Null = true;
					val.getFieldByName("LVChangeValue").AsString = "";
					val.getFieldByName("LVChangeValue").Null = true;
				}
			}
			catch(Exception ex) { 
                returnvalue = false;
                log.Error("Error entering licence data", ex);
            }

			return returnvalue;
		}
		/// <summary>
		/// This method is used to set info about a add-on in the Licence Key Part
		/// of the LicValueParts collection
		/// </summary>
		/// <param name="key">The key to use</param>
		/// <param name="isVisible">If the key is visible</param>
		/// <param name="overwriteServerChanges">Whether to overwrite server changes</param>
		/// <returns>Returns true if everything went fine else false</returns>
		public bool addLicenceKey(string key, bool isVisible, bool overwriteServerChanges) {
			bool returnvalue = true;
			// A licence key part holds its key under token 1 only, so a second call replaces the
			// stored key.
			LicValue val = getValue(1, true);
			try {
				val.getFieldByName("LVValue").AsString = key;
				val.getFieldByName("isVisible").AsBoolean = isVisible;
				if(overwriteServerChanges) {
					val.getFieldByName("Modifier").AsInteger = 0;
					val.getFieldByName("Modifier").Null = true;
					val.getFieldByName("LVChangeValue").AsString = "";
					val.getFieldByName("LVChangeValue").Null = true;
				}
			}
			catch(Exception ex) { 
				returnvalue = false; 
                log.Error("Error entering licence key", ex);
            }

			return returnvalue;
		}
		/// <summary>
		/// This method is to set info about a add-on in the Module Part
		/// of the LicValueParts collection
		/// </summary>
		/// <param name="token">The token to use</param>
		/// <param name="value">The value to use</param>
		/// <param name="overwriteServerChanges">Whether to overwrite server changes</param>
		/// <returns>Returns true if everything went fine else false</returns>
		public bool addModuleData(int token, string value, bool overwriteServerChanges) {
			bool returnvalue = true;
			// Module data uses the caller's token, so each token holds one value and a repeated
			// token overwrites it.
			LicValue val = getValue(token, true);
			try {
				val.getFieldByName("LVValue").AsString = value;
				if(overwriteServerChanges) {
					val.getFieldByName("Modifier").AsInteger = 0;
					val.getFieldByName("Modifier").Null = true;
					val.getFieldByName("LVChangeValue").AsString = "";
					val.getFieldByName("LVChangeValue").Null = true;
				}
			}
			catch(Exception ex) { 
                returnvalue = false;
                log.Error("Error entering module data", ex);
            }

			return returnvalue;
		}
		/// <summary>
		/// This method is used to set info about a add-on in the Module Key Part
		/// of the LicValueParts collection
		/// </summary>
		/// <param name="key">The key to use</param>
		/// <param name="isVisible">If the key is visible</param>
		/// <param name="overwriteServerChanges">Whether to overwrite server changes</param>
		/// <returns>Returns true if everything went fine else false</returns>
		public bool addModuleKey(string key, bool isVisible, bool overwriteServerChanges) {
			bool returnvalue = true;
			// A module key part holds its key under token 1 only, so a second call replaces the
			// stored key.
			LicValue val = getValue(1, true);
			try {
				val.getFieldByName("LVValue").AsString = key;
				val.getFieldByName("isVisible").AsBoolean = isVisible;
				if(overwriteServerChanges) {
					val.getFieldByName("Modifier").AsInteger = 0;
					val.getFieldByName("Modifier").Null = true;
					val.getFieldByName("LVChangeValue").AsString = "";
					val.getFieldByName("LVChangeValue").Null = true;
				}
			}
			catch(Exception ex) { 
				returnvalue = false; 
                log.Error("Error entering module key", ex);
            }

			return returnvalue;
		}
		/// <summary>
		/// This method is used to set info about a add-on in the Module User Part 
		/// of the LicValueParts collection
		/// </summary>
		/// <param name="user">The user value to use</param>
		/// <param name="usertype">The user type to be used</param>
		/// <param name="isDeactivated">Whether the user is deactivated</param>
		/// <param name="useIsDeactivated">Whether isDeactivated to be used</param>
		/// <param name="lastValidation">The last validation info</param>
		/// <param name="overwriteServerChanges">Whether server changes be should be overwritten</param>
		/// <returns>Returns true if everything went fine else false</returns>
		public bool addModuleUser(string user, string usertype, bool isDeactivated, 
			bool useIsDeactivated, string lastValidation, bool overwriteServerChanges) {
			bool returnvalue = true;
			// Tokens in a user part: 1 user name, 2 user type, 3 deactivated flag, 4 last
			// validation.
			LicValue val = getValue(1, true);
			try {
				val.getFieldByName("LVValue").AsString = user;
				// An empty usertype leaves token 2 as it was. A null one throws here, and the
				// method returns false.
				if(!usertype.Equals("")) {
					val = getValue(2, true);
					val.getFieldByName("LVValue").AsString = usertype;
				}
				if(useIsDeactivated) {
					val = getValue(3, true);
					// The flag is stored as the text "True" or "False".
					val.getFieldByName("LVValue").AsString = Convert.ToString(isDeactivated);
				}
				// An empty lastValidation leaves token 4 as it was. A null one throws, as with
				// usertype.
				if(!lastValidation.Equals("")) {
					val = getValue(4, true);
					val.getFieldByName("LVValue").AsString = lastValidation;
				}
				if(overwriteServerChanges) {
					val.getFieldByName("Modifier").AsInteger = 0;
					val.getFieldByName("Modifier").Null = true;
					val.getFieldByName("LVChangeValue").AsString = "";
					val.getFieldByName("LVChangeValue").Null = true;
				}
			}
			catch(Exception ex) { 
				returnvalue = false; 
                log.Error("Error entering module user", ex);
            }

			return returnvalue;
		}
		/// <summary>
		/// This method is used to set the config values into the LicValueParts
		/// collection.
		/// </summary>
		/// <param name="configname">The config name to use</param>
		/// <param name="configvalue">The config value to use</param>
		/// <param name="useValue">Whether the config value should be used</param>
		/// <param name="isVisible">Whether the config is visible</param>
		/// <param name="useIsVisible">Whether the isVisible should be used</param>
		/// <param name="isSystem">Whether the config is system</param>
		/// <param name="useIsSystem">Whether the isSystem should be used</param>
		/// <param name="tag">The tag to be used</param>
		/// <param name="useTag">Whether the tag should be be used</param>
		/// <param name="overwriteServerChanges">Whether the server should be overwritten</param>
		/// <returns>Returns true if everything went fine else false</returns>
		public bool addConfig(string configname, string configvalue, bool useValue, 
			bool isVisible, bool useIsVisible, bool isSystem, 
			bool useIsSystem, int tag, bool useTag, 
			bool overwriteServerChanges) {

			bool returnvalue = true;
			// A config part keeps its name, value and flags together under token 1.
			LicValue val = getValue(1, true);
			try {
				// The name is always written, even when useValue is false.
				val.getFieldByName("LVName").AsString = configname;
				if(useValue) {
					val.getFieldByName("LVValue").AsString = configvalue;
					// Server changes are only cleared when the value itself is written.
					if(overwriteServerChanges) {
						val.getFieldByName("Modifier").AsInteger = 0;
						val.getFieldByName("Modifier").Null = true;
						val.getFieldByName("LVChangeValue").AsString = "";
						val.getFieldByName("LVChangeValue").Null = true;
					}
				}

				// Each use flag lets a caller update one field without touching the others.
				if(useIsVisible) {
					val.getFieldByName("isVisible").AsBoolean = isVisible;
				}
				if(useIsSystem) {
					val.getFieldByName("isSystem").AsBoolean = isSystem;
				}
				if(useTag) {
					val.getFieldByName("Tag").AsInteger = tag;
				}
			}
			catch(Exception ex) { 
				returnvalue = false; 
                log.Error("Error entering config data", ex);
            }

			return returnvalue;
		}
		/// <summary>
		/// This method is used to fill the licence data, from the 
		/// LicValues collection,  in the array list that will
		/// be used for updating the entries of tblLicValue table.
		/// </summary>
		/// <param name="al">The array list to be used</param>
		/// <param name="mode">The mode that is to be used</param>
		public void fillLicenceData(ArrayList al, int mode) {
			
				// al is filled as key/value pairs. For token 7 the pair is "7" followed by the
				// value. Only values passing useValue(mode) are included.
				foreach(LicValue value in this) {
					if(value.useValue(mode)) {
						al.Add(value.getFieldByName("LVToken").AsString);
						al.Add(value.getValue());
					}
				}
		}
		/// <summary>
		/// This method is used to fill the licence key data, from the 
		/// LicValues collection,  in the array list that will
		/// be used for updating the entries of tblLicValue table.
		/// </summary>
		/// <param name="al">The array</param>
		/// <param name="keynr">The key nr to use</param>
		/// <param name="mode">The mode that is to be used</param>
		public void fillLicenceKeyData(ArrayList al, int keynr, int mode) {

			foreach(LicValue value in this) {
				if(value.useValue(mode)) {
					// The key ignores the token, so every included value in this part gets the
					// same key, for example "KEY--K2" for keynr 2.
					al.Add("KEY--K"+keynr);
					al.Add(value.getValue());
				}
			}
		}
		/// <summary>
		/// This method is used to get the module data from the LicValues
		/// collection, and will be used for updating the tblLicValue table entries.
		/// </summary>
		/// <param name="al">The array list to be used</param>
		/// <param name="moduleid">The module id to use</param>
		/// <param name="mode">The mode that is to be used</param>
		public void fillModuleData(ArrayList al, string moduleid, int mode) {
			
				foreach(LicValue value in this) {
					if(value.useValue(mode)) {
						// For moduleid "M1" and token 7, the key is "M1--7".
						al.Add(moduleid+"--"+value.getFieldByName("LVToken").AsString);
						al.Add(value.getValue());
					}
				}
		}
		/// <summary>
		/// This method is used to get the module key data from the LicValues
		/// collection, and will be used for updating the tblLicValue table entries.
		/// </summary>
		/// <param name="al">The array list to be used</param>
		/// <param name="keynr">The key number to use</param>
		/// <param name="moduleid">The module id to use</param>
		/// <param name="mode">The mode that is to be used</param>
		public void fillModuleKeyData(ArrayList al, int keynr, string moduleid, int mode) {

			foreach(LicValue value in this) {
				if(value.useValue(mode)) {
					// Each value gives two pairs. For moduleid "M1" and keynr 2, "M1--K2##1" holds
					// the key and "M1--K2##2" holds its isVisible flag.
					al.Add(moduleid+"--K"+keynr+"##1");
					al.Add(value.getValue());
					al.Add(moduleid+"--K"+keynr+"##2");
					al.Add(value.getFieldByName("isVisible").AsString);
				}

			}
		}
		/// <summary>
		/// This method is used to get the module user data from the LicValues
		/// collection, and will be used for updating the tblLicValue table entries.
		/// </summary>
		/// <param name="al">The array list to be used</param>
		/// <param name="usernr">The user number to use</param>
		/// <param name="moduleid">The module id to use</param>
		/// <param name="mode">The mode that is to be used</param>
		public void fillModuleUserData(ArrayList al, int usernr, string moduleid, int mode) {

			foreach(LicValue value in this) {
				if(value.useValue(mode)) {
					// For moduleid "M1", usernr 3 and token 2, the key is "M1--U3##2", which
					// carries the user type.
					al.Add(moduleid+"--U"+usernr+"##"+value.getFieldByName("LVToken").AsString);
					al.Add(value.getValue());
				}
			}
		}
		/// <summary>
		/// This method is used to get the config data from the LicValues
		/// collection, and will be used for updating the tblLicValue table entries.
		/// </summary>
		/// <param name="al">The array list to be used</param>
		/// <param name="cis">The cis id to use</param>
		/// <param name="mode">The mode that is to be used</param>
		public void fillConfigData(ArrayList al, int cis, int mode) {

			foreach(LicValue value in this) {
				if(value.useValue(mode)) {
					// Each value gives five pairs: C1 name, C2 value, C3 isVisible, C4 isSystem,
					// C5 Tag. For cis 5 the keys run from "5--C1" to "5--C5".
					al.Add(cis+"--C1");
					al.Add(value.getFieldByName("LVName").AsString);
					al.Add(cis+"--C2");
					al.Add(value.getValue());
					al.Add(cis+"--C3");
					al.Add(value.getFieldByName("isVisible").AsString);
					al.Add(cis+"--C4");
					al.Add(value.getFieldByName("isSystem").AsString);
					al.Add(cis+"--C5");
					al.Add(value.getFieldByName("Tag").AsString);
				}
			}
		}
	}
}
