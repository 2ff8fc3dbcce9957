/*
 * Builds lookup tables that turn raw codes read from licensing data, such as key types, request
 * types, result codes, flags and module identifiers, into localized labels or image names for
 * display. The constructor fills every table once from the front end's language: fixed code lists
 * come from LanguageCollection text IDs, and the project and module tables are built from
 * ASConfiguration.Projects. Some items carry another ManipulationField as a depending field, so a
 * code can lead on to a second lookup on another column. Most properties return the table built in
 * the constructor, but Date and DateTime build a new table on each read from the logged-in user's
 * date format. The frontend must therefore be set before either of those two properties is read,
 * which the constructor does.
 */
#region Using Directives

using System;
using System.Web;
using DraleLia;
using MKLanguageCollection;

#endregion

namespace MelriRa
{
    /// <summary>
    /// Provides the data manipulation fields used to display licensing data.
    /// </summary>
	public class LPWASDataManipulation
	{
        /// <summary>
        /// Logging
        /// </summary>
		private static log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Gets manipulation field for key type.
        /// </summary>
		public ZaldeTro.ManipulationField KeyType
		{
			get
			{
				// Returns the table built once in the constructor, so every read hands back the
				// same instance; only Date and DateTime build a new object per read.
				return this.mfKeyType;
			}
		}

        /// <summary>
        /// Gets manipulation field for lock status.
        /// </summary>
		public ZaldeTro.ManipulationField IsLocked
		{
			get
			{
				// The table maps only the blank-looking inputs (empty string, the literal "NULL"
				// and "&nbsp;") to "false"; no item is defined for any other value, such as a real
				// true or false.
				return this.mfIsLocked;
			}
		}

        /// <summary>
        /// Gets manipulation field for MAXTRIES.
        /// </summary>
		public ZaldeTro.ManipulationField MaxTries
		{
			get
			{
				return this.mfMaxTries;
			}
		}

        /// <summary>
        /// Gets manipulation field for RequestType.
        /// </summary>
		public ZaldeTro.ManipulationField RequestType
		{
			get
			{
				return this.mfRequestType;
			}
		}

        /// <summary>
        /// Gets manipulation field for RequestResult.
        /// </summary>
		public ZaldeTro.ManipulationField RequestResult
		{
			get
			{
				return this.mfRequestResult;
			}
		}

        /// <summary>
        /// Gets manipulation field for HistoryResult.
        /// </summary>
		public ZaldeTro.ManipulationField HistoryResult
		{
			get
			{
				return this.mfHistoryResult;
			}
		}

        /// <summary>
        /// Gets manipulation field for Date.
        /// </summary>
		public ZaldeTro.ManipulationField Date
		{
			get
			{
				// A new field replaces mfDate on every read, so the format follows whoever is
				// logged in at the time of the call rather than at construction; a caller that
				// keeps an earlier result still holds the old object.
				this.mfDate = new ZaldeTro.ManipulationField("", "");
				// userloggedin is read from the frontend stored by the constructor; when nobody is
				// logged in the code takes the fixed fallback format below instead of reading the
				// user's DateFormat field.
				if (this.lpwebfrontend.userloggedin != null)
				{
					// The single item is keyed by the {VALUE} placeholder rather than by a literal
					// code and carries the {DATE} token together with the user's "DateFormat"
					// field value, read as a string.
					this.mfDate.Add(new ZaldeTro.ManipulationItem("{VALUE}", "", "{DATE}", this.lpwebfrontend.userloggedin.getFieldByName("DateFormat").AsString));
				}
				else
				{
					// Fallback format for anonymous requests; the DateTime property below uses the
					// same string.
					this.mfDate.Add(new ZaldeTro.ManipulationItem("{VALUE}", "", "{DATE}", "YYYY-MM-DD"));
				}
				return this.mfDate;
			}
		}

        /// <summary>
        /// Gets manipulation field for DateTime.
        /// </summary>
		public ZaldeTro.ManipulationField DateTime
		{
			get
			{
				// Built the same way as Date, a fresh field per read stored in mfDateTime; the two
				// differ only in the {DATETIME} token.
				this.mfDateTime = new ZaldeTro.ManipulationField("", "");
				if (this.lpwebfrontend.userloggedin != null)
				{
					// Uses the same user "DateFormat" field as Date, so both properties follow one
					// per-user setting.
					this.mfDateTime.Add(new ZaldeTro.ManipulationItem("{VALUE}", "", "{DATETIME}", this.lpwebfrontend.userloggedin.getFieldByName("DateFormat").AsString));
				}
				else
				{
					// Same fallback string as the Date property when no user is logged in.
					this.mfDateTime.Add(new ZaldeTro.ManipulationItem("{VALUE}", "", "{DATETIME}", "YYYY-MM-DD"));
				}
				return this.mfDateTime;
			}
		}

        /// <summary>
        /// Gets manipulation field for Image.
        /// </summary>
		public ZaldeTro.ManipulationField Image
		{
			get
			{
				// Items map the codes 1 to 5 to an image file name plus a localized text; see the
				// constructor for the pairs.
				return this.mfImage;
			}
		}

        /// <summary>
        /// Gets manipulation field for Deletion
        /// </summary>
		public ZaldeTro.ManipulationField DeleteKeyImage
		{
			get
			{
				return this.mfDeleteKeyImage;
			}
		}

        /// <summary>
        /// Gets manipulation field for YesNo.
        /// </summary>
		public ZaldeTro.ManipulationField YesNo
		{
			get
			{
				// YesNo, HistoryActive and YesOnly use the same true-like keys ("True", "1"); they
				// differ in how false-like values are shown and in whether "2" is listed.
				return this.mfYesNo;
			}
		}

        /// <summary>
        /// Gets manipulation field for HistoryActive.
        /// </summary>
		public ZaldeTro.ManipulationField HistoryActive
		{
			get
			{
				// Unlike YesNo, this table also lists "2" and shows it with the same "no" image
				// and text as "False" and "0".
				return this.mfHistoryActive;
			}
		}
        
        /// <summary>
        /// Gets manipulation field for Hex2Integer
        /// </summary>
        public ZaldeTro.ManipulationField Hex2Integer
        {
            get
            {
                // Holds one {VALUE}-keyed item carrying the {HEX2INTEGER} token instead of a list
                // of fixed codes.
                return mfHex2Integer;
            }
        }
        /// <summary>
        /// Gets manipulation field for Activation State
        /// </summary>
        public ZaldeTro.ManipulationField ActivationState
        {
            get
            {
                return mfActivationState;
            }
        }
        
        /// <summary>
        /// Gets manipulation field for module types
        /// </summary>
        public ZaldeTro.ManipulationField ModuleType
        {
            get
            {
                // Both a digit code and a letter code are listed for each module kind and each
                // pair shows the same text, so either form of stored value gets a label.
                return mfModuleType;
            }
        }

        /// <summary>
        /// Gets manipulation field for deletion of items
        /// </summary>
        public ZaldeTro.ManipulationField DeleteItemImage
        {
            get
            {
                return mfDeleteItemImage;
            }
        }

        /// <summary>
        /// Gets manipulation field for security level
        /// </summary>
        public ZaldeTro.ManipulationField SecurityLevel
        {
            get
            {
                return mfSecurityLevel;
            }
        }

        /// <summary>
        /// Gets manipulation field for LP languages
        /// </summary>
        public ZaldeTro.ManipulationField LPLanguages
        {
            get
            {
                return mfLPLanguages;
            }
        }
        /// <summary>
        /// Get manipulation field for caller type
        /// </summary>
		public ZaldeTro.ManipulationField CallerType
		{
			get
			{
                // "LP" and "MP" share one label, while "E-Mail" and "Email" are separate keys with
                // different labels.
                return mfCallerType;
			}
		}
        
        /// <summary>
        /// Gets manipulation field for YesOnly
        /// </summary>
        public ZaldeTro.ManipulationField YesOnly
        {
            get
            {
                // Same keys as YesNo, but false-like values use pseudo.png instead of delete.png.
                return mfYesOnly;
            }
        }

        /// <summary>
        /// Gets manipulation field for ModuleName
        /// </summary>
        public ZaldeTro.ManipulationField ModuleName
        {
            get
            {
                // Reflects ASConfiguration.Projects as it stood when this object was built;
                // projects or modules added later do not show up until a new instance is created.
                return mfModuleName;
            }
        }

        /// <summary>
        /// Gets manipulation field for Projectname
        /// </summary>
        public ZaldeTro.ManipulationField Projectname
        {
            get
            {
                // Also built once from ASConfiguration.Projects in the constructor, so it shares
                // ModuleName's snapshot timing.
                return mfProjectname;
            }
        }

        /// <summary>
        /// Gets manipulation field for CreatedBy
        /// </summary>
        public ZaldeTro.ManipulationField CreatedBy
        {
            get
            {
                return mfCreatedBy;
            }
        }

        /// <summary>
        /// Creates manipulation data containers for all fields. 
        /// </summary>
        /// <param name="lpwebfrontend">Front end providing language and logged in user</param>
        public LPWASDataManipulation(DraleLiaFrontend lpwebfrontend)
        {
            //Label to show on changing History Entry
            string lblHistoryAdd = LanguageCollection.getTextForID(lpwebfrontend.Language, 2006);
            // These three labels are fetched before any table is built because several tables
            // below reuse them, as item text and, for lblHistoryAdd, also as the second argument
            // of a nested item.
            string lblHistoryUpdate = LanguageCollection.getTextForID(lpwebfrontend.Language, 2005);
            string lblHistoryDelete = LanguageCollection.getTextForID(lpwebfrontend.Language, 2004);

            // save frontend
            this.lpwebfrontend = lpwebfrontend;

            // create key type manipulation
            this.mfKeyType = new ZaldeTro.ManipulationField("", "");
            // Key type codes 1 to 5, each with its own text ID.
            this.mfKeyType.Add(new ZaldeTro.ManipulationItem("1", "", LanguageCollection.getTextForID(lpwebfrontend.Language, 2039)));
            this.mfKeyType.Add(new ZaldeTro.ManipulationItem("2", "", LanguageCollection.getTextForID(lpwebfrontend.Language, 2008)));
            this.mfKeyType.Add(new ZaldeTro.ManipulationItem("3", "", LanguageCollection.getTextForID(lpwebfrontend.Language, 2041)));
            this.mfKeyType.Add(new ZaldeTro.ManipulationItem("4", "", LanguageCollection.getTextForID(lpwebfrontend.Language, 2048)));
            this.mfKeyType.Add(new ZaldeTro.ManipulationItem("5", "", LanguageCollection.getTextForID(lpwebfrontend.Language, 2057)));
            		
			// create is locked manipulation
			this.mfIsLocked = new ZaldeTro.ManipulationField("", "");
            // The three blank-like forms a missing lock flag can take are all collapsed to
            // "false".
            this.mfIsLocked.Add(new ZaldeTro.ManipulationItem("", "", "false"));
			this.mfIsLocked.Add(new ZaldeTro.ManipulationItem("NULL", "", "false"));
			this.mfIsLocked.Add(new ZaldeTro.ManipulationItem("&nbsp;", "", "false"));
			
			// create MAXTRIES manipulation
			this.mfMaxTries = new ZaldeTro.ManipulationField("", "");
            // Only -1 is given a label here; no item is defined for other MAXTRIES values.
            this.mfMaxTries.Add(new ZaldeTro.ManipulationItem("-1", "", LanguageCollection.getTextForID(lpwebfrontend.Language, 2042)));
			
			// create request type manipulation
            // create reactivation manipulation
            ZaldeTro.ManipulationField reactivation = new ZaldeTro.ManipulationField("IsReactivation", "IsReactivation");
            // The reactivation field is named "IsReactivation" and holds a single item: code "-1"
            // with "True" as its second argument and a localized text. It must exist before
            // mfRequestType because several request-type items take it.
            reactivation.Add(new ZaldeTro.ManipulationItem("-1", "True", LanguageCollection.getTextForID(lpwebfrontend.Language, 2052)));
			this.mfRequestType = new ZaldeTro.ManipulationField("", "");
            // The same reactivation instance is passed as the depending field to four request
            // types, 1, 2, 4 and 21; the other request types have none.
            this.mfRequestType.Add(new ZaldeTro.ManipulationItem("1", "", reactivation, LanguageCollection.getTextForID(lpwebfrontend.Language, 2007)));
            this.mfRequestType.Add(new ZaldeTro.ManipulationItem("2", "", reactivation, LanguageCollection.getTextForID(lpwebfrontend.Language, 2040)));
            this.mfRequestType.Add(new ZaldeTro.ManipulationItem("4", "", reactivation, LanguageCollection.getTextForID(lpwebfrontend.Language, 2009)));
            // Request types without a depending field use the three-argument form: code, empty
            // string, text.
            this.mfRequestType.Add(new ZaldeTro.ManipulationItem("5", "", LanguageCollection.getTextForID(lpwebfrontend.Language, 2010)));
            this.mfRequestType.Add(new ZaldeTro.ManipulationItem("11", "", LanguageCollection.getTextForID(lpwebfrontend.Language, 2054)));
            this.mfRequestType.Add(new ZaldeTro.ManipulationItem("12", "", LanguageCollection.getTextForID(lpwebfrontend.Language, 2055)));
            this.mfRequestType.Add(new ZaldeTro.ManipulationItem("41", "", LanguageCollection.getTextForID(lpwebfrontend.Language, 2050)));
			this.mfRequestType.Add(new ZaldeTro.ManipulationItem("22", "", LanguageCollection.getTextForID(lpwebfrontend.Language, 2043)));
			this.mfRequestType.Add(new ZaldeTro.ManipulationItem("31", "", LanguageCollection.getTextForID(lpwebfrontend.Language, 2049)));
            // Code 21 reuses text ID 2040 and the reactivation field, exactly like code 2, so both
            // codes look alike when shown.
            this.mfRequestType.Add(new ZaldeTro.ManipulationItem("21", "", reactivation, LanguageCollection.getTextForID(lpwebfrontend.Language, 2040)));
            this.mfRequestType.Add(new ZaldeTro.ManipulationItem("51", "", LanguageCollection.getTextForID(lpwebfrontend.Language, 2051)));
            // Code 83 shares text ID 2009 with code 4 but, unlike code 4, carries no reactivation
            // field.
            this.mfRequestType.Add(new ZaldeTro.ManipulationItem("83", "", LanguageCollection.getTextForID(lpwebfrontend.Language, 2009)));

            //Create field object for history types
            ZaldeTro.ManipulationField mfHistoryTypes = new ZaldeTro.ManipulationField("tblHistory_Result", "tblHistory_Result");
            // Nested table named "tblHistory_Result" for result code "0" below; codes 101 to 105
            // all show the same update label.
            mfHistoryTypes.Add(new ZaldeTro.ManipulationItem("101", "", lblHistoryUpdate));
            mfHistoryTypes.Add(new ZaldeTro.ManipulationItem("102", "", lblHistoryUpdate));
            mfHistoryTypes.Add(new ZaldeTro.ManipulationItem("103", "", lblHistoryUpdate));
            mfHistoryTypes.Add(new ZaldeTro.ManipulationItem("104", "", lblHistoryUpdate));
            mfHistoryTypes.Add(new ZaldeTro.ManipulationItem("105", "", lblHistoryUpdate));

            //Create field object for inner history results
            ZaldeTro.ManipulationField mfInnerHistoryResult = new ZaldeTro.ManipulationField("Requesttype", LanguageCollection.getTextForID(lpwebfrontend.Language, 100));
            // Nested table for result 3018, named "Requesttype", with localized text ID 100 as its
            // second argument; it maps sub-codes 1 to 6.
            mfInnerHistoryResult.Add(new ZaldeTro.ManipulationItem("1", "", LanguageCollection.getTextForID(lpwebfrontend.Language, 2013)));
            mfInnerHistoryResult.Add(new ZaldeTro.ManipulationItem("2", "", LanguageCollection.getTextForID(lpwebfrontend.Language, 2014)));
            mfInnerHistoryResult.Add(new ZaldeTro.ManipulationItem("3", "", LanguageCollection.getTextForID(lpwebfrontend.Language, 2015)));
            mfInnerHistoryResult.Add(new ZaldeTro.ManipulationItem("4", "", LanguageCollection.getTextForID(lpwebfrontend.Language, 2016)));
            // Sub-codes 4 and 5 share text ID 2016, so they show the same text.
            mfInnerHistoryResult.Add(new ZaldeTro.ManipulationItem("5", "", LanguageCollection.getTextForID(lpwebfrontend.Language, 2016)));
            mfInnerHistoryResult.Add(new ZaldeTro.ManipulationItem("6", "", LanguageCollection.getTextForID(lpwebfrontend.Language, 2017)));

            // create request result manipulation
			this.mfRequestResult = new ZaldeTro.ManipulationField("", "");
            // Result "0" is the only one with the history-type table as its depending field; its
            // own text is the "add" label fetched at the top.
            this.mfRequestResult.Add(new ZaldeTro.ManipulationItem("0", "", mfHistoryTypes, lblHistoryAdd));
            this.mfRequestResult.Add(new ZaldeTro.ManipulationItem("3002", "", LanguageCollection.getTextForID(lpwebfrontend.Language, 2018)));
            this.mfRequestResult.Add(new ZaldeTro.ManipulationItem("3003", "", LanguageCollection.getTextForID(lpwebfrontend.Language, 2019)));
            this.mfRequestResult.Add(new ZaldeTro.ManipulationItem("3004", "", LanguageCollection.getTextForID(lpwebfrontend.Language, 2020)));
            this.mfRequestResult.Add(new ZaldeTro.ManipulationItem("3005", "", LanguageCollection.getTextForID(lpwebfrontend.Language, 2021)));
            this.mfRequestResult.Add(new ZaldeTro.ManipulationItem("3006", "", LanguageCollection.getTextForID(lpwebfrontend.Language, 2022)));
            this.mfRequestResult.Add(new ZaldeTro.ManipulationItem("3007", "", LanguageCollection.getTextForID(lpwebfrontend.Language, 2023)));
            this.mfRequestResult.Add(new ZaldeTro.ManipulationItem("3008", "", LanguageCollection.getTextForID(lpwebfrontend.Language, 2024)));
            this.mfRequestResult.Add(new ZaldeTro.ManipulationItem("3009", "", LanguageCollection.getTextForID(lpwebfrontend.Language, 2025)));
            this.mfRequestResult.Add(new ZaldeTro.ManipulationItem("3010", "", LanguageCollection.getTextForID(lpwebfrontend.Language, 2026)));
            this.mfRequestResult.Add(new ZaldeTro.ManipulationItem("3011", "", LanguageCollection.getTextForID(lpwebfrontend.Language, 2027)));
            this.mfRequestResult.Add(new ZaldeTro.ManipulationItem("3012", "", LanguageCollection.getTextForID(lpwebfrontend.Language, 2028)));
            this.mfRequestResult.Add(new ZaldeTro.ManipulationItem("3013", "", LanguageCollection.getTextForID(lpwebfrontend.Language, 2029)));
            this.mfRequestResult.Add(new ZaldeTro.ManipulationItem("3014", "", LanguageCollection.getTextForID(lpwebfrontend.Language, 2030)));
            this.mfRequestResult.Add(new ZaldeTro.ManipulationItem("3015", "", LanguageCollection.getTextForID(lpwebfrontend.Language, 2031)));
            this.mfRequestResult.Add(new ZaldeTro.ManipulationItem("3016", "", LanguageCollection.getTextForID(lpwebfrontend.Language, 2032)));
            this.mfRequestResult.Add(new ZaldeTro.ManipulationItem("3017", "", LanguageCollection.getTextForID(lpwebfrontend.Language, 2033)));
            // 3018 carries the inner history table as its depending field; every other result code
            // maps straight to one text.
            this.mfRequestResult.Add(new ZaldeTro.ManipulationItem("3018", "", mfInnerHistoryResult, LanguageCollection.getTextForID(lpwebfrontend.Language, 2034)));
            this.mfRequestResult.Add(new ZaldeTro.ManipulationItem("3020", "", LanguageCollection.getTextForID(lpwebfrontend.Language, 2035)));
            this.mfRequestResult.Add(new ZaldeTro.ManipulationItem("3021", "", LanguageCollection.getTextForID(lpwebfrontend.Language, 2053)));
            this.mfRequestResult.Add(new ZaldeTro.ManipulationItem("3030", "", LanguageCollection.getTextForID(lpwebfrontend.Language, 2036)));
            this.mfRequestResult.Add(new ZaldeTro.ManipulationItem("3040", "", LanguageCollection.getTextForID(lpwebfrontend.Language, 2045)));
			// From here to 3090 each code maps to its own digits instead of a localized text, so
			// such results show as the bare number; 3019 is listed here, out of numeric order.
			this.mfRequestResult.Add(new ZaldeTro.ManipulationItem("3050", "", "3050"));
			this.mfRequestResult.Add(new ZaldeTro.ManipulationItem("3019", "", "3019"));
			this.mfRequestResult.Add(new ZaldeTro.ManipulationItem("3051", "", "3051"));
			this.mfRequestResult.Add(new ZaldeTro.ManipulationItem("3052", "", "3052"));
			this.mfRequestResult.Add(new ZaldeTro.ManipulationItem("3053", "", "3053"));
			this.mfRequestResult.Add(new ZaldeTro.ManipulationItem("3054", "", "3054"));
			this.mfRequestResult.Add(new ZaldeTro.ManipulationItem("3055", "", "3055"));
			this.mfRequestResult.Add(new ZaldeTro.ManipulationItem("3061", "", "3061"));
			this.mfRequestResult.Add(new ZaldeTro.ManipulationItem("3062", "", "3062"));
			this.mfRequestResult.Add(new ZaldeTro.ManipulationItem("3063", "", "3063"));
			this.mfRequestResult.Add(new ZaldeTro.ManipulationItem("3064", "", "3064"));
			this.mfRequestResult.Add(new ZaldeTro.ManipulationItem("3065", "", "3065"));
			this.mfRequestResult.Add(new ZaldeTro.ManipulationItem("3066", "", "3066"));
			this.mfRequestResult.Add(new ZaldeTro.ManipulationItem("3067", "", "3067"));
			this.mfRequestResult.Add(new ZaldeTro.ManipulationItem("3068", "", "3068"));
			this.mfRequestResult.Add(new ZaldeTro.ManipulationItem("3069", "", "3069"));
			this.mfRequestResult.Add(new ZaldeTro.ManipulationItem("3070", "", "3070"));
			this.mfRequestResult.Add(new ZaldeTro.ManipulationItem("3071", "", "3071"));
			this.mfRequestResult.Add(new ZaldeTro.ManipulationItem("3072", "", "3072"));
			this.mfRequestResult.Add(new ZaldeTro.ManipulationItem("3073", "", "3073"));
			this.mfRequestResult.Add(new ZaldeTro.ManipulationItem("3074", "", "3074"));
			this.mfRequestResult.Add(new ZaldeTro.ManipulationItem("3075", "", "3075"));
			this.mfRequestResult.Add(new ZaldeTro.ManipulationItem("3076", "", "3076"));
			this.mfRequestResult.Add(new ZaldeTro.ManipulationItem("3077", "", "3077"));
			this.mfRequestResult.Add(new ZaldeTro.ManipulationItem("3078", "", "3078"));
			this.mfRequestResult.Add(new ZaldeTro.ManipulationItem("3079", "", "3079"));
			this.mfRequestResult.Add(new ZaldeTro.ManipulationItem("3080", "", "3080"));
			this.mfRequestResult.Add(new ZaldeTro.ManipulationItem("3081", "", "3081"));
			this.mfRequestResult.Add(new ZaldeTro.ManipulationItem("3090", "", "3090"));
			// The last three codes are added in the order 3997, 3999, 3998, each with a localized
			// text.
			this.mfRequestResult.Add(new ZaldeTro.ManipulationItem("3997", "", LanguageCollection.getTextForID(lpwebfrontend.Language, 2058)));
			this.mfRequestResult.Add(new ZaldeTro.ManipulationItem("3999", "", LanguageCollection.getTextForID(lpwebfrontend.Language, 2037)));
			this.mfRequestResult.Add(new ZaldeTro.ManipulationItem("3998", "", LanguageCollection.getTextForID(lpwebfrontend.Language, 2038)));

            // Create Caller type
            this.mfCallerType = new ZaldeTro.ManipulationField("", "");
            // "LP" and "MP" both map to text 2700, so the two caller kinds show the same label.
            this.mfCallerType.Add(new ZaldeTro.ManipulationItem("LP", "", LanguageCollection.getTextForID(lpwebfrontend.Language, 2700)));
            this.mfCallerType.Add(new ZaldeTro.ManipulationItem("MP", "", LanguageCollection.getTextForID(lpwebfrontend.Language, 2700)));
            this.mfCallerType.Add(new ZaldeTro.ManipulationItem("MPA", "", LanguageCollection.getTextForID(lpwebfrontend.Language, 2701)));
            // Two spellings of e-mail are distinct keys with different text IDs (2706 and 2702).
            this.mfCallerType.Add(new ZaldeTro.ManipulationItem("E-Mail", "", LanguageCollection.getTextForID(lpwebfrontend.Language, 2706)));
			this.mfCallerType.Add(new ZaldeTro.ManipulationItem("Email", "", LanguageCollection.getTextForID(lpwebfrontend.Language, 2702)));
            this.mfCallerType.Add(new ZaldeTro.ManipulationItem("keygen", "", LanguageCollection.getTextForID(lpwebfrontend.Language, 2703)));
            this.mfCallerType.Add(new ZaldeTro.ManipulationItem("Fax", "", LanguageCollection.getTextForID(lpwebfrontend.Language, 2704)));
			this.mfCallerType.Add(new ZaldeTro.ManipulationItem("Phone", "", LanguageCollection.getTextForID(lpwebfrontend.Language, 2705)));
            
            //create manipulationfield for web history
            ZaldeTro.ManipulationField mfWebResult = new ZaldeTro.ManipulationField("tblWASRequest_Result", LanguageCollection.getTextForID(lpwebfrontend.Language, 69));
            // Both web-result tables are named "tblWASRequest_Result" with localized text 69; this
            // one maps code "0" to the add label with an empty second argument.
            mfWebResult.Add(new ZaldeTro.ManipulationItem("0", "", lblHistoryAdd));
            ZaldeTro.ManipulationField mfWebResultInside = new ZaldeTro.ManipulationField("tblWASRequest_Result", LanguageCollection.getTextForID(lpwebfrontend.Language, 69));
            // Same code "0", but with lblHistoryAdd as the second argument and the delete label as
            // text, unlike mfWebResult.
            mfWebResultInside.Add(new ZaldeTro.ManipulationItem("0", lblHistoryAdd, lblHistoryDelete));

            //create manipulation field for history
            this.mfHistoryResult = new ZaldeTro.ManipulationField("", "");
            // History codes 1 to 5 share mfWebResult as their depending field, each with the
            // delete label as its own text.
            this.mfHistoryResult.Add(new ZaldeTro.ManipulationItem("1", "", mfWebResult, lblHistoryDelete));
            this.mfHistoryResult.Add(new ZaldeTro.ManipulationItem("2", "", mfWebResult, lblHistoryDelete));
            this.mfHistoryResult.Add(new ZaldeTro.ManipulationItem("3", "", mfWebResult, lblHistoryDelete));
            this.mfHistoryResult.Add(new ZaldeTro.ManipulationItem("4", "", mfWebResult, lblHistoryDelete));
            this.mfHistoryResult.Add(new ZaldeTro.ManipulationItem("5", "", mfWebResult, lblHistoryDelete));

            // Codes 101 to 105 use mfWebResultInside instead; this is the only thing that differs
            // from codes 1 to 5.
            this.mfHistoryResult.Add(new ZaldeTro.ManipulationItem("101", "", mfWebResultInside, lblHistoryDelete));
            this.mfHistoryResult.Add(new ZaldeTro.ManipulationItem("102", "", mfWebResultInside, lblHistoryDelete));
            this.mfHistoryResult.Add(new ZaldeTro.ManipulationItem("103", "", mfWebResultInside, lblHistoryDelete));
            this.mfHistoryResult.Add(new ZaldeTro.ManipulationItem("104", "", mfWebResultInside, lblHistoryDelete));
            this.mfHistoryResult.Add(new ZaldeTro.ManipulationItem("105", "", mfWebResultInside, lblHistoryDelete));

            // create image manipulation
            this.mfImage = new ZaldeTro.ManipulationField("", "");
            // The four-argument form here pairs each code with a .png file name and a localized
            // text.
            this.mfImage.Add(new ZaldeTro.ManipulationItem("1", "", "lock_error.png", LanguageCollection.getTextForID(lpwebfrontend.Language, 2000)));
            this.mfImage.Add(new ZaldeTro.ManipulationItem("2", "", "key_warning.png", LanguageCollection.getTextForID(lpwebfrontend.Language, 2001)));
            this.mfImage.Add(new ZaldeTro.ManipulationItem("3", "", "server_from_client.png", LanguageCollection.getTextForID(lpwebfrontend.Language, 2002)));
            this.mfImage.Add(new ZaldeTro.ManipulationItem("4", "", "note_pinned.png", LanguageCollection.getTextForID(lpwebfrontend.Language, 2003)));
            this.mfImage.Add(new ZaldeTro.ManipulationItem("5", "", "garbage.png", LanguageCollection.getTextForID(lpwebfrontend.Language, 2044)));

            //create image manipulation for deletion
            this.mfDeleteKeyImage = new ZaldeTro.ManipulationField("", "");
            // The text for ID 236 is lower-cased with ToLower before use; mfDeleteItemImage below
            // uses the same text with a different image.
            this.mfDeleteKeyImage.Add(new ZaldeTro.ManipulationItem("1", "", "key_delete.png", LanguageCollection.getTextForID(lpwebfrontend.Language, 236).ToLower()));

            // create yes/no manipulation
            this.mfYesNo = new ZaldeTro.ManipulationField("", "");
            // Boolean strings and 0/1 are both listed, so a flag stored either way maps to the
            // same check or delete image.
            this.mfYesNo.Add(new ZaldeTro.ManipulationItem("True", "", "check.png", LanguageCollection.getTextForID(lpwebfrontend.Language, 231)));
            this.mfYesNo.Add(new ZaldeTro.ManipulationItem("1", "", "check.png", LanguageCollection.getTextForID(lpwebfrontend.Language, 231)));
            this.mfYesNo.Add(new ZaldeTro.ManipulationItem("False", "", "delete.png", LanguageCollection.getTextForID(lpwebfrontend.Language, 232)));
            this.mfYesNo.Add(new ZaldeTro.ManipulationItem("0", "", "delete.png", LanguageCollection.getTextForID(lpwebfrontend.Language, 232)));
            // An empty value is shown as "no" with delete.png.
            this.mfYesNo.Add(new ZaldeTro.ManipulationItem("", "", "delete.png", LanguageCollection.getTextForID(lpwebfrontend.Language, 232)));

            //create history active manipulation
            this.mfHistoryActive = new ZaldeTro.ManipulationField("", "");
            this.mfHistoryActive.Add(new ZaldeTro.ManipulationItem("True", "", "check.png", LanguageCollection.getTextForID(lpwebfrontend.Language, 231)));
            this.mfHistoryActive.Add(new ZaldeTro.ManipulationItem("1", "", "check.png", LanguageCollection.getTextForID(lpwebfrontend.Language, 231)));
            this.mfHistoryActive.Add(new ZaldeTro.ManipulationItem("False", "", "delete.png", LanguageCollection.getTextForID(lpwebfrontend.Language, 232)));
            this.mfHistoryActive.Add(new ZaldeTro.ManipulationItem("0", "", "delete.png", LanguageCollection.getTextForID(lpwebfrontend.Language, 232)));
            // HistoryActive alone adds "2", which is shown like "False".
            this.mfHistoryActive.Add(new ZaldeTro.ManipulationItem("2", "", "delete.png", LanguageCollection.getTextForID(lpwebfrontend.Language, 232)));
            this.mfHistoryActive.Add(new ZaldeTro.ManipulationItem("", "", "delete.png", LanguageCollection.getTextForID(lpwebfrontend.Language, 232)));

            //Create Hex2Integer manipulation
            this.mfHex2Integer = new ZaldeTro.ManipulationField("", "");
            // Holds no fixed codes, just the {VALUE} placeholder paired with the {HEX2INTEGER}
            // token.
            this.mfHex2Integer.Add(new ZaldeTro.ManipulationItem("{VALUE}", "", "{HEX2INTEGER}"));
            
            //Create Activationstate manipulation
            this.mfActivationState = new ZaldeTro.ManipulationField("", "");
            // States -1 and 3 both use text ID 2520, so they look identical when shown.
            this.mfActivationState.Add(new ZaldeTro.ManipulationItem("-1", "", LanguageCollection.getTextForID(lpwebfrontend.Language, 2520)));
            this.mfActivationState.Add(new ZaldeTro.ManipulationItem("0", "", LanguageCollection.getTextForID(lpwebfrontend.Language, 2521)));
            this.mfActivationState.Add(new ZaldeTro.ManipulationItem("1", "", LanguageCollection.getTextForID(lpwebfrontend.Language, 2522)));
            this.mfActivationState.Add(new ZaldeTro.ManipulationItem("2", "", LanguageCollection.getTextForID(lpwebfrontend.Language, 2523)));
            this.mfActivationState.Add(new ZaldeTro.ManipulationItem("3", "", LanguageCollection.getTextForID(lpwebfrontend.Language, 2520)));

            //create Modules manipulation
            this.mfModuleType = new ZaldeTro.ManipulationField("", "");
            // Each module kind is listed twice: a digit 1 to 8 and a letter, in pairs 1/U, 2/S,
            // 3/C, 4/Y, 5/I, 6/R, 7/A and 8/D, and each pair shares one text ID from 2530 to 2537.
            this.mfModuleType.Add(new ZaldeTro.ManipulationItem("1", "", LanguageCollection.getTextForID(lpwebfrontend.Language, 2530)));
            this.mfModuleType.Add(new ZaldeTro.ManipulationItem("U", "", LanguageCollection.getTextForID(lpwebfrontend.Language, 2530)));
            this.mfModuleType.Add(new ZaldeTro.ManipulationItem("2", "", LanguageCollection.getTextForID(lpwebfrontend.Language, 2531)));
            this.mfModuleType.Add(new ZaldeTro.ManipulationItem("S", "", LanguageCollection.getTextForID(lpwebfrontend.Language, 2531)));
            this.mfModuleType.Add(new ZaldeTro.ManipulationItem("3", "", LanguageCollection.getTextForID(lpwebfrontend.Language, 2532)));
            this.mfModuleType.Add(new ZaldeTro.ManipulationItem("C", "", LanguageCollection.getTextForID(lpwebfrontend.Language, 2532)));
            this.mfModuleType.Add(new ZaldeTro.ManipulationItem("4", "", LanguageCollection.getTextForID(lpwebfrontend.Language, 2533)));
            this.mfModuleType.Add(new ZaldeTro.ManipulationItem("Y", "", LanguageCollection.getTextForID(lpwebfrontend.Language, 2533)));
            this.mfModuleType.Add(new ZaldeTro.ManipulationItem("5", "", LanguageCollection.getTextForID(lpwebfrontend.Language, 2534)));
            this.mfModuleType.Add(new ZaldeTro.ManipulationItem("I", "", LanguageCollection.getTextForID(lpwebfrontend.Language, 2534)));
            this.mfModuleType.Add(new ZaldeTro.ManipulationItem("6", "", LanguageCollection.getTextForID(lpwebfrontend.Language, 2535)));
            this.mfModuleType.Add(new ZaldeTro.ManipulationItem("R", "", LanguageCollection.getTextForID(lpwebfrontend.Language, 2535)));
            this.mfModuleType.Add(new ZaldeTro.ManipulationItem("7", "", LanguageCollection.getTextForID(lpwebfrontend.Language, 2536)));
            this.mfModuleType.Add(new ZaldeTro.ManipulationItem("A", "", LanguageCollection.getTextForID(lpwebfrontend.Language, 2536)));
            this.mfModuleType.Add(new ZaldeTro.ManipulationItem("8", "", LanguageCollection.getTextForID(lpwebfrontend.Language, 2537)));
            this.mfModuleType.Add(new ZaldeTro.ManipulationItem("D", "", LanguageCollection.getTextForID(lpwebfrontend.Language, 2537)));

            //create image manipulation for items deletion
            this.mfDeleteItemImage = new ZaldeTro.ManipulationField("", "");
            // Same ToLower text as mfDeleteKeyImage but with remove_module_16.png, for deleting
            // items rather than keys.
            this.mfDeleteItemImage.Add(new ZaldeTro.ManipulationItem("1", "", "remove_module_16.png", LanguageCollection.getTextForID(lpwebfrontend.Language, 236).ToLower()));

            //Create security level manipulation
            this.mfSecurityLevel = new ZaldeTro.ManipulationField("", "");
            // The two security levels show literal strings that are not localized, unlike most
            // tables here.
            this.mfSecurityLevel.Add(new ZaldeTro.ManipulationItem("0", "", "BASIC"));
            this.mfSecurityLevel.Add(new ZaldeTro.ManipulationItem("1", "", "ADVANCED"));
           
            //Create LP Languages
            this.mfLPLanguages = new ZaldeTro.ManipulationField("", "");
            // Fifteen language codes in steps of 10000, from 10000 to 150000, mapped to text IDs
            // 2600 to 2614 in order.
            this.mfLPLanguages.Add(new ZaldeTro.ManipulationItem("10000", "", LanguageCollection.getTextForID(lpwebfrontend.Language, 2600)));
            this.mfLPLanguages.Add(new ZaldeTro.ManipulationItem("20000", "", LanguageCollection.getTextForID(lpwebfrontend.Language, 2601)));
            this.mfLPLanguages.Add(new ZaldeTro.ManipulationItem("30000", "", LanguageCollection.getTextForID(lpwebfrontend.Language, 2602)));
            this.mfLPLanguages.Add(new ZaldeTro.ManipulationItem("40000", "", LanguageCollection.getTextForID(lpwebfrontend.Language, 2603)));
            this.mfLPLanguages.Add(new ZaldeTro.ManipulationItem("50000", "", LanguageCollection.getTextForID(lpwebfrontend.Language, 2604)));
            this.mfLPLanguages.Add(new ZaldeTro.ManipulationItem("60000", "", LanguageCollection.getTextForID(lpwebfrontend.Language, 2605)));
            this.mfLPLanguages.Add(new ZaldeTro.ManipulationItem("70000", "", LanguageCollection.getTextForID(lpwebfrontend.Language, 2606)));
            this.mfLPLanguages.Add(new ZaldeTro.ManipulationItem("80000", "", LanguageCollection.getTextForID(lpwebfrontend.Language, 2607)));
            this.mfLPLanguages.Add(new ZaldeTro.ManipulationItem("90000", "", LanguageCollection.getTextForID(lpwebfrontend.Language, 2608)));
            this.mfLPLanguages.Add(new ZaldeTro.ManipulationItem("100000", "", LanguageCollection.getTextForID(lpwebfrontend.Language, 2609)));
            this.mfLPLanguages.Add(new ZaldeTro.ManipulationItem("110000", "", LanguageCollection.getTextForID(lpwebfrontend.Language, 2610)));
            this.mfLPLanguages.Add(new ZaldeTro.ManipulationItem("120000", "", LanguageCollection.getTextForID(lpwebfrontend.Language, 2611)));
            this.mfLPLanguages.Add(new ZaldeTro.ManipulationItem("130000", "", LanguageCollection.getTextForID(lpwebfrontend.Language, 2612)));
            this.mfLPLanguages.Add(new ZaldeTro.ManipulationItem("140000", "", LanguageCollection.getTextForID(lpwebfrontend.Language, 2613)));
            this.mfLPLanguages.Add(new ZaldeTro.ManipulationItem("150000", "", LanguageCollection.getTextForID(lpwebfrontend.Language, 2614)));           

            //Create project name manipulation
            this.mfProjectname = new ZaldeTro.ManipulationField("", "");
            // One item per configured project, keyed by ProjectID.
            foreach (WebProject project in ASConfiguration.Projects)
            {
                // Falls back to the ProjectID itself when the description is null or empty, so
                // every project gets a non-empty label.
                this.mfProjectname.Add(new ZaldeTro.ManipulationItem(project.ProjectID, "", String.IsNullOrEmpty(project.ProjectDescription)?project.ProjectID:project.ProjectDescription));
            }

            //Create modulename manipulation
            this.mfModuleName = new ZaldeTro.ManipulationField("", "");
            foreach (WebProject project in ASConfiguration.Projects)
            {
                // Projects without module data are logged at info level and skipped, so their
                // modules get no entry while the rest of the table is still built.
                if (project.ProjectXMLFile == null)
                {
                    log.Info("The project " + project.ProjectID + " has no ProjectXMLFile information!");
                    continue;
                }
                foreach (LPModule module in project.ProjectXMLFile)
                {
                    // The table is looked up by module ID first, and the code treats null as "no
                    // entry yet", so a module ID found in several projects ends up as one item.
                    ZaldeTro.ManipulationItem item = this.mfModuleName[module.ModuleID];
                    if (item == null)
                    {
                        // First time a module ID is seen: a depending field named "Projectname" is
                        // created holding this project's ID, description and module name, and the
                        // outer item's own text is left empty. Example: module M1 found first in
                        // project P1 creates item M1 whose depending field holds P1 with P1's
                        // module name.
                        ZaldeTro.ManipulationField depFeld = new ZaldeTro.ManipulationField("Projectname", "");
                        depFeld.Add(new ZaldeTro.ManipulationItem(project.ProjectID, project.ProjectDescription, module.ModuleName));
                        this.mfModuleName.Add(new ZaldeTro.ManipulationItem(module.ModuleID, "", depFeld, ""));
                    }
                    else
                    {
                        // Later sightings append to that item's depending field; if M1 then
                        // appears in P2, the field holds P1 and P2, each with its own module name.
                        // A module repeated within one project adds a second entry with the same
                        // project ID.
                        item.DependingField.Add(new ZaldeTro.ManipulationItem(project.ProjectID, project.ProjectDescription, module.ModuleName));
                    }
                }
            }

            this.mfCreatedBy = new ZaldeTro.ManipulationField("", "");
            // Only the value "licprotector" is given a label; no item is defined for other
            // creators.
            this.mfCreatedBy.Add(new ZaldeTro.ManipulationItem("licprotector", "", LanguageCollection.getTextForID(lpwebfrontend.Language, 2710)));
            
            //Create manipulationfield for a yes only
            this.mfYesOnly = new ZaldeTro.ManipulationField("", "");
            // True-like values show check.png, while "False", "0" and empty show pseudo.png, so
            // only the "yes" case gets the visible check image.
            this.mfYesOnly.Add(new ZaldeTro.ManipulationItem("True", "", "check.png", LanguageCollection.getTextForID(lpwebfrontend.Language, 231)));
            this.mfYesOnly.Add(new ZaldeTro.ManipulationItem("1", "", "check.png", LanguageCollection.getTextForID(lpwebfrontend.Language, 231)));
            this.mfYesOnly.Add(new ZaldeTro.ManipulationItem("False", "", "pseudo.png", LanguageCollection.getTextForID(lpwebfrontend.Language, 232)));
            this.mfYesOnly.Add(new ZaldeTro.ManipulationItem("0", "", "pseudo.png", LanguageCollection.getTextForID(lpwebfrontend.Language, 232)));
            this.mfYesOnly.Add(new ZaldeTro.ManipulationItem("", "", "pseudo.png", LanguageCollection.getTextForID(lpwebfrontend.Language, 232)));

        }

        #region Member variables
        /// <summary>
        /// Keytype manipulation
        /// </summary>
        private ZaldeTro.ManipulationField mfKeyType;
        /// <summary>
        /// IsLocked manipulation.
        /// </summary>
        private ZaldeTro.ManipulationField mfIsLocked;
        /// <summary>
        /// MAXTRIES manipulation
        /// </summary>
        private ZaldeTro.ManipulationField mfMaxTries;
        /// <summary>
        /// RequestType manipulation
        /// </summary>
        private ZaldeTro.ManipulationField mfRequestType;
        /// <summary>
        /// RequestResult manipulation
        /// </summary>
		private ZaldeTro.ManipulationField mfRequestResult;
        /// <summary>
        /// History Result manipulation
        /// </summary>
		private ZaldeTro.ManipulationField mfHistoryResult;
        /// <summary>
        /// DateTime manipulation
        /// </summary>
		private ZaldeTro.ManipulationField mfDateTime;
        /// <summary>
        /// Date manipulation.
        /// </summary>
		private ZaldeTro.ManipulationField mfDate;
        /// <summary>
        /// Image manipulation.
        /// </summary>
		private ZaldeTro.ManipulationField mfImage;
        /// <summary>
        /// Delete key image manipulation
        /// </summary>
		private ZaldeTro.ManipulationField mfDeleteKeyImage;
        /// <summary>
        /// Yes/No manipulation
        /// </summary>
		private ZaldeTro.ManipulationField mfYesNo;
        /// <summary>
        /// History manipulation
        /// </summary>
		private ZaldeTro.ManipulationField mfHistoryActive;
        /// <summary>
        /// Hex2Integer
        /// </summary>
        private ZaldeTro.ManipulationField mfHex2Integer;
        /// <summary>
        /// Actvation State manipulation
        /// </summary>
        private ZaldeTro.ManipulationField mfActivationState;
        /// <summary>
        /// Module Type
        /// </summary>
        private ZaldeTro.ManipulationField mfModuleType;
        /// <summary>
        /// Delete Module image manipulation
        /// </summary>
        private ZaldeTro.ManipulationField mfDeleteItemImage;
        /// <summary>
        /// security Level manipulation
        /// </summary>
        private ZaldeTro.ManipulationField mfSecurityLevel;
        /// <summary>
        /// LP Languages manipulation
        /// </summary>
        private ZaldeTro.ManipulationField mfLPLanguages;
        /// <summary>
        /// caller type manipulation
        /// </summary>
		private ZaldeTro.ManipulationField mfCallerType;
        /// <summary>
        /// Yes only
        /// </summary>
        private ZaldeTro.ManipulationField mfYesOnly;
        /// <summary>
        /// Modulename
        /// </summary>
        private ZaldeTro.ManipulationField mfModuleName;
        /// <summary>
        /// projectname
        /// </summary>
        private ZaldeTro.ManipulationField mfProjectname;
        /// <summary>
        /// CreatedBy
        /// </summary>
        private ZaldeTro.ManipulationField mfCreatedBy;
 
        /// <summary>
        /// Front end
        /// </summary>
		private DraleLiaFrontend lpwebfrontend;
        #endregion
	}
}
