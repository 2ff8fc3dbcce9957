/*
 * Login page. Each request creates a fresh frontend object, shows status messages driven by query
 * parameters, handles logout and remembers an origin URL. On the first request it also checks the
 * app settings, caches email settings in session and reads the language file to fill the localized
 * labels. Login_Click checks the username and a SHA1 hash of the password against tblUser, applies
 * the CanLogin checks (active flag, IP allow-list, basic license), and redirects to password
 * change, due notifications, the remembered local URL or the start page. The forgotten-password
 * path looks up a single user by email, mails a generated password and only then stores its hash.
 * Both handlers depend on the SqlConnection created at the end of Page_Load, so that must run
 * first.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using log4net;
using System.Reflection;

using System.Data.SqlClient;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Web.Configuration;

using PelteLin.NET;

using MKLanguageCollection;

using BrimeVik;
using MelriRa;

namespace MelriRa
{
    public class WebFormLogin : System.Web.UI.Page
    {
        protected Label lblHeader;
        protected HtmlGenericControl TRHeader;
        protected Label lblInfo;
        protected Label lblError;
        protected Label lblUsername;
        protected TextBox tbUsername;
        protected RequiredFieldValidator rfvUsername;
        protected HtmlGenericControl trUsername;
        protected Label lblPassword;
        protected TextBox tbPassword;
        protected HtmlImage imgForgetPassword;
        protected Label lblForgetPassword;
        protected HtmlImage imgCancel;
        protected Label lblInformation;
        protected HtmlGenericControl trInfo;
        protected HtmlGenericControl trButtons2;
        protected HtmlGenericControl trPass;
        protected Label lblEmail;
        protected TextBox tbEmail;
        protected RequiredFieldValidator rfvEmail;
        protected RegularExpressionValidator revEmail;
        protected HtmlGenericControl trEmail;
        protected Button Login;
        protected LinkButton lbRequestPassword;
        protected Label lblCancel;
        protected HtmlGenericControl trButtons;
        protected TextBox tbInfo;
        /// <summary>
        /// Carries the normalized origin URL to the client after a doLogout, once the session that
        /// held it has been abandoned.
        /// </summary>
        protected HiddenField hfOriginURL;
        protected HtmlForm Form1;
        protected Label lblVersion;
        protected HtmlGenericControl divWrapper;

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Newly created and cleared on every request; Login_Click puts this instance into session.
        /// </summary>
        private DraleLiaFrontend lpwebfrontend;


        /// <summary>
        /// Most texts use the language passed in, but the username validator's embedded field name
        /// uses the frontend's own language. The header shows one of two product names depending on
        /// IsMME.
        /// </summary>
        private void FillLabels(string defLanguage)
        {
            // Labels
            lblUsername.Text = LanguageCollection.getTextForID(defLanguage, 1);
            lblPassword.Text = LanguageCollection.getTextForID(defLanguage, 2);
            Login.Text = LanguageCollection.getTextForID(defLanguage, 3);

            // RequiredField
            rfvUsername.ErrorMessage = LPWASLanguageCollection.getErrorText(defLanguage, "specify.field", LanguageCollection.getTextForID(lpwebfrontend.Language, 1));
            lblVersion.Text = lpwebfrontend.Version;

            lblForgetPassword.Text = LanguageCollection.getTextForID(defLanguage, 305);
            lblEmail.Text = LanguageCollection.getTextForID(defLanguage, 45);
            lbRequestPassword.Text = LanguageCollection.getTextForID(defLanguage, 307);
            revEmail.ErrorMessage = LanguageCollection.getTextForID(defLanguage, 261);
            lblCancel.Text = LanguageCollection.getTextForID(defLanguage, 34);
            lblInformation.Text = LanguageCollection.getTextForID(defLanguage, 341);

            if (ASConfiguration.IsMME)
            {
                lblHeader.Text = "Multimedia Protector";
            }
            else
            {
                lblHeader.Text = "Licence Protector";
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Meldungslabels ausblenden
            lblError.Text = "";
            lblInfo.Text = "";

            // A new, cleared frontend is used on every load, so no user state carries over on the
            // login page.
            lpwebfrontend = new DraleLiaFrontend();
            lpwebfrontend.Clear();
            
            tbInfo.Text = "";

            // Starting language. On the first request it may be replaced by the browser's
            // preferred language.
            String sDefaultLang = lpwebfrontend.Language;

            // These flags come from redirects: timeout shows text 255, and mail=sent (set after a
            // successful password mail) shows text 642.
            if (Request.Params["timeout"] == "true")
            {
                lblError.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 255);
                lblError.Visible = true;
            }

            if (Request.Params["mail"] == "sent")
            {
                lblInfo.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 642);
                lblInfo.Visible = true;
            }

            // After a logout redirect, the fields are made read-only and the button is disabled,
            // so the form only displays the logged-out state.
            if (Request.Params["fromLogout"] == "true")
            {
                tbInfo.Text = "logged out";

                tbUsername.ReadOnly = true;
                tbPassword.ReadOnly = true;
                Login.Enabled = false;
            }

            if (Request.Params["doLogout"] == "true")
            {

                // The origin URL is copied out before the session is abandoned in the next steps.
                object oObj = Session["OriginURL"];

                if (oObj != null)
                {
                    hfOriginURL.Value = DraleLiaFrontend.NormalizeString2URL(oObj.ToString());
                }

                Session.Abandon();
                tbInfo.Text = "logged out";

                tbUsername.ReadOnly = true;
                tbPassword.ReadOnly = true;
                Login.Enabled = false;
            }

            // Remembered for the post-login redirect. Login_Click only follows it if IsLocalUrl
            // accepts it.
            if (!String.IsNullOrEmpty(Request.Params["originUrl"]))
                Session.Add("OriginURL", Request.Params["originUrl"]);

            if (ASConfiguration.IsMME)
            {
                divWrapper.Attributes.Add("class", "wrapper mme");
            }
            else
            {
                divWrapper.Attributes.Add("class", "wrapper lp");
            }

            if (!IsPostBack)
            {
                try
                {
                    // Hosting is detected by a fixed marker file that sits in the directory of the
                    // NotificationFile setting. Any failure, for example an empty setting that
                    // makes FileInfo throw, is logged and the flag is left unchanged.
                    FileInfo hostingInfo = new FileInfo(SWUtil.getAppConfig("NotificationFile", ""));

                    if (File.Exists(SWUtil.fitPath(hostingInfo.DirectoryName) + "j7892fhde2dz73zwdhx278zdhe28gd.hosting"))
                    {
                        ASConfiguration.IsHosting = true;
                        log.Debug("application is a hosting!");
                    }
                }
                catch (Exception)
                {
                    log.Debug("Unable to determine whether its a hosting or not on login page.");
                }

                try
                {
                    log.Info("Login.aspx");

                    // With invalid settings, every input and button row is hidden, so no login or
                    // password request can be started from this page.
                    if (!DraleLiaFrontend.CheckAppSettings())
                    {
                        lblError.Text = "There are some invalid AppSettings in the web.config file!\r\nTake a look at the logfile for more details!";
                        lblError.Visible = true;

                        trUsername.Attributes.Add("style", "display: none;");
                        trPass.Attributes.Add("style", "display: none;");
                        trEmail.Attributes.Add("style", "display: none;");
                        trButtons.Attributes.Add("style", "display: none;");
                        trButtons2.Attributes.Add("style", "display: none;");
                    }
                    else
                    {

                        // Email settings are read once per session and cached. A failed read only
                        // logs a warning, and the object is still stored.
                        if (Session["EmailSettings"] == null || !(Session["EmailSettings"] is EmailSetting))
                        {
                            esObj = new EmailSetting();

                            if (!esObj.ReadConfiguration())
                            {
                                log.Warn("couldn't read email settings!");
                            }

                            log.Debug("Email settings read.");
                            Session.Add("EmailSettings", esObj);
                        }
                        else
                        {
                            log.Debug("Email settings already read.");
                            esObj = Session["EmailSettings"] as EmailSetting;
                        }
                    }


                    if (ASConfiguration.IsMME)
                    {
                        TRHeader.Attributes.Add("class", "MMELogin");
                    }
                    else
                    {
                        TRHeader.Attributes.Add("class", "LPLogin");
                    }


                    try
                    {
                        // A language file with no languages makes Languages[0] throw. The inner
                        // catch reports this as a language data error, and the labels stay
                        // unfilled.
                        LanguageCollection.ReadLanguageFile(SWUtil.getAppConfig("languagefile", "languages\\langConfig.xml", true));

                        log.Debug("Read " + LanguageCollection.Languages.Count + " languages.");
                        log.Debug("Read " + LanguageCollection.Languages[0].Count + " texts.");

                        // Falls back to the frontend's language when the browser offers no usable
                        // one.
                        sDefaultLang = LanguageCollection.GetDefaultLanguageFromBrowser(Request, sDefaultLang);

                        FillLabels(sDefaultLang);

                    }
                    catch (Exception exc)
                    {
                        log.Error("Error while reading language data: ", exc);
                        lblError.Text = "Error while reading language data. Check the language file(s)!";
                        lblError.Visible = true;
                    }
                }
                catch (Exception exc)
                {
                    log.Error("Error while loading login page: ", exc);
                    lblError.Text = exc.Message;
                    lblError.Visible = true;
                }
            }
            else
            {
                // Postbacks also need esObj, because SendMail reads the server, port and account
                // from it.
                esObj = Session["EmailSettings"] as EmailSetting;

                if (esObj == null)
                {
                    esObj = new EmailSetting();

                    if (!esObj.ReadConfiguration())
                    {
                        log.Warn("couldn't read email settings!");
                    }

                    Session.Add("EmailSettings", esObj);
                }
            }

            // Created on every request but not opened here. GeneratePasswordMail and Login_Click
            // each open and close it.
            sqlConn = new SqlConnection(ASConfiguration.ConnectionString);

            lpwebfrontend.PrepareJSWithClientIds(this.Page);
        }


        /// <summary>
        /// Shared by GeneratePasswordMail, ResetPassword and Login_Click within one request.
        /// </summary>
        SqlConnection sqlConn;
        private EmailSetting esObj;

        // Request New Password
        protected void lbRequestPassword_Click(object sender, EventArgs e)
        {
            // A non-empty address is passed through ValidateString before the lookup. On success
            // the browser is redirected with mail=sent, and Response.Redirect ends the request
            // there, so the code below runs only when no redirect happened.
            if (tbEmail.Text != "")
            {
                tbEmail.Text = DraleLiaFrontend.ValidateString(tbEmail.Text);

                if (GeneratePasswordMail())
                {
                    Response.Redirect("Login.aspx?mail=sent");
                }
            }
            else
            {
                lblError.Text = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "specify.field", LanguageCollection.getTextForID(lpwebfrontend.Language, 45));
                lblError.Visible = true;
            }

            // After an error, the form switches to the forgotten-password view: the username,
            // password and login controls are hidden, and the email row, request link, cancel
            // control and info row are shown, so the user stays in that view.
            if (lblError.Visible)
            {
                trUsername.Attributes.CssStyle.Add(HtmlTextWriterStyle.Display, "none");
                trPass.Attributes.CssStyle.Add(HtmlTextWriterStyle.Display, "none");
                trEmail.Attributes.CssStyle.Remove(HtmlTextWriterStyle.Display);
                lbRequestPassword.Attributes.CssStyle.Remove(HtmlTextWriterStyle.Display);
                Login.Attributes.CssStyle.Add(HtmlTextWriterStyle.Display, "none");
                imgCancel.Attributes.CssStyle.Remove(HtmlTextWriterStyle.Display);
                lblCancel.Attributes.CssStyle.Remove(HtmlTextWriterStyle.Display);
                imgForgetPassword.Attributes.CssStyle.Add(HtmlTextWriterStyle.Display, "none");
                lblForgetPassword.Attributes.CssStyle.Add(HtmlTextWriterStyle.Display, "none");

                trInfo.Attributes.CssStyle.Remove(HtmlTextWriterStyle.Display);
            }
        }


        /// <summary>
        /// Returns false only when sending, resetting or a database step fails. When no user or
        /// more than one user matches, it sets an error label but still returns true.
        /// </summary>
        private bool GeneratePasswordMail()
        {
            bool bRes = true;

            const string qry = "SELECT idUser, Lastname FROM tblUser WHERE eMail = @eMail";

            try
            {
                // The finally block closes and disposes the shared connection, so it cannot be
                // reused later in the same request.
                sqlConn.Open();

                DataSet ds = new DataSet();

                string sMailText;
                string newPassword;
                string sUserId;

                using (SqlDataAdapter sqlda = new SqlDataAdapter(qry, sqlConn))
                {
                    sqlda.SelectCommand.Parameters.AddWithValue("@eMail", tbEmail.Text);

                    sqlda.Fill(ds);

                    try
                    {
                        if (ds.Tables[0].Rows.Count > 0)
                        {
                            // Exactly one match is required. Two accounts sharing an address get
                            // text 342, and nothing is sent.
                            if (ds.Tables[0].Rows.Count == 1)
                            {

                                newPassword = GetNewPassword();

                                sMailText = LanguageCollection.getTextForID(lpwebfrontend.Language, 1000);
                                // Fills the [Lastname] and [Password] placeholders of mail
                                // template 1000. Column 1 is Lastname and column 0 is idUser,
                                // following the SELECT order.
                                sMailText = sMailText.Replace("[Lastname]", ds.Tables[0].Rows[0].ItemArray.GetValue(1).ToString());
                                sMailText = sMailText.Replace("[Password]", newPassword);

                                sUserId = ds.Tables[0].Rows[0].ItemArray.GetValue(0).ToString();


                                // The mail is sent before the password is stored, so a failed send
                                // leaves the old password in place. If storing fails after
                                // sending, the user gets text 229 even though the mail went out.
                                if (SendMail(sMailText))
                                {
                                    if (ResetPassword(sUserId, newPassword))
                                    {
                                        lblInfo.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 311);
                                        lblInfo.Visible = true;
                                    }
                                    else
                                    {
                                        lblError.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 229);
                                        lblError.Visible = true;
                                        bRes = false;
                                    }
                                }
                                else
                                {
                                    lblError.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 310);
                                    lblError.Visible = true;
                                    bRes = false;
                                }

                            }
                            else
                            {
                                log.Debug("more than one user found for email: " + tbEmail.Text);

                                lblError.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 342);
                                lblError.Visible = true;
                            }
                        }
                        else
                        {
                            log.Debug("no user found for email: " + tbEmail.Text);

                            lblError.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 308);
                            lblError.Visible = true;
                        }


                    }
                    catch (Exception e)
                    {
                        log.Error("error during mail handling: ", e);
                        bRes = false;
                    }
                    finally
                    {
                        ds.Clear();
                        ds.Dispose();
                    }
                }

            }
            catch (Exception e)
            {
                log.Error("error while reading user data: ", e);
                bRes = false;
            }
            finally
            {
                sqlConn.Close();
                sqlConn.Dispose();
            }

            return bRes;
        }

        private string GetNewPassword()
        {
            // Generated password length is 10.
            return DraleLiaFrontend.GenerateGenericString(10);
        }


        /// <summary>
        /// Builds a UTF-8 message with subject text 309 from the session's email settings,
        /// addressed to the entered email. Any exception, such as a malformed address in
        /// MailAddress, makes it return false.
        /// </summary>
        private bool SendMail(string message)
        {
            int iPort = -1;

            try
            {
                log.Debug("try to send email with new password");

                // Sender
                string sSender = esObj.Sender;
                // Server
                string sServer = esObj.Server;
                // Port
                string sPort = esObj.Port.ToString();
                // Password
                string sPassword = esObj.Password;
                // UserName
                string sUserName = esObj.Account;

                log.Debug("server " + sServer);
                log.Debug("from " + sSender);
                log.Debug("to " + tbEmail.Text);

                MailMessage mail = new MailMessage(new MailAddress(sSender), new MailAddress(tbEmail.Text));
                mail.Subject = LanguageCollection.getTextForID(lpwebfrontend.Language, 309);
                mail.SubjectEncoding = System.Text.Encoding.UTF8;
                mail.Body = message;
                mail.BodyEncoding = System.Text.Encoding.UTF8;
                mail.Priority = MailPriority.Normal;

                try
                {
                    // A port that is zero, negative or not an integer leaves iPort at -1 or below,
                    // so the client is created without a port and uses its default.
                    iPort = Convert.ToInt32(sPort);
                }
                catch (Exception e)
                {
                    iPort = -1;

                    log.Error("error converting SMTPPort into int: ", e);
                    log.Error("The specified SMTPPort is not an integer value!");
                }

                SmtpClient client = null;

                if (iPort > 0)
                {
                    client = new SmtpClient(sServer, iPort);
                }
                else
                {
                    client = new SmtpClient(sServer);
                }

                // Credentials are always set from the configured account and password.
                client.Credentials = new System.Net.NetworkCredential(sUserName, sPassword);
                client.Send(mail);

                return true;

            }
            catch (Exception exc)
            {
                log.Error("error sending email: ", exc);
                return false;
            }

        }

        /// <summary>
        /// Stores the hex SHA1 hash, the same form Login_Click compares against. It uses sqlConn as
        /// is, so the connection must already be open, as it is inside GeneratePasswordMail. Only
        /// an exception yields false; an update that affects no rows still returns true.
        /// </summary>
        private bool ResetPassword(string id, string newPassword)
        {
            bool bRes = true;

            const string qry = "UPDATE tblUser set Password = @Password WHERE idUSer = @idUser";

            string sPasswordHash = FormsAuthentication.HashPasswordForStoringInConfigFile(newPassword, "sha1");

            using (SqlCommand cmd = new SqlCommand(qry, sqlConn))
            {
                cmd.Parameters.AddWithValue("@Password", sPasswordHash);
                cmd.Parameters.AddWithValue("@idUser", id);

                try
                {
                    cmd.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    log.Error("error while reading user data: ", e);
                    bRes = false;
                }
                finally
                {
                    cmd.Cancel();
                    cmd.Dispose();
                }


            }
            return bRes;
        }

        // Login Button
        protected void Login_Click(object sender, EventArgs e)
        {
            // Validates the entered strings, checks the credentials, and on success prepares the
            // session and redirects the user.
            log.Debug("Login called for User: " + tbUsername.Text);

            // Table name that is concatenated into the query text.
            const string sSQLQuery = "tblUser";
            // Cleared before the normal-path redirects, so the exception Response.Redirect raises
            // to end the request is neither logged nor shown as a login error.
            bool bGenerateMessage = true;
            SJDBProperty dbProp = null;

            // Stored before the credentials are checked, so the session always holds this
            // request's fresh frontend object.
            Session.Add("DraleLiaFrontend", lpwebfrontend);


            if (DraleLiaFrontend.IsValidString(tbUsername.Text) && DraleLiaFrontend.IsValidString(tbPassword.Text))
            {

                string sPassword = "";

                // A blank password is left as "" and not hashed. The query's OR branch then
                // matches accounts whose Password is null, and such a user is later sent to
                // ChangePassword.
                if (tbPassword.Text != "")
                {
                    sPassword = FormsAuthentication.HashPasswordForStoringInConfigFile(tbPassword.Text, "sha1");
                }

                string sSQL = "SELECT IsActive, Alias FROM " + sSQLQuery + " WHERE Username = @Username AND (Password = @Password OR (Password is null AND @Password = ''))";

                SqlDataAdapter sqlda = new SqlDataAdapter(sSQL, sqlConn);
                sqlda.SelectCommand.Parameters.AddWithValue("@Username", tbUsername.Text);
                sqlda.SelectCommand.Parameters.AddWithValue("@Password", sPassword);

                DataSet ds = new DataSet();

                try
                {
                    // If text 1 is empty, the language data is reloaded before any localized
                    // messages are needed.
                    if (LanguageCollection.getTextForID(lpwebfrontend.Language, 1) == "")
                        LanguageCollection.ReadLanguageFile(SWUtil.getAppConfig("languagefile", "languages\\langConfig.xml", true));

                    sqlConn.Open();

                    sqlda.Fill(ds);

                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        if (CanLogin(ds))
                        {
                            lpwebfrontend.ApplicationPath = Request.ApplicationPath;
                            lpwebfrontend.userloggedin = lpwebfrontend.Users.GetByUsername(tbUsername.Text);

                            // Opened here and closed in the finally block whenever it was created
                            // and is still open.
                            dbProp = new SJDBProperty("", ASConfiguration.ConnectionString);
                            dbProp.open("", "");

                            lpwebfrontend.userloggedin.ReadUserProjects(dbProp);

                            SqlCommand comm = new SqlCommand();
                            comm.Connection = sqlConn;

                            try
                            {
                                // A failed LastLogin update is only logged, and the login
                                // continues.
                                lpwebfrontend.userloggedin.getFieldByName("LastLogin").AsDate = DateTime.Now;
                                lpwebfrontend.userloggedin.storeInRecord(dbProp);

                            }
                            catch (SqlException sqle)
                            {
                                log.Error("Error while updating tblUser: ", sqle);
                            }

                            // Each session gets its own folder under pagecontent/UserDirectories
                            // named by SessionID; it is created if it does not exist yet.
                            string sUserDirectory = Server.MapPath("pagecontent/UserDirectories/") + Session.SessionID + "/";

                            Session.Add("UserDirectory", sUserDirectory);

                            if (!Directory.Exists(sUserDirectory))
                                Directory.CreateDirectory(sUserDirectory);



                            Session.Add("Username", tbUsername.Text);
                            // Alias comes from column 1 of the login query (IsActive, Alias).
                            Session.Add("Alias", ds.Tables[0].Rows[0].ItemArray.GetValue(1).ToString());

                            log.Debug("Login successful");



                            // A blank password or the ChangePassword flag forces the
                            // change-password page before anything else.
                            if (tbPassword.Text == "" || lpwebfrontend.userloggedin.getFieldByName("ChangePassword").AsBoolean)
                            {
                                lpwebfrontend.IsPasswordRequired = true;
                                lpwebfrontend.user4settings = lpwebfrontend.userloggedin;
                                Response.Redirect("ChangePassword.aspx?idUser=" + lpwebfrontend.userloggedin.getFieldByName("idUser").AsString);

                            }
                            else
                            {
                                lpwebfrontend.IsPasswordRequired = false;
                                bGenerateMessage = false;

                                ASNotifications notifications = new ASNotifications();
                                notifications.ReadDueNotifications(lpwebfrontend.userloggedin, SWUtil.getAppConfig("NotificationFile", "pagecontent\\Notification.xml", true), SWUtil.getAppConfig("NotificationSchema", "pagecontent\\Notification.xsd", true), dbProp);

                                // Due notifications take precedence over the origin URL and the
                                // start page.
                                if (notifications.Count > 0)
                                {
                                    Session.Add("DueNotifications", notifications);
                                    Response.Redirect("Notification.aspx");
                                }
                                else
                                {
                                    object oObj = Session["OriginURL"];

                                    // The remembered URL is followed only if it is non-empty, is
                                    // not a lookup.aspx page and passes IsLocalUrl. It is removed
                                    // from session first, so it is used once.
                                    if (oObj != null && !string.IsNullOrEmpty(oObj.ToString()) && oObj.ToString().ToLower().IndexOf("lookup.aspx") < 0 && IsLocalUrl(oObj.ToString()))
                                    {
                                        Session.Remove("OriginURL");
                                        Response.Redirect(oObj.ToString());
                                    }
                                    else
                                    {
                                        Response.Redirect("Start.aspx");
                                    }
                                }
                            }
                        }
                        else
                        {
                            log.Debug("User not active!");

                            lblError.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 228);
                            lblError.Visible = true;
                        }
                    }
                    else
                    {
                        log.Debug("Login failed!");

                        lblError.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 15);
                        lblError.Visible = true;
                    }

                    sqlConn.Close();
                }
                catch (Exception exc)
                {
                    if (bGenerateMessage)
                    {
                        log.Error("Error during Login: ", exc);

                        lblError.Text = exc.Message;
                        lblError.Visible = true;
                    }
                }
                finally
                {
                    if (dbProp != null && dbProp.Open)
                    {
                        dbProp.close();
                    }

                    sqlConn.Close();
                }
            }
            else
            {
                log.Debug("Entries not valid!");

                lblError.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 16);
                lblError.Visible = true;
            }
        }

        private bool IsLocalUrl(string url)
        {
            Uri target;

            if (string.IsNullOrEmpty(url) || !Uri.TryCreate(Request.Url, url, out target))
                return false;

            return (target.Scheme == Uri.UriSchemeHttp || target.Scheme == Uri.UriSchemeHttps)
                && string.Equals(target.Authority, Request.Url.Authority, StringComparison.OrdinalIgnoreCase);
        }

        private bool CanLogin(DataSet ds)
        {
            bool bRes = false;

            if (SWUtil.isStrYes(ds.Tables[0].Rows[0].ItemArray.GetValue(0).ToString()) == true)
            {
                // Nutzer ist aktiv
                bRes = true;
            }
            else
            {
                log.Warn("The user isn't active!");
            }

            if (bRes)
            {
                LPWASUser checkUser = lpwebfrontend.Users.GetByUsername(tbUsername.Text);

                AccessList accessList = checkUser.AccessLists["ValidIPAddresses"];

                if (accessList != null)
                {
                    // Once the list has entries, access is denied unless some entry matches.
                    if (((ArrayList)accessList.AccessListItems).Count > 0)
                    {
                        bRes = false;

                        if (!string.IsNullOrEmpty(Request.UserHostAddress))
                        {
                            string[] sSplitIP = Request.UserHostAddress.Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries);

                            foreach (AccessListItem item in ((ArrayList)accessList.AccessListItems))
                            {
                                string[] sAccessValueSplitIP = item.getFieldByName("Value").AsString.Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries);

                                log.Debug("Compare user ip " + Request.UserHostAddress + " with " + item.getFieldByName("Value").AsString);

                                // Entries that do not have exactly four dotted parts are logged
                                // and skipped, so they never grant access.
                                if (sAccessValueSplitIP.Length == 4)
                                {
                                    bool bAllowed = true;

                                    for (int i = 0; i < 4; i++)
                                    {
                                        if (sAccessValueSplitIP[i] != sSplitIP[i] && sAccessValueSplitIP[i] != "*")
                                        {
                                            bAllowed = false;
                                            break;
                                        }
                                    }

                                    if (!bAllowed)
                                    {
                                        continue;
                                    }
                                    else
                                    {
                                        bRes = true;
                                        // The first matching entry is enough, and the loop stops
                                        // there.
                                        break;
                                    }
                                }
                                else
                                {
                                    log.Error("The user " + tbUsername.Text + " has an invalid ip address specified: " + item.getFieldByName("Value").AsString);
                                }
                            }
                        }
                        else
                        {
                            log.Error("The ip address of the user " + tbUsername.Text + " couldn't be retrieved!");
                        }
                    }
                    else
                    {
                        log.Debug("The ip address access list is emtpy!");
                    }
                }
            }

            // Under a basic license, only the usernames admin and supervisor (any letter case) may
            // log in.
            if (bRes && ASConfiguration.BasicLicense && tbUsername.Text.ToLower() != "admin" && tbUsername.Text.ToLower() != "supervisor")
            {
                log.Warn("The user " + tbUsername.Text + " is denied because AS runs under basic license!");
                bRes = false;
            }

            return bRes;
        }

        #region Web Form Designer generated code
        override protected void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            base.OnInit(e);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
        }
        #endregion
    }
}
