/*
 * Generates licence keys for a configured project through LPWASALGInterface and can record each
 * key as a WASActivation row linked to customer and reseller records, then write all keys to a
 * text file sent to the browser. Both static methods follow the same path: find the WebProject,
 * call the generator numberOfSNs or numberOfKeys times, after each success store the record if
 * storeInDB is set and append the filtered key text to resultKeys with <br/> separators, and
 * finally write the file if storeInFile is set and keys remain. Errors come back as a localized
 * message string, while resultKeys and info are passed back by ref.
 */
using System;
using System.Data.SqlTypes;
using System.Web;
using PelteLin.NET;
using MKLanguageCollection;


using log4net;
using BrimeVik;

namespace MelriRa
{
	public class KeyGenerator
	{
		private static ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		/*
		* Return value:
		*	string errormessage
		*
		*/
		public static string GenerateSerialnumber(
			string project, 
			string moduleId, 
			string additionalDays, 
			string validUntilDay, 
			int additionalLicenses, 
			bool keyDetails, 
			bool storeInDB, 
			bool storeInFile, 
			string externalGroup, 
			string externalId, 
			bool isLocked, 
			int maxTries, 
			string customerId, 
			string resellerId, 
			string reseller, 
			string notice, 
			string hostname, 
			int numberOfSNs,
			string language, 
			string userAlias,
			ref string resultKeys, 
			ref string info, 
			SJDBProperty dbp, 
			DraleLia.WebProjects projects, 
			string userDirPath, 
			HttpResponse Response, 
			HttpServerUtility Server,
			bool unlimitedInstallations)
		{
			// errormessage is the only return value; it stays empty unless a step records an
			// error, so callers treat an empty string as success.
			string errormessage = string.Empty;
			try
			{
				log.Debug("GenerateSerialnumber(" + project + ", " + moduleId + ", " + additionalDays + ", " + validUntilDay + ", " + additionalLicenses + ", " + keyDetails + ", " + storeInDB + ", " + storeInFile + ", " + externalGroup + ", " + externalId + ", " + isLocked + ", " + maxTries + ", " + customerId  + ", " + resellerId + ", " + reseller + ", " + notice + ", " + hostname + ", " + numberOfSNs + ", " + language + ", " + userAlias + ", " + resultKeys + ", " + info + ", " + userDirPath + ", " + unlimitedInstallations + ")");

				// Prepare validation-engine
				DraleLia.WebProject wp = projects.getProjectByIdOrDesc(project);
				// An unknown project throws here; the outer catch logs it and returns the
				// localized unexpected.error text, with resultKeys still holding the caller's
				// value.
				if (wp == null) throw new Exception("Unknown project: " + project);
				
				LPWASALGInterface oApp = new LPWASALGInterface(wp, userDirPath, language);
				if (oApp == null) throw new Exception("Unable to initialize LPWASALGInterface object!");

				// Iterate the generation of serial numbers as often as the parameter numberOfSNs tells.
				string sLPKeyInfo = "";
				string sLPErrorInfo = "";  
				
				log.Debug("Create " + numberOfSNs + " serial numbers.");
				// resultKeys is cleared before the loop so the caller's value never mixes with new
				// keys; each iteration appends to it with <br/> as separator.
				resultKeys = "";
				
				for (int i = 0; i < numberOfSNs; i++)
				{
					// A result of 0 is treated as success; sLPKeyInfo and sLPErrorInfo are reused
					// across iterations, and hostname is passed for two parameters.
					if (oApp.GenerateSerialNumber(moduleId, hostname, hostname, additionalLicenses, additionalDays, validUntilDay, ref sLPKeyInfo, ref sLPErrorInfo, keyDetails, unlimitedInstallations) == 0)
					{
						if (storeInDB)
						{
							log.Debug("Store the key " + DraleLiaFrontend.AcquireKey(sLPKeyInfo) + " in db.");
							DraleLia.WASActivation myWASA = new DraleLia.WASActivation();
							// Each key gets its own WASActivation, initialised against a fresh
							// WASActivations collection and saved alone with storeInRecord.
							myWASA.initObject(new DraleLia.WASActivations());
					
							// Fill the object's fields here:
							myWASA.getFieldByName("Projectname").AsString = wp.ProjectID;
							myWASA.getFieldByName("ModuleID").AsString = DraleLiaFrontend.AcquireModuleID(moduleId);
							myWASA.getFieldByName("EntryKey").AsString = DraleLiaFrontend.AcquireKey(sLPKeyInfo);
							myWASA.getFieldByName("Keytype").AsInteger = 2;		// Serialnumber
							myWASA.getFieldByName("ExternalGroup").AsString = externalGroup;
							myWASA.getFieldByName("ExternalId").AsString = externalId;
							myWASA.getFieldByName("IsLocked").AsBoolean = isLocked;
							// MaxTries is written only for positive values; 0 or less leaves the
							// field as initObject set it.
							if (maxTries > 0)
							{
								myWASA.getFieldByName("MaxTries").AsInteger = maxTries;
							}
							myWASA.getFieldByName("Notice").AsString = notice;
							myWASA.getFieldByName("LicenceInfo").AsString = wp.DefaultLicenceInfo;
							myWASA.getFieldByName("ExpiresAfterDays").AsInteger = wp.ExpiresAfterDay;
							myWASA.getFieldByName("MaxVersion").AsString = wp.DefaultMaxVersion;
							myWASA.getFieldByName("Created").AsDate = DateTime.Now;
							myWASA.getFieldByName("CreatedBy").AsString = userAlias;

							if (myWASA.storeInRecord(dbp))
							{
								if (!String.IsNullOrEmpty(customerId))
								{
									log.Debug("Create mapping to customer: " + customerId);
									int iCustomerId;
									// A customerId or resellerId that is not an integer is skipped
									// without error; both ids go into idxCustomerInfo of
									// tblCustomerInfoWASActivation, paired with the
									// idWASActivation of the record just stored.
									if (int.TryParse(customerId, out iCustomerId))
									{
										string sKeyQuery = "insert into tblCustomerInfoWASActivation (idxCustomerInfo, idxWASActivation) values (" + iCustomerId + ", " + myWASA.getFieldByName("idWASActivation").AsString + ")";
										dbp.execQuery(sKeyQuery);
									}
								}

								if (!String.IsNullOrEmpty(resellerId))
								{
									log.Debug("Create mapping to reseller: " + resellerId);
									int iResellerId;
									if (int.TryParse(resellerId, out iResellerId))
									{
										string sKeyQuery = "insert into tblCustomerInfoWASActivation (idxCustomerInfo, idxWASActivation) values (" + iResellerId + ", " + myWASA.getFieldByName("idWASActivation").AsString + ")";
										dbp.execQuery(sKeyQuery);
									}
								}

								// info is overwritten for each stored key, so it reflects the last
								// one.
								info = LanguageCollection.getTextForID(language, 411); // "Your data has been stored successfully."
							}
							else
							{ // Problems:
								// A failed store clears resultKeys and sets errormessage, but the
								// loop goes on, so later keys can still be appended and a later
								// success resets info.
								resultKeys = "";
								errormessage = LanguageCollection.getTextForID(language, 127); // "Sorry, an internal problem occurred while storing data in database!";
							} // if	
						}

						if (keyDetails)
						{
							// With keyDetails every entry containing ':' is dropped, but a
							// separator is still appended when resultKeys is non-empty. Example:
							// "ABC<br/>Server: x<br/>DEF" on an empty resultKeys gives "ABC", then
							// "ABC<br/>", then "ABC<br/><br/>DEF", leaving an empty line where the
							// dropped entry was.
							string[] appInfo = sLPKeyInfo.Split(new string[] {"<br/>"}, StringSplitOptions.RemoveEmptyEntries);
							foreach (string sApp in appInfo)
							{
								string sEntry = sApp.Trim();
								// Remove any info about the current server:
								if (sEntry.IndexOf(":") < 0)
								{
									if (!String.IsNullOrEmpty(resultKeys))
									{
										resultKeys += "<br/>";
									}
									resultKeys += sEntry;
								}
								else
								{
									if (!String.IsNullOrEmpty(resultKeys))
									{
										resultKeys += "<br/>";
									}
								}
							}  // foreach
						}
						else
						{
							string[] appInfo = sLPKeyInfo.Split(new string[] { "<br/>" }, StringSplitOptions.RemoveEmptyEntries);
							foreach (string sApp in appInfo)
							{
								string sEntry = sApp.Trim();
								// Remove any info about the current server:
								if (sEntry.Length == 35)
								{
									if (sEntry[5].ToString() == "-")
									{ // This is a serialnumber
										if (!String.IsNullOrEmpty(resultKeys))
										{
											resultKeys += "<br/>";
										}
										resultKeys += sEntry;
									} // if
								}
							}  // foreach
						} // if keyDetails

					}
					else
					{  // Problems:
						// The first generator failure ends the loop with the generator's error
						// text and an empty resultKeys, so no file is written.
						errormessage = sLPErrorInfo;
						resultKeys = "";
						break;
					} // if
				}  // for

				if (!String.IsNullOrEmpty(resultKeys))
				{
					if (storeInFile)
					{ // Store the newly generated key to text file.
						try
						{
							// Create a next filename:
							string sFilename = project.Trim().Replace(" ", "_") + "-Keylist.txt";
							string sResultPath = SWUtil.fitPath(userDirPath) + sFilename;

							// Write keys into text file:
							using (System.IO.StreamWriter file = System.IO.File.CreateText(sResultPath))
							{
								// Splitting with StringSplitOptions.None keeps empty pieces, so
								// each <br/> becomes a line break and empty entries become blank
								// lines.
								string[] text = resultKeys.Split(new string[] {"<br/>"}, StringSplitOptions.None);
								foreach (string line in text)
								{
									file.WriteLine(line);
						        }
						    } // Close File
							// Provide Result as DownloadLink:
							DraleLiaFrontend.ForceDownload(Response, sResultPath, sFilename);
						}
						catch
						{
							// Errors while writing or sending are not logged here; they only
							// replace errormessage with unexpected.error.
							errormessage = LPWASLanguageCollection.getErrorText(language, "unexpected.error");
						} // try
					}
				}
			}
			catch (Exception exc)
			{
				log.Error("Error in KeyGenerator.GenerateSerialnumber: ", exc);
				errormessage = LPWASLanguageCollection.getErrorText(language, "unexpected.error");
			}
			
			//  Return as compact result:
			return errormessage;
		}  // GenerateSerialnumber


		/// <summary>
		/// Follows the same flow as GenerateSerialnumber with more key options, but the project
		/// comes from ASConfiguration.Projects instead of a parameter, and a generator failure does
		/// not end the loop.
		/// </summary>
		public static string GenerateAdditionalKey(
			string project, 
			string moduleId, 
			string additionalDays, 
			string additionalKeyValue, 
			bool keyDetails,
			string validUntilDay, 
			int instCodeType, 
			string instCode, 
			bool onlineValidationRequired, 
			string demoversion, 
			string activationState, 
			bool unlimitedInstallations, 
			bool additionalLicencesFixed, 
			bool additionalDaysFixed, 
			bool isSerialnumber, 
			int checkLicenceDays, 
			bool storeInDB, 
			bool storeInFile, 
			string externalGroup, 
			string externalId, 
			bool isLocked, 
			int maxTries, 
			string customerId, 
			string resellerId, 
			string reseller, 
			string notice, 
			string hostname, 
			int numberOfKeys, 
			string language, 
			string userAlias,
			ref string resultKeys, 
			ref string info, 
			SJDBProperty dbp, 
			string userDirPath, 
			HttpResponse Response, 
			HttpServerUtility Server)
		{
			string errormessage = string.Empty;
			try
			{
				int iLicences = -1;

				// Prepare validation-engine
				DraleLia.WebProject wp = ASConfiguration.Projects.getProjectByIdOrDesc(project);
				if (wp.ProjectXMLFile != null)
				{
					// For a module of type 4 in the project XML, additionalKeyValue is a flag:
					// "yes" gives 1 licence and any other text 0. Otherwise it is parsed as a
					// base-10 integer, so "5" gives 5 and "yes" throws FormatException.
					if (wp.ProjectXMLFile[DraleLiaFrontend.AcquireModuleID(moduleId)].ModuleType == 4)
					{
						if (additionalKeyValue == "yes")
						{
							iLicences = 1;
						}
						else
						{
							iLicences = 0;
						}
					}
					else
					{
						iLicences = Convert.ToInt32(additionalKeyValue, 10);
					}
				}
        else{
          iLicences = Convert.ToInt32(additionalKeyValue, 10);
        }

				LPWASALGInterface oApp = new LPWASALGInterface(wp, userDirPath, language);

				// Iterate the generation of additional keys as often as the parameter numberOfKeys tells.
				string sLPKeyInfo = "";
				string sLPErrorInfo = "";
				resultKeys = "";
				for (int i = 0; i < numberOfKeys; i++)
				{
					// The module id goes through AcquireModuleID before reaching the generator
					// here, and iLicences takes the place of the raw additionalKeyValue.
					if (oApp.GenerateAdditionalKey(
						DraleLiaFrontend.AcquireModuleID(moduleId), 
						hostname, hostname, 
						iLicences, 
						additionalDays, 
						validUntilDay, 
						onlineValidationRequired, 
						instCodeType, 
						instCode, 
						demoversion, 
						ref sLPKeyInfo, 
						ref sLPErrorInfo, 
						activationState, 
						unlimitedInstallations, 
						additionalLicencesFixed, 
						additionalDaysFixed, 
						isSerialnumber, 
						keyDetails) == 0)
					{
						if (storeInDB)
						{
							DraleLia.WASActivation myWASA = new DraleLia.WASActivation();
							myWASA.initObject(new DraleLia.WASActivations());
			
							// Fill the object's fields here:
							myWASA.getFieldByName("Projectname").AsString = wp.ProjectID;
							myWASA.getFieldByName("EntryKey").AsString = DraleLiaFrontend.AcquireKey(sLPKeyInfo);
							// Keytype follows a fixed priority: onlineValidationRequired gives 1
							// even when isSerialnumber is also true, isSerialnumber alone gives 2,
							// and neither gives 5.
							if (onlineValidationRequired)
							{
								myWASA.getFieldByName("Keytype").AsInteger = 1;		// Online validation key
							}
							else if (isSerialnumber)
							{
								myWASA.getFieldByName("Keytype").AsInteger = 2;		// Serialnumber
							}
							else {
								myWASA.getFieldByName("Keytype").AsInteger = 5;   // LockedLicenceKey
															}
							// CheckLicenceDays, like MaxTries, is only written for positive
							// values.
							if (checkLicenceDays > 0)
							{
								myWASA.getFieldByName("CheckLicenceDays").AsInteger = checkLicenceDays;							}

							myWASA.getFieldByName("ExternalGroup").AsString = externalGroup;
							myWASA.getFieldByName("ExternalId").AsString = externalId;
							myWASA.getFieldByName("IsLocked").AsBoolean = isLocked;
							if (maxTries > 0)
							{
								myWASA.getFieldByName("MaxTries").AsInteger = maxTries;
							}
							myWASA.getFieldByName("Reseller").AsString = reseller;
							myWASA.getFieldByName("Notice").AsString = notice;
							myWASA.getFieldByName("LicenceInfo").AsString = wp.DefaultLicenceInfo;
							myWASA.getFieldByName("ExpiresAfterDays").AsInteger = wp.ExpiresAfterDay;
							myWASA.getFieldByName("MaxVersion").AsString = wp.DefaultMaxVersion;
							myWASA.getFieldByName("Created").AsDate = DateTime.Now;
							myWASA.getFieldByName("CreatedBy").AsString = userAlias;
							if (myWASA.storeInRecord(dbp))
							{
								if (!String.IsNullOrEmpty(customerId))
								{
									log.Debug("Create mapping to customer: " + customerId);
									int iCustomerId;
									if (int.TryParse(customerId, out iCustomerId))
									{
										string sKeyQuery = "insert into tblCustomerInfoWASActivation (idxCustomerInfo, idxWASActivation) values (" + iCustomerId + ", " + myWASA.getFieldByName("idWASActivation").AsString + ")";
										dbp.execQuery(sKeyQuery);
									}
								}

								if (!String.IsNullOrEmpty(resellerId))
								{
									log.Debug("Create mapping to reseller: " + resellerId);
									int iResellerId;
									if (int.TryParse(resellerId, out iResellerId))
									{
										string sKeyQuery = "insert into tblCustomerInfoWASActivation (idxCustomerInfo, idxWASActivation) values (" + iResellerId + ", " + myWASA.getFieldByName("idWASActivation").AsString + ")";
										dbp.execQuery(sKeyQuery);
									}
								}
								

								info = LanguageCollection.getTextForID(language, 411); // "Your data has been stored successfully."
							}
							else
							{ // Problems:
								resultKeys = "";
								errormessage = LanguageCollection.getTextForID(language, 127); // "Sorry, an internal problem occurred while storing data in database!";
							} // if
						}

						// With keyDetails the whole sLPKeyInfo is appended unfiltered, whereas
						// GenerateSerialnumber drops entries containing ':'.
						if (keyDetails)
						{
							if (!String.IsNullOrEmpty(resultKeys))
							{
								resultKeys += "<br/>";
							}
							resultKeys += sLPKeyInfo;
						}
						else
						{
							string[] appInfo = sLPKeyInfo.Split(new string[] { "<br/>" }, StringSplitOptions.RemoveEmptyEntries);
							foreach (string sApp in appInfo)
							{
								string sEntry = sApp.Trim();
								// Remove any info about the current server:
								if (sEntry.Length == 35)
								{
									if (sEntry[5].ToString() == "-")
									{ // This is a serialnumber
										if (!String.IsNullOrEmpty(resultKeys))
										{
											resultKeys += "<br/>";
										}
										resultKeys += sEntry;
									} // if
								}
							}  // foreach
						} // If KeyDetails
					}
					else
					{  // Problems:
						// A failure discards all keys collected so far, but the loop continues;
						// keys from later successful iterations are appended again while
						// errormessage keeps the failure text, so both can be set on return.
						errormessage = sLPErrorInfo;
						resultKeys = "";
					}	// if
				}  // for
				if (!String.IsNullOrEmpty(resultKeys))
				{
					if (storeInFile)
					{ // Store the newly generated key to text file.
						try
						{
							// Create a next filename:
							string sFilename = project.Trim().Replace(" ", "_") + "-Keylist.txt";
							string sResultPath = SWUtil.fitPath(userDirPath) + sFilename;

							// Write keys into text file:
							using (System.IO.StreamWriter file = System.IO.File.CreateText(sResultPath))
							{
								string[] text = resultKeys.Split(new string[] { "<br/>" }, StringSplitOptions.None);
								foreach (string line in text)
								{
									file.WriteLine(line);
								}
							} // Close File
							// Provide Result as DownloadLink:
							DraleLiaFrontend.ForceDownload(Response, sResultPath, sFilename);
						}
						catch (Exception exc)
						{
							// Here, unlike in GenerateSerialnumber, errors while writing the file
							// are logged before the message is set.
							log.Error("KeyGenerator.GenerateAdditionalKey causes an exception:", exc);
							errormessage = LPWASLanguageCollection.getErrorText(language, "unexpected.error");
						} // try
					}
				}
			}
			catch (Exception exc)
			{
				log.Error("KeyGenerator.GenerateAdditionalKey causes an exception:", exc);
				errormessage = LPWASLanguageCollection.getErrorText(language, "unexpected.error");
			}
			
			//  Return as compact result:
			return errormessage;
		} // GenerateAdditionalKey
	} // class KeyGenerator
} // namespace
