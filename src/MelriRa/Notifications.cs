namespace MelriRa
{
    using System;
    using System.Data.SqlClient;
    using System.Xml;

    using log4net;

    using PelteLin.NET;

    using DraleLia;

    /// <summary>
    /// An object containing informations about a language for a notification
    /// </summary>
    public class ASNotificationLanguage : PelteLinObject
    {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private string sLanguageCode;
        private string sTitle;
        private string sNotificationText;

        #region properties
        /// <summary>
        /// Property of code of the language
        /// </summary>
        /// <exception cref="Exception">Thrown if the code is not installed in DraleLia</exception>
        public string LanguageCode
        {
            get 
            {
                return this.sLanguageCode;
            }

            set 
            {
                
                // Cleared first so that an unknown code never leaves the previous code in place;
                // the check below relies on it still being empty when nothing matched.
                this.sLanguageCode = string.Empty; 

                // verify of the given language is a valid language
                foreach (MKLanguageCollection.Language lang in MKLanguageCollection.LanguageCollection.Languages)
                {
                    // String equality is ordinal and case-sensitive, so "DE" does not match "de".
                    if (lang.Code == value)
                    {
                        this.sLanguageCode = value;
                        break;
                    }
                }

                // Null or empty input therefore always throws, even if the collection holds a
                // language with an empty code.
                if (string.IsNullOrEmpty(this.sLanguageCode))
                {
                    throw new Exception("Unknown language code: " + value);
                }
            }
        }
        
        /// <summary>
        /// Property of the title
        /// </summary>
        public string Title
        {
            get 
            {
                return this.sTitle;
            }

            set 
            {
                this.sTitle = value; 
            }
        }

        /// <summary>
        /// Property of the text
        /// </summary>
        public string NotificationText
        {
            get 
            {
                return this.sNotificationText;
            }
            
            set 
            {
                this.sNotificationText = value;
            }
        }
        #endregion

        #region constructor
        /// <summary>
        /// constructor of an language object for a notification
        /// </summary>
        public ASNotificationLanguage()
        {
            this.sLanguageCode = string.Empty;
            this.sTitle = string.Empty;
            this.sNotificationText = string.Empty;
        }
        #endregion

        #region methods
        /// <summary>
        /// Reads one language element. "code" is required and must be an installed language; Title
        /// and NotificationText are required child elements under the "n" prefix. Any failure is
        /// logged and returns false, and properties set before the failure keep their new values.
        /// </summary>
        public bool ReadFromXml(XmlDocument doc, XmlNode lang, XmlNamespaceManager nsManager)
        {
            bool res = true;

            try
            {
                // Assigned first, so an unknown code leaves Title and NotificationText unchanged.
                this.LanguageCode = XMLSupport.ReadAttribute(doc, lang, "code", string.Empty);
                this.Title = XMLSupport.ReadNode(doc, lang, "n:Title", string.Empty, nsManager);
                this.NotificationText = XMLSupport.ReadNode(doc, lang, "n:NotificationText", string.Empty, nsManager);
            }
            catch (Exception e)
            {
                res = false;
                log.Error("ASNotificationLanguage.ReadFromXml caused an exception:", e);
            }

            return res;
        }
        #endregion
    } // end of class ASNotificationLanguage

    /// <summary>
    /// the collection of ASNotificationLanguage objects
    /// </summary>
    public class ASNotificationLanguages : PelteLinObjects
    {
        #region constructor
        /// <summary>
        /// constructor of an ASNotificationLanguages object
        /// </summary>
        public ASNotificationLanguages()
            : base ((new ASNotificationLanguage()).GetType())
        {
        }
        #endregion

        #region properties
        /// <summary>
        /// propety of a language object of this collection.
        /// </summary>
        /// <param name="index">index of the language object</param>
        /// <returns>the language object</returns>
        public new ASNotificationLanguage this[int index] 
        {
            get 
            { 
                // "as" yields null instead of throwing when the slot holds an object of another
                // type.
                return base[index] as ASNotificationLanguage;
            }

            set 
            {
                base[index] = value;
            }
        }

        /// <summary>
        /// detects the language object to the given key widthin this collection.
        /// </summary>
        public ASNotificationLanguage this[string languageCode]
        {
            get
            {
                // Linear search: with duplicate codes the first entry wins, and null is returned
                // when none matches.
                for (int count = 0; count < this.Count; count++)
                {
                    if (this[count].LanguageCode == languageCode)
                    {
                        return this[count];
                    }
                }

                return null;
            }

            // Replaces only the first matching entry; with no match nothing happens, so this never
            // adds a language.
            set
            {
                for (int count = 0; count < this.Count; count++)
                {
                    if (this[count].LanguageCode == languageCode)
                    {
                        this[count] = value;
                        return;
                    }
                }
            }
        }
        #endregion
    }  // end of class ASNotificationLanguages

    /// <summary>
    /// An object containing information about a user who is able to see a notification or not.
    /// The constructor initializes the object with default values.
    /// </summary>
    public class ASNotificationUser : PelteLinObject
    {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private string sUsername;
        private string sShowType;
        private bool bIgnore;

        #region properties
        /// <summary>
        /// Property of username
        /// </summary>
        public string Username
        {
            get
            {
                return this.sUsername;
            }

            set
            {
                this.sUsername = value;
            }
        }

        /// <summary>
        /// Property of "ShowType" - displaying this notification
        /// </summary>
        /// <remarks>
        /// Possible values:
        /// once
        /// always
        /// deniable
        /// </remarks>
        public string ShowType
        {
            get
            {
                return this.sShowType;
            }

            set
            {
                this.sShowType = value;
            }
        } // end of ShowType {}

        /// <summary>
        /// Property of ignore flag
        /// </summary>
        public bool Ignore
        {
            get
            {
                return this.bIgnore;
            }

            set
            {
                this.bIgnore = value;
            }
        }
        #endregion

        #region constructor
        /// <summary>
        /// constructor of a user object
        /// </summary>
        public ASNotificationUser()
        {
            // Only the Ignore default survives ReadFromXml; a missing showType attribute is read
            // as an empty string and replaces Once.
            this.bIgnore = false;
            this.sShowType = MelriRa.ShowType.Once;
            this.sUsername = string.Empty;
        }
        #endregion

        #region methods
        /// <summary>
        /// Only "username" is required; "ignore" and "showType" are optional. Ignore is set before
        /// Username, so a failure on a missing username still leaves Ignore changed.
        /// </summary>
        public bool ReadFromXml(XmlDocument doc, XmlNode user)
        {
            bool res = true;

            try
            {
                // Convert.ToBoolean accepts only "true" or "false" in any case; "1" or "yes"
                // throws and the whole read returns false.
                this.Ignore = Convert.ToBoolean(XMLSupport.ReadAttribute(doc, user, "ignore", "false", true));
                this.Username = XMLSupport.ReadAttribute(doc, user, "username", string.Empty);
                this.ShowType = XMLSupport.ReadAttribute(doc, user, "showType", string.Empty, true);
            }
            catch (Exception e)
            {
                res = false;
                log.Error("ASNotificationUser.ReadFromXml caused an exception:", e);
            }

            return res;
        }
        #endregion
    } // end of class ASNotificationUser

    /// <summary>
    /// The list of users, able to work with a notification
    /// </summary>
    public class ASNotificationUsers : PelteLinObjects
    {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private bool bAll;

        #region properties
        /// <summary>
        /// Property if all users (or only selected users) should be asked
        /// </summary>
        public bool All
        {
            get
            {
                return this.bAll;
            }

            set
            {
                this.bAll = value;
            }
        }

        /// <summary>
        /// Property of a user object of this collection.
        /// </summary>
        /// <param name="index">index of the user object</param>
        /// <returns>the user object</returns>
        public new ASNotificationUser this[int index]
        {
            get
            {
                return base[index] as ASNotificationUser;
            }

            set
            {
                base[index] = value;
            }
        }

        /// <summary>
        /// detects the user object to the given key widthin this collection.
        /// </summary>
        public ASNotificationUser this[string username]
        {
            get
            {
                for (int count = 0; count < this.Count; count++)
                {
                    if (this[count].Username == username)
                    {
                        return this[count];
                    }
                }

                return null;
            }

            set
            {
                for (int count = 0; count < this.Count; count++)
                {
                    if (this[count].Username == username)
                    {
                        this[count] = value;
                        return;
                    }
                }
            }
        }
        #endregion

        #region constructor
        /// <summary>
        /// constructor of an ASNotificationUsers object. 
        /// </summary>
        public ASNotificationUsers()
            : base((new ASNotificationUser()).GetType())
        {
            this.bAll = false;
        }
        #endregion

        #region methods
        /// <summary>
        /// Read from an XML file. Default values are already inserted in the constructor.
        /// </summary>
        /// <param name="doc">the XmlDocument which contains al elements (nodes)</param>
        /// <param name="users">the users element</param>
        /// <param name="nsManager">the XmlNamespaceManager</param>
        /// <returns>true if all ok</returns>
        public bool ReadFromXml(XmlDocument doc, XmlNode users, XmlNamespaceManager nsManager)
        {
            bool res = true;

            try
            {
                // The attribute is optional: when "all" is absent the "true" default is used.
                this.All = Convert.ToBoolean(XMLSupport.ReadAttribute(doc, users, "all", "true", true));

                XmlNodeList usersList = users.SelectNodes("n:User", nsManager);
                ASNotificationUser nUser;
                foreach (XmlNode user in usersList)
                {
                    nUser = new ASNotificationUser();
                    // The user's own result is not checked, so a user whose read failed is still
                    // added with the values it holds and the method can still return true.
                    nUser.ReadFromXml(doc, user);
                    this.Add(nUser);
                }
            }
            catch (Exception e)
            {
                res = false;
                log.Error("ASNotificationUsers.ReadFromXml caused an exception:", e);
            }

            return res;
        }

        /// <summary>
        /// This method tells, if a given user ist element of this collection.
        /// </summary>
        /// <param name="username">the user to search</param>
        /// <returns>true if the specified user is found, false in all other cases</returns>
        public bool Contains(string username)
        {
            // Ordinal, case-sensitive comparison; stops at the first match.
            foreach (ASNotificationUser user in this)
            {
                if (user.Username == username)
                {
                    return true;
                }
            }

            return false;
        }
        #endregion
    } // end of class ASNotificationUsers

    /// <summary>
    /// Types of showing a notification to the user
    /// </summary>
    public class ShowType
    {
        /// <summary>
        /// Show notification to the user only once.
        /// After closing the notification, it is not shown longer.
        /// </summary>
        public const string Once = "once";

        /// <summary>
        /// Show notification always for the user.
        /// </summary>
        public const string Always = "always";

        /// <summary>
        /// After closing a notification the user is asked if he wants to hide it constantly.
        /// </summary>
        public const string Denieable = "deniable";
    } // end of class ShowType
}
