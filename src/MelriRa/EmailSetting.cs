/*
 * Holds SMTP sender, server, account, password and port settings and keeps them in step with an
 * XML settings file that may hold several Instance elements. ReadConfiguration and
 * WriteConfiguration pick the same instance by the EmailSettingsInstance app setting, falling back
 * to the first Instance. Both expect the five child elements SMTPServer, SMTPPort, SMTPAccount,
 * SMTPPassword and ResponseSenderAddress, and both report failure as false after logging the
 * exception.
 */
using System;
using System.Xml;
using PelteLin.NET;

namespace MelriRa
{
    public class EmailSetting
    {
        private static log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private string sSender;
        private string sServer;
        private string sAccount;
        private string sPassword;
        /// <summary>
        /// -1 marks an unknown port. It is set by the constructor and by an unparsable SMTPPort,
        /// and WriteConfiguration skips it.
        /// </summary>
        private int iPort;

        public string Sender
        {
            get { return sSender; }
            set { sSender = value; }
        }
        public string Server
        {
            get { return sServer; }
            set { sServer = value; }
        }
        public string Account
        {
            get { return sAccount; }
            set { sAccount = value; }
        }
        public string Password
        {
            get { return sPassword; }
            set { sPassword = value; }
        }
        public int Port
        {
            get { return iPort; }
            set { iPort = value; }
        }


        /// <summary>
        /// Starts with empty strings and port -1. A failed ReadConfiguration leaves these values in
        /// any field it did not reach.
        /// </summary>
        public EmailSetting()
        {
            sSender = "";
            sServer = "";
            sAccount = "";
            sPassword = "";
            iPort = -1;
        }

        /// <summary>
        /// Returns true only when every setting was read. Fields are assigned one by one, so a
        /// missing element after SMTPServer leaves the earlier fields updated and the later ones
        /// unchanged.
        /// </summary>
        public bool ReadConfiguration()
        {
            bool back = true;
            try
            {
                log.Debug("EmailSettings.ReadConfiguration called...");

                XmlDocument MyXML = new XmlDocument();
                // The file path comes from the EmailSettingsFile app setting, with
                // pagecontent\EmailSettings.xml as the default.
                MyXML.Load(SWUtil.getAppConfig("EmailSettingsFile", @"pagecontent\EmailSettings.xml", true));

                // react on instance config
                string sInstance = System.Configuration.ConfigurationManager.AppSettings["EmailSettingsInstance"];
                // Instance elements are found anywhere in the document, in document order.
                XmlNodeList nl = MyXML.GetElementsByTagName("Instance");
                XmlNode nInstance = null;
                XmlNode nSub = null;


                if (nl.Count > 0)
                {
                    // find correct instance or fallback instance
                    if (sInstance == "")
                    {
                        nInstance = nl[0];
                    }
                    else
                    {
                        for (int i = 0; i < nl.Count; i++)
                        {
                            // An Instance without a name attribute, checked before a match is
                            // found, makes this lookup throw a NullReferenceException, which ends
                            // the read with false.
                            if (nl[i].Attributes["name"].Value == sInstance)
                            {
                                nInstance = nl[i];
                                break;
                            }
                        }
                        // No instance has the configured name, so the first one is used.
                        if (nInstance == null)
                        {
                            nInstance = nl[0];
                        }
                    }

                    // SMTPServer
                    nSub = nInstance.SelectSingleNode("SMTPServer");
                    if (nSub == null)
                    {
                        throw new Exception("no node SMTPServer found in email settings file!");
                    }
                    else
                    {
                        sServer = nSub.InnerText;
                    }

                    // SMTPServerPort    
                    nSub = nInstance.SelectSingleNode("SMTPPort");
                    if (nSub == null)
                    {
                        throw new Exception("no node SMTPPort found in email settings file!");
                    }
                    else
                    {
                        // A non-numeric port, such as "smtp" or an empty element, is stored as -1
                        // instead of failing the whole read.
                        try
                        {
                            iPort = Convert.ToInt32(nSub.InnerText);
                        }
                        catch (Exception ex)
                        {
                            iPort = -1;
                        }
                    }

                    // SMTPAccount
                    nSub = nInstance.SelectSingleNode("SMTPAccount");
                    if (nSub == null)
                    {
                        throw new Exception("no node SMTPAccount found in email settings file!");
                    }
                    else
                    {
                        sAccount = nSub.InnerText;
                    }

                    // SMTPPassword
                    nSub = nInstance.SelectSingleNode("SMTPPassword");
                    if (nSub == null)
                    {
                        throw new Exception("no node SMTPPassword found in email settings file!");
                    }
                    else
                    {
                        sPassword = nSub.InnerText;
                    }

                    // ResponseSenderAddress
                    nSub = nInstance.SelectSingleNode("ResponseSenderAddress");
                    if (nSub == null)
                    {
                        throw new Exception("no node ResponseSenderAddress found in email settings file!");
                    }
                    else
                    {
                        sSender = nSub.InnerText;
                    }
                }
                else
                {
                    // A file without any Instance element counts as a failure.
                    throw new Exception("no instances found in email settings file!");
                }
            }
            catch (Exception ex)
            {
                back = false;
                log.Error("Error in EmailSettings.ReadConfiguration: ", ex);
            }
            return back;
        }

        /// <summary>
        /// Writes the current field values into the selected instance and saves the file, returning
        /// true on success. The instance is chosen exactly as in ReadConfiguration, and every
        /// element must already exist. A missing element throws before saving, so the file is left
        /// as it was.
        /// </summary>
        public bool WriteConfiguration()
        {
            bool back = true;
            try
            {
                // The path is kept in a variable because the same file is saved back below.
                string emailSettingsFile = SWUtil.getAppConfig("EmailSettingsFile", @"pagecontent\EmailSettings.xml", true);
                XmlDocument MyXML = new XmlDocument();
                MyXML.Load(emailSettingsFile);

                // react on instance config
                string sInstance = System.Configuration.ConfigurationManager.AppSettings["EmailSettingsInstance"];
                XmlNodeList nl = MyXML.GetElementsByTagName("Instance");
                XmlNode nInstance = null;
                XmlNode nSub = null;

                if (nl.Count > 0)
                {
                    // find correct instance or fallback instance
                    if (sInstance == "")
                    {
                        nInstance = nl[0];
                    }
                    else
                    {
                        for (int i = 0; i < nl.Count; i++)
                        {
                            if (nl[i].Attributes["name"].Value == sInstance)
                            {
                                nInstance = nl[i];
                                break;
                            }
                        }
                        if (nInstance == null)
                        {
                            nInstance = nl[0];
                        }
                    }

                    // SMTPServer
                    nSub = nInstance.SelectSingleNode("SMTPServer");
                    // Each assignment only changes the in-memory document until Save below.
                    if (nSub == null)
                    {
                        throw new Exception("no node SMTPServer found in email settings file!");
                    }
                    else
                    {
                        nSub.InnerText = sServer;
                    }

                    // SMTPServerPort    
                    nSub = nInstance.SelectSingleNode("SMTPPort");
                    if (nSub == null)
                    {
                        throw new Exception("no node SMTPPort found in email settings file!");
                    }
                    else
                    {
                        // Port -1 leaves the stored SMTPPort text as it is, so an unparsable value
                        // read earlier is kept in the file.
                        if (iPort != -1)
                        {
                            nSub.InnerText = iPort.ToString();
                        }
                    }

                    // SMTPAccount
                    nSub = nInstance.SelectSingleNode("SMTPAccount");
                    if (nSub == null)
                    {
                        throw new Exception("no node SMTPAccount found in email settings file!");
                    }
                    else
                    {
                        nSub.InnerText = sAccount;
                    }

                    // SMTPPassword
                    nSub = nInstance.SelectSingleNode("SMTPPassword");
                    if (nSub == null)
                    {
                        throw new Exception("no node SMTPPassword found in email settings file!");
                    }
                    else
                    {
                        nSub.InnerText = sPassword;
                    }

                    // ResponseSenderAddress
                    nSub = nInstance.SelectSingleNode("ResponseSenderAddress");
                    if (nSub == null)
                    {
                        throw new Exception("no node ResponseSenderAddress found in email settings file!");
                    }
                    else
                    {
                        nSub.InnerText = sSender;
                    }

                    // Saved only after all five elements were set, to the same path the document
                    // was loaded from.
                    MyXML.Save(emailSettingsFile);
                }
                else
                {
                    throw new Exception("no instances found in email settings file!");
                }
            }
            catch (Exception ex)
            {
                back = false;
                log.Error("Error in EmailSettings.ReadConfiguration: ", ex);
            }
            return back;
        }

    }
}
