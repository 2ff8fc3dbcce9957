/*
 * Loads project definitions from XML config files into a searchable in-memory list, holds the
 * install codes of a license request, and merges submitted customer data into stored customer
 * records. WebProjects reads a main config file and then every file in a "pconfig" directory
 * beside it, keeping the first project loaded for each ID. For duplicates, it renames the
 * duplicate's generator config file, and sometimes the whole config file, to ".bak" so later loads
 * skip them. WASRequest wraps an Instcodes collection that is filled from a semicolon list or the
 * database and written back. LPCustomerinfo is used by calling checkCustomerinfo to validate the
 * project name and ticket against the loaded WebProjects, then saveCustomerInfo to merge the
 * fields into a CustomerInfos collection and store it.
 */
using System;
using System.Xml;
using System.Reflection;
using System.Collections;
using System.IO;
using System.Web;
using log4net;
using PelteLin.NET;
using BrimeVik;
using MKLanguageCollection;

namespace DraleLia
{
	/// <summary>
	/// Project = Access to all configured Projects
	/// </summary>
	public class WebProjects: ArrayList
	{
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region public

		/// <summary>
		/// reads all projects from the config file and from the "pconfig" directory beside it
		/// </summary>
		/// <returns>errorcode</returns>
		public Int32 readFromXML(String filename)
		{
			// ret keeps only the first non-zero error code from any file; later failures are just
			// logged, so all readable projects still load while the caller sees one code.
			Int32 ret = 0;
			try
			{
				// Clearing makes each call a full reload; without it, appendFromXML's duplicate
				// check would see the previous load and treat every project as already read.
				this.Clear();
				String otherConfigDir = "";
                FileInfo fi = new FileInfo(filename);
				if (fi.Exists)
				{
					// The main file is read before the directory, and appendFromXML keeps the
					// first project loaded per ID, so its projects win over same IDs in pconfig
					// files.
					otherConfigDir = SWUtil.fitPath(fi.Directory.FullName) + "pconfig";
					Int32 retsub = this.appendFromXML(filename);
					if (retsub != 0)
					{
						if (ret == 0)
							ret = retsub;
						log.Warn("Read of LicProtectorWS config failed with errorcode " + retsub);
					}
				}
				else
				{
					// if provided config file is not there, read only the "pconfig" directory
					otherConfigDir = SWUtil.fitPath(fi.Directory.FullName) + "pconfig";
				}

				// load additional projects from "pconfig" directory
				DirectoryInfo di = new DirectoryInfo(otherConfigDir);
				// The pconfig directory path is built in both branches above, so it is read even
				// when the main config file does not exist.
				if (di.Exists)
				{
					FileInfo[] files = di.GetFiles();
					foreach (FileInfo file in files)
					{
						// ".bak" files are the ones appendFromXML renames for duplicates, so
						// skipping them stops a reload from reading them again; the extension is
						// lowercased first, so ".BAK" matches too.
						if (file.Extension.ToLower() == ".bak")
							continue;
						if (file.Extension.ToLower() == ".del")
							continue;
                        // Any other extension is passed on; a file that fails to load gets 3002
                        // from appendFromXML, which is logged, and the loop goes on with the next
                        // file.
                        Int32 retsub = this.appendFromXML(file.FullName);
                        if (retsub == 0)
                        {
                            log.Debug(" Configfile " + file.FullName + " successfully read.");

                        }
                        else
                        {
                            if (ret == 0)
                                ret = retsub;
                            log.Warn(" Read of Configfile " + file.FullName + " failed with errorcode " + retsub);
                        }
					}
				} // if (di.Exists)
			}
			catch (Exception ex)
			{
				log.Error("Error in readFromXML", ex);
				// An exception here overrides any earlier code with 3002, and files not yet
				// reached are not read.
				ret = 3002;
			}
			return ret;
		}

		/// <summary>
		/// appends the projects of a config file
		/// </summary>
		/// <returns>errorcode</returns>
		public Int32 appendFromXML(String filename)
		{
			// Unlike readFromXML this never clears the list, so projects accumulate across calls
			// and duplicates are checked against everything loaded so far.
			Int32 ret = 0;
			try
			{
				XmlDocument doc = new XmlDocument();
				if (doc != null)
				{
					// With no resolver, external resources such as DTDs or entities referenced by
					// the file are not fetched while loading.
					doc.XmlResolver = null;
					doc.Load(filename);
					log.Debug("Config file " + filename + " successfully opened...");
					// GetElementsByTagName finds Project elements at any depth, not only directly
					// under the root.
					XmlNodeList nl = doc.GetElementsByTagName("Project");
					if (nl.Count > 0)
					{
						log.Debug("Reading " + Convert.ToString(nl.Count) + " projects...");
						for (Int32 i = 0; i < nl.Count; i++)
						{
							// A Project with no ProjectID child, or with empty text, is skipped
							// silently and leaves ret unchanged.
							XmlNode xn = nl.Item(i).SelectSingleNode("ProjectID");
							if (xn != null)
							{
								if (xn.InnerText.Length > 0)
								{
									// getProject compares IDs case-insensitively, so "abc" after
									// "ABC" counts as a duplicate of the project already kept.
									WebProject proj = this.getProject(xn.InnerText);
									if (proj == null)
									{
										WebProject wp = new WebProject();
										// Each project records the file it came from.
										wp.projectConfigFile = filename;
										// On failure the project is not added and ret takes this
										// code; if several projects in one file fail, the last
										// code is returned.
										Int32 retsub = wp.readFromNodeList(nl.Item(i));
										if (retsub != 0)
										{
											ret = retsub;
										}
										else
										{
											log.Debug("Project " + xn.InnerText + " successfully read...");
											this.Add(wp);
										}
									}
									else
									{
										log.Warn("Project " + xn.InnerText + " already read!");
										XmlNode xnGeneratorPath = nl.Item(i).SelectSingleNode("GeneratorPath");
										XmlNode xnGeneratorConfig = nl.Item(i).SelectSingleNode("GeneratorConfig");
										if (xnGeneratorPath != null && xnGeneratorConfig != null)
										{
											// Only when the duplicate names a different generator
											// path or config than the kept project is its file
											// renamed; an identical pair would be the file the
											// kept project uses.
											if (proj.GeneratorPath != xnGeneratorPath.InnerText || proj.GeneratorConfig != xnGeneratorConfig.InnerText)
											{

												try
												{
													// rename the lcp file of the duplicate project (if the paths differ)
													String sFullOldLcp = SWUtil.fitPath(xnGeneratorPath.InnerText) + xnGeneratorConfig.InnerText;
													// The ".bak" check stops a second suffix from being
													// appended to a file that was already renamed.
													if (File.Exists(sFullOldLcp) && !(sFullOldLcp.EndsWith(".bak")))
													{
														File.Move(sFullOldLcp, sFullOldLcp + ".bak");
														File.Delete(sFullOldLcp);
													}
												}

												catch (Exception ex)
												{
													log.Error("WebProjects.appendFromXML causes an exception while trying to rename a config file: ", ex);
												}
											}
										}

										// if there are more than one projects in that config file, don't rename it
										if (nl.Count == 1)
										{
											// A file whose only project is a duplicate is renamed
											// to ".bak" so readFromXML skips it next time; the
											// main config file, found by a case-insensitive name
											// match, is never renamed.
											if (filename.ToLower().IndexOf("licprotectorws.config") == -1)
											{
												try
												{
													if (!(filename.EndsWith(".bak"))) // only if it wasn't renamed before
													{
														File.Move(filename, filename + ".bak");
														File.Delete(filename);
													}
												}
												catch (Exception ex)
												{
													log.Error("WebProjects.appendFromXML causes an exception while trying to rename a config file: ", ex);
												}
											}
										}//if (nl.Count == 1)
									}//else already read
								}
							}
						} // for

						// this.Count covers all projects loaded so far, not just this file's: e.g.
						// a first file whose projects all lack a ProjectID gives 3005, while a
						// later file holding only duplicates gives 0.
						if ((ret == 0) && this.Count < 1) // found 0 projects at all
						{
							ret = 3005;
						}
					}
					else
					{
						// A file with no Project elements gives 3005 even if other files already
						// loaded projects.
						ret = 3005;
					} // NodeList
				}
				else
				{
					ret = 3002;
				}
			}
			catch (Exception ex)
			{
				log.Error("Error in appendFromXML", ex);
				// Load or parse failures of the XML file end here with 3002.
				ret = 3002;
			}
			return ret;
		}

		/// <summary>
		/// checks, if project Id already exists
		/// </summary>
		/// <param name="projectID">ProjectID to lookup</param>
		/// <returns>true= projectID already exists, false= projectID not found</returns>
		public Boolean existsProject(String projectID)
		{
			// Comparison here is exact and case-sensitive, unlike getProject: with a project "ABC"
			// loaded, existsProject("abc") returns false while getProject("abc") finds it.
			Boolean ret = false;
			try
			{
				foreach (WebProject proj in this)
				{
					if (proj.ProjectID.Equals(projectID))
					{
						ret = true;
						break;
					}
				}
			}
			catch (Exception ex)
			{
				log.Error("existsProject fails.", ex);
			}	// try

			return ret;
		} // existsProject

		/// <summary>
		/// gets a project by its Id.
		/// </summary>
		/// <param name="projectID">ProjectID to lookup</param>
		/// <returns>WebProject, null if not found</returns>
		public WebProject getProject(String projectID)
		{
			// Both sides are uppercased; an exception in the loop, such as a null argument, is
			// logged and null is returned.
			WebProject ret = null;
			try
			{
				foreach (WebProject proj in this)
				{
					if (proj.ProjectID.ToUpper().Equals(projectID.ToUpper()))
					{
						ret = proj;
						break;
					}
				}
			}
			catch (Exception ex)
			{
				log.Error("getProject fails.", ex);
			}	// try

			return ret;
		} // getProject

		/// <summary>
		/// gets a project by its Id or by its Description
		/// </summary>
		/// <param name="projectId_Desc">ProjectID or Description to lookup</param>
		/// <returns>WebProject, null if not found</returns>
		public WebProject getProjectByIdOrDesc(String projectId_Desc)
		{
			WebProject ret = null;
			try
			{
				// Each project is tested on ID and then description before moving on, so the first
				// project in list order matching either one wins: if project 1 has description "X"
				// and project 2 has ID "X", a lookup of "x" returns project 1.
				foreach (WebProject proj in this)
				{
					if (proj.ProjectID.ToUpper().Equals(projectId_Desc.ToUpper()))
					{
						ret = proj;
						break;
					}
					if (proj.ProjectDescription.ToUpper().Equals(projectId_Desc.ToUpper()))
					{
						ret = proj;
						break;
					}
				}
			}
			catch (Exception ex)
			{
				log.Error("getProjectByIdOrDesc fails.", ex);
			}	// try

			return ret;
		} // getProjectByIdOrDesc

		/// <summary>
		/// logs all projects in debug
		/// </summary>
		public void logAll()
		{
			log.Debug("CCCCCCC All " + Convert.ToString(this.Count) + " Projects:");
			Int32 i = 0;
			foreach (WebProject wpp in this)
			{
				// Projects are logged with a running index starting at 0.
				wpp.logMe(i++);
			}
		}

		/// <summary>
		/// searches for the project with the name %pname% in all webprojects
		/// </summary>
		/// <param name="pname">the name of the project to search</param>
		/// <returns>the first project where pname matches or null</returns>
		public WebProject findProject(String pname)
		{
			// Exact, case-sensitive match with no exception handling; checkCustomerinfo uses this,
			// so a project name differing only in case yields 3011 there.
			foreach (WebProject webproject in this)
			{
				if (webproject.ProjectID.Equals(pname))
				{
					return webproject;
				}
			}
			return null;
		}

		#endregion
	} // WebProjects

	/// <summary>
	/// Holds one license request and its install codes, which are read from and stored to the
	/// database through the Instcodes collection.
	/// </summary>
	public class WASRequest: PelteLinObject
	{
		//This class contains all data that is stored in the Database for each license request
        #region private
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Created empty by the constructor, replaced by readInstcodes, appended to by
        /// insertInstcodes and written by storeAllData.
        /// </summary>
        private Instcodes instcodes;

        private void InitBlock()
        {
        }


        #endregion
    
        #region public
        
        public WASRequest()
        {
            InitBlock();
            this.instcodes = new Instcodes();
        }

		// fills the instcodes collections from a String with all instcodes
		public bool insertInstcodes(String codes)
		{
			// ret is never changed, so this always returns true.
			Boolean ret = true;
			// E.g. "A;B;C" adds three Instcodes with Code 1, 2 and 3; an empty string adds one
			// empty code. Codes are appended to the existing list, so a second call adds another
			// run numbered from 1.
			String[] sarrInstcodes = codes.Split(';');
			for (Int32 i = 0; i < sarrInstcodes.Length; i++)
			{
				Instcode code = new Instcode();
				code.initObject(this.instcodes);
				this.instcodes.Add(code);

				// The request's current idWASRequest is copied into each code; storeAllData later
				// passes IDString under the same field name again before saving.
				code.getFieldByName("idxWASRequest").AsInteger = this.getFieldByName("idWASRequest").AsInteger;
				code.getFieldByName("Code").AsInteger = (i + 1);
				code.getFieldByName("Instcode").AsString = sarrInstcodes[i];
			}
			return ret;
		}

		// reads associated WASRequest from DB
        public Boolean readAllData(SJDBProperty dbp)
        {
            Boolean ret = true;
            log.Debug("called WASRequest.readAllData()...");

			// ret starts true, so readInstcodes always runs; it is the only data this method
			// loads.
			if (ret)
			{
				ret = this.readInstcodes(dbp);
			}
			log.Debug("WASRequest.readAllData leaving with " + ret);
            return ret;
        }

		// reads the instcodes collections from DB over the whole WASRequest
		public Boolean readInstcodes(SJDBProperty dbp)
		{
			Boolean ret = false;
			log.Debug("called WASRequest.readInstcodes()...");
			try
			{
				this.instcodes = new Instcodes();
				// The old collection is dropped before the query runs, so after a failed read the
				// request holds the new collection, not the previous codes.
				if (this.instcodes.readCollFromDB(dbp, "select * from tblInstcode where idxWASRequest = " + this.IDString))
				{
					log.Debug("   successful");
					ret = true;
				}
				else
				{
					log.Error("   failed!");
				}
			}
			catch (Exception e)
			{
				log.Error("WASRequest.readInstcodes() failed.", e);
			}
			return ret;
		}	// readInstcodes

		// this method writes all data from the WASRequest object into DB
		public Boolean storeAllData(SJDBProperty dbp)
		{
			log.Debug("called WASRequest.storeAllData()...");
			Boolean ret = true;

			// The family link is set before storing so every code row carries this request's ID,
			// including codes added before the ID was known.
			this.instcodes.integrateToFamily("idxWASRequest", this.IDString);
			if (!this.instcodes.storeCollInDB(dbp))
			{
				log.Error("WASRequest.storeAllData: Saving of Instcodes failed.");
				ret = false;
			}
			return ret;
		}//WASRequest.storeAllData()

		// gets a specific instcode from the instcode list or "" when the code is not defined
		public String getInstcode(Int32 code)
		{
			String ret = "";
			// Looks up the code by its Code number, which insertInstcodes assigns from 1 in list
			// order.
			ret = this.instcodes.getCode(code);
			return ret;
		} // getInstcode

		// compares two ArrayList of instcodes
		public Boolean matches(WASRequest act,  // original
					ArrayList alCheckInstCodeTypes, // instcodes to check
					Int32 iMinIdenticalInstcodes, // minimum of instcodes that should be the same
					Boolean ignoreLocalInstCodes) // for security reasons, local instcodes can be ignored
		{
			// The comparison is left to this request's Instcodes collection, which receives the
			// other request whole along with the type list, minimum count and local-code flag.
			Boolean ret = this.instcodes.checkSameInstcodes(act, alCheckInstCodeTypes, iMinIdenticalInstcodes, ignoreLocalInstCodes);
			return ret;
		}

		#endregion
	}//WASRequest

	/// <summary>
	/// Carries one customer record as submitted; checkCustomerinfo validates project and ticket,
	/// and saveCustomerInfo merges the values into a stored customer record.
	/// </summary>
	public class LPCustomerinfo
	{
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region private members

        /// <summary>
        /// All strings start empty and all flags false, so properties read as "" unless a caller
        /// assigns null; saveCustomerInfo calls ToLower on EMail and LastName.
        /// </summary>
        private String sProjectname = "";
        private String sEntryKey = "";
        private String sTicket = "";
        private String sCompanyName = "";
        private String sFirstName = "";
        private String sLastName = "";
        private String sSalutation = "";
        private String sAcademicTitle = "";
        private String sJobTitle = "";
        private String sStreetAddress1 = "";
        private String sStreetAddress2 = "";
        private String sZIP = "";
        private String sCity = "";
        private String sState = "";
        private String sCountry = "";
        private String sPhone1 = "";
        private String sPhone2 = "";
        private String sEMail = "";
        private String sLanguage = "";
        private String sWebAddress = "";
        private bool bNewsletter1 = false;
        private bool bNewsletter2 = false;
        private bool bNewsletter3 = false;
        private bool bNewsletter4 = false;
        private String sCustomer1 = "";
        private String sCustomer2 = "";

        #endregion

        #region public members


        public String Ticket
        {
            get { return this.sTicket; }
            set { this.sTicket = value; }
        }

        public String CompanyName
        {
            get { return this.sCompanyName; }
            set { this.sCompanyName = value; }
        }

        public String FirstName
        {
            get { return this.sFirstName; }
            set { this.sFirstName = value; }
        }

        public String LastName
        {
            get { return this.sLastName; }
            set { this.sLastName = value; }
        }

        public String Salutation
        {
            get { return this.sSalutation; }
            set { this.sSalutation = value; }
        }

        public String AcademicTitle
        {
            get { return this.sAcademicTitle; }
            set { this.sAcademicTitle = value; }
        }

        public String JobTitle
        {
            get { return this.sJobTitle; }
            set { this.sJobTitle = value; }
        }

        public String StreetAddress1
        {
            get { return this.sStreetAddress1; }
            set { this.sStreetAddress1 = value; }
        }

        public String StreetAddress2
        {
            get { return this.sStreetAddress2; }
            set { this.sStreetAddress2 = value; }
        }

        public String ZIP
        {
            get { return this.sZIP; }
            set { this.sZIP = value; }
        }

        public String City
        {
            get { return this.sCity; }
            set { this.sCity = value; }
        }

        public String State
        {
            get { return this.sState; }
            set { this.sState = value; }
        }

        public String Country
        {
            get { return this.sCountry; }
            set { this.sCountry = value; }
        }

        public String Phone1
        {
            get { return this.sPhone1; }
            set { this.sPhone1 = value; }
        }

        public String Phone2
        {
            get { return this.sPhone2; }
            set { this.sPhone2 = value; }
        }

        public String EMail
        {
            get { return this.sEMail; }
            set { this.sEMail = value; }
        }

        public String Language
        {
            get { return this.sLanguage; }
            set { this.sLanguage = value; }
        }

        public String WebAddress
        {
            get { return this.sWebAddress; }
            set { this.sWebAddress = value; }
        }

        public bool Newsletter1
        {
            get { return this.bNewsletter1; }
            set { this.bNewsletter1 = value; }
        }

        public bool Newsletter2
        {
            get { return this.bNewsletter2; }
            set { this.bNewsletter2 = value; }
        }

        public bool Newsletter3
        {
            get { return this.bNewsletter3; }
            set { this.bNewsletter3 = value; }
        }

        public bool Newsletter4
        {
            get { return this.bNewsletter4; }
            set { this.bNewsletter4 = value; }
        }

        /// <summary>
        /// May hold a customer number before a separator string; saveCustomerInfo splits it into
        /// CustomerNumber and Customer1.
        /// </summary>
        public String Customer1
        {
            get { return this.sCustomer1; }
            set { this.sCustomer1 = value; }
        }

        public String Customer2
        {
            get { return this.sCustomer2; }
            set { this.sCustomer2 = value; }
        }

        public String EntryKey
        {
            get { return this.sEntryKey; }
            set { this.sEntryKey = value; }
        }

        /// <summary>
        /// Compared against project IDs, not descriptions, by checkCustomerinfo.
        /// </summary>
        public String Projectname
        {
            get { return this.sProjectname; }
            set { this.sProjectname = value; }
        }
        #endregion

        #region constructor

        public LPCustomerinfo()
        {
        }

        #endregion

        #region public methods

        public Int32 checkCustomerinfo(WebProjects webprojs, ref Int32 citype)
        {
            // Checks run in order and stop at the first failure: empty name gives 3006, unknown
            // project 3011, invalid ticket 3014, otherwise 0.
            Int32 ret = 0;
            log.Debug("called checkCustomerinfo...");

            if ((ret == 0) && (this.Projectname.Equals("")))
            {
                log.Info("Projectname is empty");
                ret = 3006;
            }

            if (ret == 0)
            {
                // findProject matches the ID exactly, so case matters here.
                WebProject myproject = webprojs.findProject(this.Projectname);
                if (myproject == null)
                {
                    log.Warn("Projectname '" + this.Projectname + "' could not be found in config");
                    ret = 3011;
                }
                else if (SWUtil.isTicketValid(this.Ticket, "TICKET_KEY_PLACEHOLDER", myproject.TicketValidMinutes) == false)
                {
                    log.Warn("Ticket in SendCustomerinfo is invalid");
                    ret = 3014;
                }
                else
                {
                    // citype is written only on success; on any error code the caller's value is
                    // left as it was.
                    citype = myproject.CustomerInfoMapping;
                }
            }

            return ret;
        }


        public Int32 saveCustomerInfo(SJDBProperty dbp, CustomerInfos cis)
        {
            // 3999 is returned if an exception is thrown before ret is set below.
            Int32 ret = 3999;
            log.Debug("called saveCustomerInfo()...");
            try
            {
                CustomerInfo ci;
                bool newcis = false;
                if (cis.Count > 0)
                {
                    // search for duplicate emailadress
                    ci = null;
                    // The first record whose email matches case-insensitively wins; failing that,
                    // the first one with an empty email. E.g. records [blank, a@x, b@y] with EMail
                    // "B@Y" pick the third; with "c@z" they pick the first. An empty EMail matches
                    // the first blank record in the first branch.
                    foreach (CustomerInfo cci in cis)
                    {
                        if (cci.getFieldByName("EMail").AsString.ToLower() == this.EMail.ToLower())
                        {
                            ci = cci;
                            break;
                        }
                        else if (String.IsNullOrEmpty(cci.getFieldByName("EMail").AsString) && ci == null)
                        {
                            ci = cci;
                        }
                    }
                    // Neither a matching nor a blank-email record exists, so a new one is added
                    // and every field below is written.
                    if (ci == null)
                    {
                        ci = new CustomerInfo();
                        ci.initObject(cis);
                        cis.Add(ci);
                        newcis = true;
                    }
                }
                else
                {
                    // create new CI
                    ci = new CustomerInfo();
                    ci.initObject(cis);
                    cis.Add(ci);
                    newcis = true;
                }
                // Company name is only replaced when a non-empty value was sent.
                if (String.IsNullOrEmpty(this.CompanyName) == false)
                {
                    ci.getFieldByName("CompanyName").AsString = this.CompanyName;
                }
                // When last names match case-insensitively, only non-empty name fields overwrite.
                // When they differ, the next branch replaces all five fields if any name was sent
                // or the record is new.
                if (this.LastName.ToLower() == ci.getFieldByName("LastName").AsString.ToLower())
                {
                    if (String.IsNullOrEmpty(this.FirstName) == false)
                    {
                        ci.getFieldByName("FirstName").AsString = this.FirstName;
                    }
                    if (String.IsNullOrEmpty(this.LastName) == false)
                    {
                        ci.getFieldByName("LastName").AsString = this.LastName;
                    }
                    if (String.IsNullOrEmpty(this.Salutation) == false)
                    {
                        ci.getFieldByName("Salutation").AsString = this.Salutation;
                    }
                    if (String.IsNullOrEmpty(this.AcademicTitle) == false)
                    {
                        ci.getFieldByName("AcademicTitle").AsString = this.AcademicTitle;
                    }
                    if (String.IsNullOrEmpty(this.JobTitle) == false)
                    {
                        ci.getFieldByName("JobTitle").AsString = this.JobTitle;
                    }
                }
                else if (String.IsNullOrEmpty(this.LastName) == false || String.IsNullOrEmpty(this.FirstName) == false || newcis == true)
                {
                    // overwrite
                    ci.getFieldByName("FirstName").AsString = this.FirstName;
                    // In this branch empty values also overwrite: a stored record with a job
                    // title, receiving a different last name and no job title, ends with an empty
                    // job title.
                    ci.getFieldByName("LastName").AsString = this.LastName;
                    ci.getFieldByName("Salutation").AsString = this.Salutation;
                    ci.getFieldByName("AcademicTitle").AsString = this.AcademicTitle;
                    ci.getFieldByName("JobTitle").AsString = this.JobTitle;
                }
                // The address block is replaced whole when street or city is given, so
                // StreetAddress2, ZIP and State are cleared if they were not sent.
                if (String.IsNullOrEmpty(this.StreetAddress1) == false || String.IsNullOrEmpty(this.City) == false || newcis == true)
                {
                    // overwrite
                    ci.getFieldByName("StreetAddress1").AsString = this.StreetAddress1;
                    ci.getFieldByName("StreetAddress2").AsString = this.StreetAddress2;
                    ci.getFieldByName("ZIP").AsString = this.ZIP;
                    ci.getFieldByName("City").AsString = this.City;
                    ci.getFieldByName("State").AsString = this.State;
                }
                if (String.IsNullOrEmpty(this.Country) == false || newcis == true)
                {
                    // overwrite
                    ci.getFieldByName("Country").AsString = this.Country;
                }
                // Both phone numbers are replaced together when either one is given.
                if (String.IsNullOrEmpty(this.Phone1) == false || String.IsNullOrEmpty(this.Phone2) == false || newcis == true)
                {
                    // overwrite
                    ci.getFieldByName("Phone1").AsString = this.Phone1;
                    ci.getFieldByName("Phone2").AsString = this.Phone2;
                }
                // On an existing record chosen by email match this writes back the same address in
                // new case; on a blank-email record it fills the email in.
                if (String.IsNullOrEmpty(this.EMail) == false || newcis == true)
                {
                    // overwrite
                    ci.getFieldByName("EMail").AsString = this.EMail;
                }
                if (String.IsNullOrEmpty(this.Language) == false || newcis == true)
                {
                    // overwrite
                    ci.getFieldByName("Language").AsString = this.Language;
                }
                if (String.IsNullOrEmpty(this.WebAddress) == false || newcis == true)
                {
                    // overwrite
                    ci.getFieldByName("WebAddress").AsString = this.WebAddress;
                }
                // Newsletter is overwritten always
                ci.getFieldByName("Newsletter1").AsBoolean = this.Newsletter1;
                // Newsletter flags are written every time, so a caller that does not set them
                // clears them to false.
                ci.getFieldByName("Newsletter2").AsBoolean = this.Newsletter2;
                ci.getFieldByName("Newsletter3").AsBoolean = this.Newsletter3;
                ci.getFieldByName("Newsletter4").AsBoolean = this.Newsletter4;
                if (String.IsNullOrEmpty(this.Customer1) == false || String.IsNullOrEmpty(this.Customer2) == false || newcis == true)
                {
                    // overwrite
                    ci.getFieldByName("CustomerNumber").AsString = SWUtil.getStrUpTo(this.Customer1, "$$$#$x", "");
                    // CustomerNumber and Customer1 both come from this.Customer1 split at the
                    // separator string; the fallbacks passed are empty for the number and the full
                    // Customer1 text for Customer1.
                    ci.getFieldByName("Customer1").AsString = SWUtil.getStrFrom(this.Customer1, "$$$#$x", this.Customer1);
                    ci.getFieldByName("Customer2").AsString = this.Customer2;
                }
                // Entry key, project, address type and Created are set on every save, so updating
                // an existing record also resets its Created time to now.
                ci.getFieldByName("EntryKey").AsString = this.EntryKey;
                ci.getFieldByName("Projectname").AsString = this.Projectname;
                ci.getFieldByName("AddressType").AsInteger = CustomerInfo.ADDRESSTYPE_CUSTOMER;
                ci.getFieldByName("Created").AsDate = DateTime.Now;

                // The whole collection is stored, not only the record changed here, so pending
                // changes to other records in cis are saved too.
                if (cis.storeCollInDB(dbp) == false)
                {
                    log.Error("Customerinfo could not be stored.");
                    ret = 3008;
                }
                else
                {
                    ret = 0;
                }

            }
            catch (Exception ex)
            {
                log.Error("saveCustomerinfo failed", ex);
                // Any exception, including one from the store call, is logged and reported as
                // 3999.
                ret = 3999;
            }
            return ret;
        }

        #endregion
    }
}
