/*
 * Loads user notifications from an XML file, keeps only those due for a given user, and records in
 * tblUserNotification that a user has seen or rejected one. ReadDueNotifications checks the file
 * against a schema, loads it and builds one ASNotification per Notification element. Each
 * ReadFromXml decides whether its notification is kept by checking the date window, the admin
 * restriction, the user list, the show type against earlier records, and the available languages.
 * NotficationSeen then writes or updates the user's record and removes the notification from the
 * collection; later once and rejectable checks see that record through their count query.
 * SearchData is a plain value holder declared alongside.
 */
using System;
using System.Collections;
using System.Xml;
using PelteLin.NET;
using MKLanguageCollection;

namespace MelriRa
{
    /// <summary>
    /// A value type holding search inputs for activations, requests and licence files. Each group
    /// has a date range, an all-keys flag and a field/condition/value triple. Only activations and
    /// licence files also have customer and reseller entries. As a struct it is copied on
    /// assignment.
    /// </summary>
    public struct SearchData
    {
        public string Key { get; set; }
        public string Project { get; set; }
        public string Customer_Activations { get; set; }
        public string Reseller_Activations { get; set; }
        public string StartDate_Activations { get; set; }
        public string EndDate_Activations { get; set; }
        public bool AllKeys_Activations { get; set; }
        public string SearchField_Activations { get; set; }
        public string SearchCondition_Activations { get; set; }
        public string SearchValue_Activations { get; set; }
        public string StartDate_Requests { get; set; }
        public string EndDate_Requests { get; set; }
        public bool AllKeys_Requests { get; set; }
        public string SearchField_Requests { get; set; }
        public string SearchCondition_Requests { get; set; }
        public string SearchValue_Requests { get; set; }
        public string Customer_LicenseFiles { get; set; }
        public string Reseller_LicenseFiles { get; set; }
        public string StartDate_LicenseFiles { get; set; }
        public string EndDate_LicenseFiles { get; set; }
        public bool AllKeys_LicenseFiles { get; set; }
        public string SearchField_LicenseFiles { get; set; }
        public string SearchCondition_LicenseFiles { get; set; }
        public string SearchValue_LicenseFiles { get; set; }
    }

    public class ASNotification : PelteLinObject
    {
        /// <summary>
        /// The switch in ReadFromXml compares ShowType with these values case-sensitively. Any
        /// other string, including a different case, runs no database check, just like always.
        /// </summary>
        public const string ShowType_Once = "once";
        public const string ShowType_Always = "always";
        public const string ShowType_Rejectable = "rejectable";

        #region logging

        static log4net.ILog log = log4net.LogManager.GetLogger(
            System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #endregion

        #region private members

        private bool bAdminOnly;
        private string sId;
        private string sShowType;
        private DateTime dtNotifyFrom;
        private DateTime dtNotifyTo;
        private ArrayList alProjects;
        private ASNotificationUsers users;
        private ASNotificationLanguages languages;

        #endregion

        #region public properties

        public string Id
        {
            get { return sId; }
            set { sId = value; }
        }

        public string ShowType
        {
            get { return sShowType; }
            set { sShowType = value; }
        }

        public bool AdminOnly
        {
            get { return bAdminOnly; }
            set { bAdminOnly = value; }
        }

        public DateTime NotifyFrom
        {
            get { return dtNotifyFrom; }
            set { dtNotifyFrom = value; }
        }

        public DateTime NotifyTo
        {
            get { return dtNotifyTo; }
            set { dtNotifyTo = value; }
        }

        public ArrayList Projects
        {
            get { return alProjects; }
            set { alProjects = value; }
        }

        public ASNotificationUsers Users
        {
            get { return users; }
            set { users = value; }
        }

        public ASNotificationLanguages Languages
        {
            get { return languages; }
            set { languages = value; }
        }

        #endregion

        #region constructor

        /// <summary>
        /// Defaults are show once, not admin-only, and both dates MinValue. ReadFromXml overwrites
        /// the dates, falling back to MinValue and MaxValue when the XML has no date.
        /// </summary>
        public ASNotification() : base()
        {
            this.bAdminOnly = false;
            this.sId = String.Empty;
            this.sShowType = ShowType_Once;
            this.dtNotifyFrom = DateTime.MinValue;
            this.dtNotifyTo = DateTime.MinValue;
            // The collections are created here because ReadFromXml adds to them without null
            // checks.
            this.alProjects = new ArrayList();
            this.users = new ASNotificationUsers();
            this.languages = new ASNotificationLanguages();
        }

        #endregion

        /// <summary>
        /// reads notification from xml and checks wether the notification is to be shown to the user or not
        /// </summary>
        public bool ReadFromXml(LPWASUser user, XmlDocument doc, XmlNode notification, XmlNamespaceManager nsManager, SJDBProperty dbp)
        {
            // Starts as true. Each failed check sets it to false and skips the steps after it, and
            // any exception also yields false.
            bool bRetVal = true;

            try
            {
                // A missing NotifyFrom defaults to MinValue and a missing NotifyTo to MaxValue.
                // Both are written as sortable "s" strings that Convert.ToDateTime reads back, so
                // a missing bound never excludes the notification.
                this.NotifyFrom = Convert.ToDateTime(XMLSupport.ReadNode(doc, notification, "n:NotifyFrom", DateTime.MinValue.ToString("s"), nsManager, true));
                this.NotifyTo = Convert.ToDateTime(XMLSupport.ReadNode(doc, notification, "n:NotifyTo", DateTime.MaxValue.ToString("s"), nsManager, true));

                // Both bounds are inclusive and compared with local DateTime.Now. For example, a
                // window from two days ago to tomorrow passes.
                if (this.NotifyFrom <= DateTime.Now && this.NotifyTo >= DateTime.Now)
                {
                    this.Id = XMLSupport.ReadAttribute(doc, notification, "id", String.Empty);
                    this.ShowType = XMLSupport.ReadNode(doc, notification, "n:ShowType", ShowType_Once, nsManager, true);
                    this.AdminOnly = Convert.ToBoolean(XMLSupport.ReadNode(doc, notification, "n:AdminOnly", "false", nsManager, true));

                    // Admin-only notifications are dropped for non-administrators before the user
                    // list is read.
                    if (this.AdminOnly && !user.getFieldByName("IsAdministrator").AsBoolean)
                    {
                        bRetVal = false;
                    }
                    else
                    {

                        this.Users.ReadFromXml(doc, notification.SelectSingleNode("n:Users", nsManager), nsManager);
                        // Looks up this user's entry by Username; null means the user is not
                        // listed.
                        ASNotificationUser anu = this.Users[user.getFieldByName("Username").AsString];

                        // && binds tighter than ||. The notification is dropped when the user is
                        // unlisted and the list is not marked All, or when the user is listed with
                        // Ignore set. For example, with All true an unlisted user keeps it, while
                        // a listed user with Ignore loses it.
                        if (anu == null && !this.Users.All || anu != null && anu.Ignore)
                        {
                            bRetVal = false;
                        }
                        else
                        {
                            // A non-empty ShowType on the user's entry overrides the
                            // notification's own.
                            if (anu != null && !String.IsNullOrEmpty(anu.ShowType))
                            {
                                this.ShowType = anu.ShowType;
                            }

                            bool bEarlyQuit = false;
                            string strUserNotificationQuery = String.Empty;
                            // Doubling single quotes keeps the id inside the N'...' literal of the
                            // queries below.
                            string safeId = (this.Id ?? String.Empty).Replace("'", "''");

                            // For once, any earlier record for this user and id hides the
                            // notification. For rejectable, only a record with a nonzero Rejected
                            // (NULL counts as 0) hides it. Always and unknown values run no query.
                            switch (this.ShowType)
                            {
                                case ShowType_Always:
                                    break;

                                case ShowType_Once:
                                    bEarlyQuit = true;
                                    strUserNotificationQuery = "select count(*) as anz from tblUserNotification where " +
                                        "idxUser = " + user.getFieldByName("idUser").AsString + " and " +
                                        "NotificationId = N'" + safeId + "'";
                                    break;

                                case ShowType_Rejectable:
                                    bEarlyQuit = true;
                                    strUserNotificationQuery = "select count(*) as anz from tblUserNotification where " +
                                        "idxUser = " + user.getFieldByName("idUser").AsString + " and " +
                                        "NotificationId = N'" + safeId + "' and isnull(Rejected, 0) <> 0";
                                    break;
                            }

                            if (bEarlyQuit)
                            {
                                // getInt reads the anz column of the count query; any count above
                                // zero drops the notification.
                                int iUserNotification = dbp.getInt(strUserNotificationQuery, "anz");

                                if (iUserNotification > 0)
                                {
                                    bRetVal = false;
                                }
                            }

                            // Projects and languages are read only for notifications that are
                            // still kept.
                            if (bRetVal)
                            {
                                XmlNode cnProjects = null;
                                XmlNodeList projects = null;

                                // read assigned projects
                                cnProjects = notification.SelectSingleNode("n:Projects", nsManager);

                                // Without a Projects element the list stays empty. Each Project
                                // adds its name attribute, or an empty string when the attribute
                                // is absent.
                                if (cnProjects != null)
                                {
                                    projects = cnProjects.SelectNodes("n:Project", nsManager);

                                    foreach (XmlNode project in projects)
                                    {
                                        this.Projects.Add(XMLSupport.ReadAttribute(doc, project, "name", String.Empty));
                                    }
                                }

                                // read assigned languages
                                cnProjects = notification.SelectSingleNode("n:Languages", nsManager);

                                // Without a Languages element the language check is skipped and
                                // the notification stays kept.
                                if (cnProjects != null)
                                {
                                    projects = cnProjects.SelectNodes("n:Language", nsManager);

                                    foreach (XmlNode lang in projects)
                                    {
                                        ASNotificationLanguage l = new ASNotificationLanguage();
                                        l.ReadFromXml(doc, lang, nsManager);
                                        this.Languages.Add(l);
                                    }

                                    bool languageAvailable = false;

                                    // The notification is kept only if one entry's code matches
                                    // the user's language code or is "en", with both sides
                                    // lower-cased. For example, a user with code de and entries fr
                                    // and en passes through en.
                                    foreach (ASNotificationLanguage l in this.languages)
                                    {
                                        if (l.LanguageCode.ToLower() == 
                                            LanguageCollection.Languages[user.getFieldByName("Language").AsString].Code.ToLower() || 
                                            l.LanguageCode.ToLower() == "en")
                                        {
                                            languageAvailable = true;
                                            break;
                                        }
                                    }

                                    if (!languageAvailable)
                                    {
                                        ASNotification.log.Warn("The notification " + this.Id + " has no text specified for the language " + user.getFieldByName("Language").AsString + "!");
                                    }

                                    // The notification is kept only if a usable language was
                                    // found; a warning was logged otherwise.
                                    bRetVal = languageAvailable;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // The current time is outside the notification's date window.
                    bRetVal = false;
                }
            }
            catch (Exception ex)
            {
                bRetVal = false;
                ASNotification.log.Error("ASNotification.ReadFromXml caused an exception:", ex);
            }

            return bRetVal;
        }
    }

    /// <summary>
    /// The collection of due notifications for one user, reachable by position or by Id.
    /// </summary>
    public class ASNotifications : PelteLinObjects
    {
        #region logging

        static log4net.ILog log = log4net.LogManager.GetLogger(
            System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #endregion

        #region constructor

        public ASNotifications()
            : base((new ASNotification()).GetType())
        {
        }

        #endregion

        #region indexers

        public ASNotification this[int index]
        {
            get
            {
                return base[index] as ASNotification;
            }
            set
            {
                base[index] = value;
            }
        }

        /// <summary>
        /// Searches linearly and returns the first notification with this Id, or null. The setter
        /// replaces only that first match and ignores unknown ids.
        /// </summary>
        public ASNotification this[string id]
        {
            get
            {
                for (int i = 0; i < this.Count; i++)
                {
                    if (this[i].Id == id)
                    {
                        return this[i];
                    }
                }

                return null;
            }
            set
            {
                for (int i = 0; i < this.Count; i++)
                {
                    if (this[i].Id == id)
                    {
                        this[i] = value;
                        break;
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Returns false on a missing file, a schema failure or any exception while loading.
        /// Notifications are appended without clearing the collection, so a second call adds each
        /// due notification again.
        /// </summary>
        public bool ReadDueNotifications(LPWASUser user, string notificationFile, string notificationSchema, SJDBProperty dbp)
        {
            XmlDocument doc = new XmlDocument();
            // With XmlResolver set to null, the document resolves no external resources while
            // loading.
            doc.XmlResolver = null;

            bool bRetVal = true;

            try
            {
                ASNotifications.log.Debug("read notification file");

                if (System.IO.File.Exists(notificationFile))
                {
                    // Validation runs on the file before it is loaded, so an invalid file never
                    // reaches doc.
                    if (!XMLSupport.ValidateXML(notificationFile, notificationSchema))
                    {
                        throw new Exception("notification file doesn't fit to schema");
                    }
                    doc.Load(notificationFile);
                }
                else
                {
                    throw new Exception("The specified notification file doesn't exist!");
                }

                XmlNamespaceManager nsManager = new XmlNamespaceManager(doc.NameTable);
                // Every XPath below uses the n prefix bound to the notification namespace here.
                nsManager.AddNamespace("n", "http://www.activation.example/ActivationServer/4.0/Notification");

                XmlNodeList nlNotifications = doc.SelectNodes("/n:Notifications/n:Notification", nsManager);

                foreach (XmlNode notification in nlNotifications)
                {
                    ASNotification an = new ASNotification();

                    // Only notifications that ReadFromXml accepts are added.
                    if (an.ReadFromXml(user, doc, notification, nsManager, dbp))
                    {
                        this.Add(an);
                    }
                }
            }
            catch (Exception ex)
            {
                bRetVal = false;
                ASNotifications.log.Error("ASNotifications.ReadDueNotifications caused an exception:", ex);
            }

            return bRetVal;
        }

        /// <summary>
        /// Writes the user's tblUserNotification row for this id. If rows exist, the first one gets
        /// the new Rejected value; otherwise a new row is created. The notification is then removed
        /// from this collection. Errors are logged, not thrown, and finally closes the connection
        /// if it is open.
        /// </summary>
        public void NotficationSeen(string id, bool rejected, LPWASUser user, SJDBProperty dbp)
        {
            try
            {
                ASUserNotifications ns = new ASUserNotifications();
                string query = "select * from tblUserNotification where " +
                               "idxUser = " + user.getFieldByName("idUser").AsString + " and " +
                               "NotificationId = N'" + (id ?? String.Empty).Replace("'", "''") + "'";
                // Opens the connection explicitly; the finally block closes it on every path.
                dbp.open("", "");
                if (ns.readCollFromDB(dbp, query))
                {
                    ASUserNotification un;
                    if (ns.Count > 0)
                    {
                        un = ns[0];
                        // The existing row is marked as changed before Rejected is set and stored.
                        un.setChanged(true);
                        un.getFieldByName("Rejected").AsBoolean = rejected;
                    }
                    else
                    {
                        un = new ASUserNotification();
                        // initObject(ns) ties the new row to the collection read above before its
                        // fields are filled.
                        un.initObject(ns);
                        un.getFieldByName("idxUser").AsString = user.getFieldByName("idUser").AsString;
                        un.getFieldByName("NotificationId").AsString = id;
                        un.getFieldByName("Rejected").AsBoolean = rejected;
                    }

                    if (un.storeInRecord(dbp))
                    {
                        // The notification is removed only after a successful store, so a failed
                        // store leaves it in the collection.
                        this.Remove(id);
                    }
                    else
                    {
                        throw new Exception("Unable to store user notification in db!");
                    }
                }
                else
                {
                    throw new Exception("Unable to read user notification from db!");
                }
            }
            catch (Exception ex)
            {
                ASNotifications.log.Error("ASNotifications.NotficationSeen caused an exception:", ex);
            }
            finally
            {
                if (dbp.Open)
                {
                    dbp.close();
                }
            }
        }

        /// <summary>
        /// Removes only the first notification with this Id; an unknown id leaves the collection
        /// unchanged.
        /// </summary>
        private void Remove(string id)
        {
            for (int i = 0; i < this.Count; i++)
            {
                if (this[i].Id == id)
                {
                    this.RemoveAt(i);
                    break;
                }
            }
        }
    }
}
