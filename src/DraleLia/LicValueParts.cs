using System;
using System.Reflection;
using System.Collections;
using log4net;
using PelteLin.NET;

namespace DraleLia {
	/// <summary>
	/// This class is responsible for a list of objects of the type LicValuePart
	/// </summary>
	public class LicValueParts: PelteLinObjects {
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Maps the collection onto tblLicValuePart. Each item is a LicValuePart, and Parttype
		/// tells its kind: 0 licence, 1 module, 2 config, 3 licence key, 4 module key, 5 module
		/// user.
		/// </summary>
		public LicValueParts(): base(new LicValuePart().GetType()) {
			if(log.IsDebugEnabled) log.Debug("LicValueParts is instantiated");
			FieldDefs.Tablename	= "tblLicValuePart";
			FieldDefs.add("idLicValuePart",	typeInt,	 4, false);
			FieldDefs.add("idxLicValueGroup",	typeInt,	 1, true);
			FieldDefs.add("Parttype",	typeInt, 1, false);
			FieldDefs.add("PartID",	typeInt,	 1, true);
			FieldDefs.add("Partname",	typeString, 1, true, 250);
			FieldDefs.add("Created",	typeDateTime, 1, true);
			FieldDefs.add("CreatedBy",	typeString, 1, true, 40);
			FieldDefs.add("Modified",	typeDateTime, 1, true);
			FieldDefs.add("ModifiedBy",	typeString, 1, true, 40);
		}
		/// <summary>
		/// This method is used to get the licence part, from the LicValueParts collection,
		/// that is of the part type, Licence.
		/// </summary>
		/// <param name="provide">The provide to be used</param>
		/// <returns>Returns the licence part if found else null</returns>
		private LicValuePart getLicencePart(bool provide) {
	
			// Only one part of type 0 is looked for. The first match wins, and any further type-0
			// parts are ignored.
			LicValuePart part = null;
			foreach(LicValuePart p in  this) {
				if(p.getFieldByName("Parttype").AsInteger == 0) {
					part = p;
					break;	
				}
			}

			// With provide false, a missing part gives null and the collection stays unchanged.
			// With true, a new part is added. The fill methods pass false, so they never add
			// parts.
			if(part == null) {
				if(provide) {
					part = new LicValuePart();
					part.initObject(this);
					Add(part);
					part.getFieldByName("Parttype").AsInteger = 0;
				}
			}
			return part;
		}
		/// <summary>
		/// This method is used to get the licence key part, from the LicValueParts collection,
		/// that is of the part type, Licence Key.
		/// </summary>
		/// <param name="key">The key to use</param>
		/// <param name="provide">The provide to be used</param>
		/// <returns>Returns the licence key part if found else null</returns>
		private LicValuePart getLicenceKeyPart(string key, bool provide) {

			// Licence key parts are told apart by Partname. The match is an exact, case-sensitive
			// comparison, so "ABC" and "abc" give two separate parts.
			LicValuePart part = null;
			foreach(LicValuePart p in this) {
				if(p.getFieldByName("Parttype").AsInteger == 3) {
					if(p.getFieldByName("Partname").AsString.Equals(key)) {
						part = p;
						break;
					}	
				}
			}

			// The new part takes the key as its Partname, so a later call with the same key finds
			// it again instead of adding a second part.
			if(part == null) {
				if(provide) {
					part = new LicValuePart();
					part.initObject(this);
					Add(part);
					part.getFieldByName("Parttype").AsInteger = 3;
					part.getFieldByName("Partname").AsString = key;
				}
			}
			return part;
		}
		/// <summary>
		/// This method is used to get the module part, from the LicValueParts collection,
		/// that is of the part type, Module.
		/// </summary>
		/// <param name="provide">Provide to be used</param>
		/// <returns>Returns the module part if found else null</returns>
		private LicValuePart getModulePart(bool provide) {

			// Like the licence part, the module part is looked up by type alone, and the first
			// type-1 part wins.
			LicValuePart part = null;
			foreach(LicValuePart p in this) {
				if(p.getFieldByName("Parttype").AsInteger == 1) {
					part = p;
					break;	
				}
			}

			if(part == null) {
				if(provide) {
					part = new LicValuePart();
					part.initObject(this);
					Add(part);
					part.getFieldByName("Parttype").AsInteger = 1;
				}
			}
			return part;
		}
		/// <summary>
		/// This method is used to get the module key part, from the LicValueParts collection,
		/// that is of the part type, Module Key
		/// </summary>
		/// <param name="key">The key to use</param>
		/// <param name="provide">Provide to be used</param>
		/// <returns>Returns the module key part if found else null</returns>
		private LicValuePart getModuleKeyPart(string key, bool provide) {

			// Module key parts use type 4 and the key as Partname, with the same exact-match rule
			// as licence keys.
			LicValuePart part = null;
			foreach(LicValuePart p in this) {
				if(p.getFieldByName("Parttype").AsInteger == 4) {
					if(p.getFieldByName("Partname").AsString.Equals(key)) {
						part = p;
						break;
					}	
				}
			}

			if(part == null) {
				if(provide) {
					part = new LicValuePart();
					part.initObject(this);
					Add(part);
					part.getFieldByName("Parttype").AsInteger = 4;
					part.getFieldByName("Partname").AsString = key;
				}
			}
			return part;
		}
		/// <summary>
		/// This method is used to get the module user part, from the LicValueParts collection,
		/// that is of the part type, Module User.
		/// </summary>
		/// <param name="user">The user to use</param>
		/// <param name="provide">Provide to be used</param>
		/// <returns>Returns the module user part if found else null</returns>
		private LicValuePart getModuleUserPart(string user, bool provide) {

			// Module user parts use type 5, and the user string is the exact-match Partname.
			LicValuePart part = null;
			foreach(LicValuePart p in this) {
				if(p.getFieldByName("Parttype").AsInteger == 5) {
					if(p.getFieldByName("Partname").AsString.Equals(user)) {
						part = p;
						break;
					}
				}
			}

			if(part == null) {
				if(provide) {
					part = new LicValuePart();
					part.initObject(this);
					Add(part);
					part.getFieldByName("Parttype").AsInteger = 5;
					part.getFieldByName("Partname").AsString = user;
				}
			}
			return part;
		}
		/// <summary>
		/// This method is used to get the config part, from the LicValueParts collection,
		/// that is of the part type, Config.
		/// </summary>
		/// <param name="configname">The config name to use</param>
		/// <param name="provide">Provide to be used</param>
		/// <returns>Returns the config part if found else null</returns>
		private LicValuePart getConfigPart(string configname, bool provide) {

			// Config parts use type 2, and the config name is the exact-match Partname.
			LicValuePart part = null;
			foreach(LicValuePart p in this) {
				if(p.getFieldByName("Parttype").AsInteger == 2) {
					if(p.getFieldByName("Partname").AsString.Equals(configname)) {
						part = p;
						break;
					}
				}
			}

			if(part == null) {
				if(provide) {
					part = new LicValuePart();
					part.initObject(this);
					Add(part);
					part.getFieldByName("Parttype").AsInteger = 2;
					part.getFieldByName("Partname").AsString = configname;
				}
			}
			return part;
		}
		/// <summary>
		/// The method to use to set info about a add-on in the Licence Part
		/// of the LicValueParts collection
		/// </summary>
		/// <param name="token">The token to use</param>
		/// <param name="value">The value to use</param>
		/// <param name="overwriteServerChanges">Whether to overwrite server changes</param>
		/// <returns>Returns true if everything went fine else false</returns>
		public bool addLicenceData(int token, string value, bool overwriteServerChanges) {

			// The part is created on demand, so it is never null here. The result is whatever the
			// part's own add returns.
			LicValuePart part  = getLicencePart(true);
			return part.addLicenceData(token, value, overwriteServerChanges);
		}
		/// <summary>
		/// The method to use to set info about a add-on in the Licence Key Part
		/// of the LicValueParts collection
		/// </summary>
		/// <param name="key">The key to use</param>
		/// <param name="isVisible">If the key is visible</param>
		/// <param name="overwriteServerChanges">Whether to overwrite server changes</param>
		/// <returns>Returns true if everything went fine else false</returns>
		public bool addLicenceKey(string key, bool isVisible, bool overwriteServerChanges) {

			LicValuePart part = getLicenceKeyPart(key, true);
			return part.addLicenceKey(key, isVisible, overwriteServerChanges);
		}
		/// <summary>
		/// This method is used to set info about a add-on in the Module Part
		/// of the LicValueParts collection
		/// </summary>
		/// <param name="token">The token to use</param>
		/// <param name="value">The value to use</param>
		/// <param name="overwriteServerChanges">Whether to overwrite server changes</param>
		/// <returns>Returns true if everything went fine else false</returns>
		public bool addModuleData(int token, string value, bool overwriteServerChanges) {

			LicValuePart part  = getModulePart(true);
			return part.addModuleData(token, value, overwriteServerChanges);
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

			LicValuePart part = getModuleKeyPart(key, true);
			return part.addModuleKey(key, isVisible, overwriteServerChanges);
		}
		/// <summary>
		/// The method to use to set info about a add-on in the Module User Part 
		/// of the LicValueParts collection
		/// </summary>
		/// <param name="user">The user to use</param>
		/// <param name="usertype">The user type to use</param>
		/// <param name="isDeactivated">Whether the user is deactivated</param>
		/// <param name="useIsDeactivated">Whether to use the isDeactivated</param>
		/// <param name="lastValidation">The last validation to use</param>
		/// <param name="overwriteServerChanges">Whether to overwrite server changes</param>
		/// <returns>Returns true if everything went fine else false</returns>
		public bool addModuleUser(string user, string usertype, bool isDeactivated, 
									bool useIsDeactivated, string lastValidation, bool overwriteServerChanges) {

			LicValuePart part = getModuleUserPart(user, true);
			return part.addModuleUser(user, usertype, isDeactivated, useIsDeactivated, 
									lastValidation, overwriteServerChanges);
		}
		/// <summary>
		/// This method is used to set the config values into the LicValueParts
		/// collection.
		/// </summary>
		/// <param name="configname">The config name to use</param>
		/// <param name="configvalue">The config value to use</param>
		/// <param name="useValue">Whether to use value</param>
		/// <param name="isVisible">Whether the config is visible</param>
		/// <param name="useIsVisible">Whether to use the isVisible</param>
		/// <param name="isSystem">Whether the config is system</param>
		/// <param name="useIsSystem">Whether to use the isSystem</param>
		/// <param name="tag">The tag to use</param>
		/// <param name="useTag">Whether to use tag</param>
		/// <param name="overwriteServerChanges">Whether to overwrite server changes</param>
		/// <returns>Returns true if everything went fine else false</returns>
		public bool addConfigData(string configname, string configvalue, bool useValue, 
									bool isVisible, bool useIsVisible, bool isSystem, 
									bool useIsSystem, int tag, bool useTag, 
									bool overwriteServerChanges) {
			
			LicValuePart part = getConfigPart(configname, true);
			return part.addConfig(configname, configvalue, useValue, isVisible, useIsVisible, isSystem, 
													useIsSystem, tag, useTag, overwriteServerChanges);
		}
		/// <summary>
		/// This method is used to fill the licence data, from the 
		/// LicValueParts collection,  in the array list that will
		/// be used for updating the entries of tblLicValue table.
		/// </summary>
		/// <param name="al">The array list to be used</param>
		/// <param name="mode">The mode indicating which fields could be included</param>
		public void fillLicenceData(ArrayList al, int mode) {
			
				// When there is no licence part, nothing is added to al.
				LicValuePart part = getLicencePart(false);
				if(part != null) {
					part.fillLicenceData(al, mode);	
				}
		}
		/// <summary>
		/// This method is used to fill the licence keys data, from the 
		/// LicValueParts collection,  in the array list that will
		/// be used for updating the entries of tblLicValue table.
		/// </summary>
		/// <param name="al">The array list to be used</param>
		/// <param name="mode">The mode indicating which fields could be included</param>
		public void fillLicenceKeysData(ArrayList al, int mode) {
			// Every licence key part adds its own entries to al, in collection order.
			foreach(LicValuePart p in this) {
				if(p.getFieldByName("Parttype").AsInteger == 3) {
					p.fillLicenceKeysData(al, mode);	
				}
			}
		}
		/// <summary>
		/// This method is used to get the module data from the LicValueParts
		/// collection, and will be used for updating the tblLicValue table entries.
		/// </summary>
		/// <param name="al">The arraylist to be used</param>
		/// <param name="moduleid">The module id to use</param>
		/// <param name="mode">The mode indicating which fields could be included</param>
		public void fillModuleData(ArrayList al, string moduleid, int mode) {
			// Entries go in a fixed order: module data first, then all module keys, then all
			// module users. Within each group the order follows the collection.
			LicValuePart part = getModulePart(false);
			if(part != null) {
				part.fillModuleData(al, moduleid, mode);	
			}

			foreach(LicValuePart p in this) {
				if(p.getFieldByName("Parttype").AsInteger == 4) {
					p.fillModuleKeyData(al, moduleid, mode);	
				}
			}

			foreach(LicValuePart p in this) {
				if(p.getFieldByName("Parttype").AsInteger == 5) {
					p.fillModuleUserData(al, moduleid, mode);	
				}
			}
		}
		/// <summary>
		/// This method is used to get the config data from the LicValueParts
		/// collection, and will be used for updating the tblLicValue table entries.
		/// </summary>
		/// <param name="al">The array list to be used</param>
		/// <param name="mode">The mode indicating which fields could be included</param>
		public void fillConfigsData(ArrayList al, int mode) {
			// Every config part adds its own entries to al, in collection order.
			foreach(LicValuePart p in this) {
				if(p.getFieldByName("Parttype").AsInteger == 2) {
					p.fillConfigData(al, mode);	
				}
			}
		}
	}
}
