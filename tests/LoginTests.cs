/*
 * Drives the web front end over HTTP to check the rules around logging in and what a logged-in
 * session then sees. Most tests work on a temporary account made by TestUser. Database rows or
 * files that a test changes itself are put back in finally blocks. A new Site is used wherever a
 * login must start without an earlier session's cookies.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

namespace ActivationServer.Tests
{
    /// <summary>Login, logout, the forgotten-password mail and the menu (Login.aspx, ChangePassword.aspx, ASMenu.aspx).</summary>
    public class LoginTests
    {
        const string Denied = "Access denied";                  // text 228: inactive, outside the IP list, basic licence
        const string Failed = "Login failed";                   // text 15: no such user/password

        [Fact]
        public async Task FirstLoginOfSupervisorLeadsToChangePasswordThenTheNewPasswordWorks()
        {
            // Puts supervisor into its first-login state: no stored password and the change flag
            // set.
            Db.Scalar("update tblUser set Password = NULL, ChangePassword = 1 where Username = 'supervisor'");
            try
            {
                // an account without a password opens only with an empty one, which forces the change
                Assert.Contains(Failed, (await Web.Login(new Site(), "supervisor", "any-pw-1")).Html);
                var site = new Site();
                // An empty password opens the account and leads straight to the password change
                // page, and this session is kept for the posts below.
                var page = await Web.Login(site, "supervisor", "");
                Assert.Contains("ChangePassword.aspx", page.Url);

                // a password with the user name inside is refused (text 146)
                var refused = await Web.Post(site, page, new Dictionary<string, string> {
                    { "hfBtnAction", "save" }, { "tbNewPassword", "my-Supervisor-1" }, { "tbRepetition", "my-Supervisor-1" } });
                Assert.Contains("The password must not contain the username.", refused.Html);
                // The refused password is not stored; the column stays NULL.
                Assert.Equal(DBNull.Value, Db.Scalar("select Password from tblUser where Username = 'supervisor'"));

                page = await Web.Post(site, page, new Dictionary<string, string> {
                    { "hfBtnAction", "save" }, { "tbNewPassword", "Geheim-42" }, { "tbRepetition", "Geheim-42" } });
                Assert.Contains("Start.aspx", page.Url);
                Assert.Contains("menuJson", page.Html);

                Assert.Contains("Start.aspx", (await Web.Login(new Site(), "supervisor", "Geheim-42")).Url);
                Assert.Contains(Failed, (await Web.Login(new Site(), "supervisor", "")).Html);
            }
            finally
            {
                // Restores the first-login state whatever happened, so the next run starts from
                // the same account data.
                Db.Scalar("update tblUser set Password = NULL, ChangePassword = 1 where Username = 'supervisor'");
            }
        }

        [Fact]
        public async Task WrongPasswordIsRefused()
        {
            using (new TestUser("admin", "right-pw1"))
            {
                var page = await Web.Login(new Site(), "admin", "wrong-pw1");
                Assert.Contains("Login.aspx", page.Url);
                Assert.Contains(Failed, page.Html);
            }
        }

        [Fact]
        public async Task InactiveUserIsRefused()
        {
            using (var user = new TestUser("admin", "right-pw1"))
            {
                // Deactivates the temporary account in the database, so even the right password
                // gets the access-denied text.
                Db.Scalar("update tblUser set IsActive = 0 where idUser = " + user.Id);
                var page = await Web.Login(new Site(), "admin", "right-pw1");
                Assert.Contains("Login.aspx", page.Url);
                Assert.Contains(Denied, page.Html);
            }
        }

        [Fact]
        public async Task UserOutsideItsIpListIsRefused()
        {
            using (var user = new TestUser("admin", "right-pw1"))
            {
                // Links an internal whitelist (isBlacklist 0) named ValidIPAddresses to the user;
                // its only entry does not match the address the test connects from.
                int list = Db.Insert("insert into tblAccessList (Name, isBlacklist, Internal, Type) values ('ValidIPAddresses', 0, 1, 0)");
                int item = Db.Insert("insert into tblAccessListItem (idxAccessList, Value) values (" + list + ", '10.1.*.*')");
                Db.Scalar("insert into tblUserAccessList (idxUser, idxAccessList) values (" + user.Id + ", " + list + ")");
                try
                {
                    var page = await Web.Login(new Site(), "admin", "right-pw1");
                    Assert.Contains(Denied, page.Html);

                    // Widening the entry to 127.0.*.* matches the test's local connection, and the
                    // same login now succeeds, so the list alone decided the refusal.
                    Db.Scalar("update tblAccessListItem set Value = '127.0.*.*' where idAccessListItem = " + item);
                    Assert.Contains("Start.aspx", (await Web.Login(new Site(), "admin", "right-pw1")).Url);
                }
                finally
                {
                    // Link rows and items are deleted before the list they point to.
                    Db.Scalar("delete from tblUserAccessList where idxAccessList = " + list);
                    Db.Scalar("delete from tblAccessListItem where idxAccessList = " + list);
                    Db.Scalar("delete from tblAccessList where idAccessList = " + list);
                }
            }
        }

        [Fact]
        public async Task NormalUserIsRefusedWhileTheServerIsUnlicensed()
        {
            // The licence tool stand-in answers "not licensed": the basic licence lets only admin and supervisor in.
            using (new TestUser("tester", "right-pw1"))
            {
                var page = await Web.Login(new Site(), "tester", "right-pw1");
                Assert.Contains("Login.aspx", page.Url);
                Assert.Contains(Denied, page.Html);
            }
        }

        [Fact]
        public async Task ForgottenPasswordMailReachesTheMailSinkWithAPasswordThatWorks()
        {
            using (new TestUser("admin", "right-pw1"))
            {
                string sink = Path.Combine(Web.Root, "var", "mail", "new");
                // Remembers the mail files present before the request, so only files written for
                // this request are read.
                var before = Directory.GetFiles(sink);
                var site = new Site();
                var page = await Web.Get(site, "Login.aspx");
                // Setting __EVENTTARGET to lbRequestPassword raises that link button's postback,
                // as clicking it in the browser would.
                page = await Web.Post(site, page, new Dictionary<string, string> {
                    { "__EVENTTARGET", "lbRequestPassword" }, { "tbEmail", "admin-test@example.com" } });
                Assert.Contains("mail=sent", page.Url);

                // Only new files naming the test account's mail address are decoded;
                // SingleOrDefault gives null when none arrived and throws if more than one did.
                string mail = Directory.GetFiles(sink).Except(before).Select(File.ReadAllText)
                    .Where(m => m.Contains("admin-test@example.com")).Select(MailBody).SingleOrDefault();
                Assert.NotNull(mail);
                // The password is the run of non-blank characters after the fixed sentence, and
                // logging in with it proves the mail carried the stored password.
                string password = Regex.Match(mail, @"Your new password is: (\S+)").Groups[1].Value;
                Assert.Contains("Start.aspx", (await Web.Login(new Site(), "admin", password)).Url);
            }
        }

        /// <summary>The text of a mail as the sink stored it (body base64 or quoted-printable).</summary>
        static string MailBody(string raw)
        {
            // Line endings are made uniform first, so the end of the headers is found as two
            // newlines.
            raw = raw.Replace("\r\n", "\n");
            int split = raw.IndexOf("\n\n");
            string headers = raw.Substring(0, split), body = raw.Substring(split + 2);
            if (Regex.IsMatch(headers, "Content-Transfer-Encoding:\\s*base64", RegexOptions.IgnoreCase))
                return Encoding.UTF8.GetString(Convert.FromBase64String(Regex.Replace(body, "\\s", "")));
            if (Regex.IsMatch(headers, "Content-Transfer-Encoding:\\s*quoted-printable", RegexOptions.IgnoreCase))
                return Regex.Replace(body.Replace("=\n", ""), "(=[0-9A-F]{2})+", m => Encoding.UTF8.GetString(
                    m.Value.Split(new[] { '=' }, StringSplitOptions.RemoveEmptyEntries).Select(h => Convert.ToByte(h, 16)).ToArray()));
            return body;
        }

        [Fact]
        public async Task PageOpenedWithoutLoginGoesToLoginWithTimeout()
        {
            // Opens a settings page and a grid page, each with a fresh session, and expects each
            // one to send the browser to the login page with the timeout notice.
            foreach (string path in new[] { "UserSettings.aspx?idUser=1", "ManageActivations.aspx?showgrid=activations" })
            {
                var page = await Web.Get(new Site(), path);
                Assert.Contains("Login.aspx?timeout=true", page.Url);
                Assert.Contains("Your session has expired", page.Html);
            }
        }

        [Fact]
        public async Task LoginAfterATimeoutLandsOnThePageItCameFrom()
        {
            using (new TestUser("admin", "Login-pw-1"))
            {
                const string origin = Site.BaseUrl + "ManageCustomers.aspx?Mode=1";
                var site = new Site();
                // The first request carries the address the user came from. The logout request in
                // the same session then renders it into the hidden field hfOriginURL.
                await Web.Get(site, "Login.aspx?originUrl=" + Uri.EscapeDataString(origin));
                // the logged-out page hands the address on, encoded once, to the login page it opens next
                var loggedOut = await Web.Get(site, "Login.aspx?doLogout=true");
                // The hidden field's value is appended as it stands, without another round of
                // encoding.
                string next = "Login.aspx?timeout=true&originUrl=" + Site.HiddenField(loggedOut.Html, Web.Name(loggedOut.Html, "hfOriginURL"));
                Assert.Contains("\"Login.aspx?timeout=true&originUrl=\" + origin", loggedOut.Html);
                // Starts a fresh session, as after a real timeout, so nothing but the query string
                // carries the address.
                site = new Site();
                var page = await Web.Get(site, next);
                page = await Web.Post(site, page, Web.Values("tbUsername", "admin", "tbPassword", "Login-pw-1", "Login", "Login"));
                // After the login the browser ends on the original address, query string included.
                Assert.Equal(origin, page.Url);
            }
        }

        [Fact]
        public async Task QuickSearchOnTheStartPageFindsACustomer()
        {
            using (new TestUser("admin", "right-pw1"))
            {
                // The unusual name lets the search below find this row, and the cleanup deletes
                // the row by its id.
                int id = Db.Insert("insert into tblCustomerInfo (CompanyName, LastName, AddressType) values ('Zyxwv Test Ltd', 'Quux', 1)");
                try
                {
                    var site = new Site();
                    var page = await Web.Login(site, "admin", "right-pw1");
                    page = await Web.Post(site, page, new Dictionary<string, string> { { "hfBtnAction", "search" }, { "tbSearchValue", "Zyxwv" } });
                    // The start page's quick search lists customer hits under a header that shows
                    // their count.
                    Assert.Contains("Customers (1)", page.Html);
                    Assert.Contains("Zyxwv Test Ltd", page.Html);
                }
                finally
                {
                    Db.Scalar("delete from tblCustomerInfo where idCustomerInfo = " + id);
                }
            }
        }

        [Fact]
        public async Task UserSettingsAreSaved()
        {
            using (var user = new TestUser("admin", "right-pw1"))
            using (var other = new TestUser("settingsuser", "right-pw2"))
            {
                // Gives the second account a date format of its own, the value checked at the end.
                Db.Scalar("update tblUser set DateFormat = 'DD.MM.YYYY' where idUser = " + other.Id);
                var site = new Site();
                await Web.Login(site, "admin", "right-pw1");
                var page = await Web.Get(site, "UserSettings.aspx?idUser=" + user.Id);
                // Saves only the grid row count for the admin's own settings, then reads 33 back
                // from GridRowCount.
                await Web.Post(site, page, new Dictionary<string, string> { { "hfBtnAction", "save" }, { "TextBoxGridItemsCount", "33" } });
                Assert.Equal(33, Convert.ToInt32(Db.Scalar("select GridRowCount from tblUser where idUser = " + user.Id)));

                // an administrator who picks another user in the list saves that user's own values
                page = await Web.Get(site, "UserSettings.aspx?idUser=" + user.Id + "&action=manage");
                // Choosing settingsuser in the user list reloads the form with that user's values
                // before the save.
                page = await Web.Post(site, page, Web.Values("ddlUsers", "settingsuser"), whole: true);
                await Web.Post(site, page, Web.Values("TextBoxGridItemsCount", "20", "hfBtnAction", "save"), whole: true);
                // The save sent only a new row count, so an unchanged date format shows the form
                // carried settingsuser's own values.
                Assert.Equal("DD.MM.YYYY", Db.Scalar("select DateFormat from tblUser where idUser = " + other.Id));
            }
        }

        [Fact]
        public async Task DueNotificationIsShownAfterLoginUntilAcknowledged()
        {
            string file = Path.Combine(Web.Root, "web", "pagecontent", "Notification.xml"), original = File.ReadAllText(file);
            // Replaces the notification file with a single notification shown once, with an empty
            // Users element and an English title and text.
            File.WriteAllText(file, "<Notifications xmlns=\"http://www.activation.example/ActivationServer/4.0/Notification\">" +
                "<Notification id=\"test-once\"><ShowType>once</ShowType><Users /><Languages><Language code=\"en\">" +
                "<Title>Maintenance tonight</Title><NotificationText>The server restarts at 22:00.</NotificationText></Language>" +
                "</Languages></Notification></Notifications>");
            // The try sits inside the using, so the file and the acknowledgement rows are restored
            // before the temporary account is disposed.
            using (var user = new TestUser("admin", "right-pw1"))
                try
                {
                    var site = new Site();
                    var page = await Web.Login(site, "admin", "right-pw1");
                    Assert.Contains("Notification.aspx", page.Url);
                    Assert.Contains("Maintenance tonight", page.Html);

                    // Pressing OK records the acknowledgement for this user and continues to the
                    // start page.
                    page = await Web.Post(site, page, Web.Values("btnOk", null));
                    Assert.Contains("Start.aspx", page.Url);
                    Assert.Equal(1, Convert.ToInt32(Db.Scalar("select count(*) from tblUserNotification where NotificationId = 'test-once' and idxUser = " + user.Id)));
                    // Once acknowledged, the notification shown once does not come back, so the
                    // next login goes straight to the start page.
                    Assert.Contains("Start.aspx", (await Web.Login(new Site(), "admin", "right-pw1")).Url);
                }
                finally
                {
                    File.WriteAllText(file, original);
                    Db.Scalar("delete from tblUserNotification where idxUser = " + user.Id);
                }
        }

        [Fact]
        public async Task MenuListsTheTabsForTheLoggedInUser()
        {
            using (var user = new TestUser("admin", "right-pw1"))
            {
                var site = new Site();
                Assert.Equal("unauthorized", (await Web.Get(site, "ASMenu.aspx")).Html.Trim());

                await Web.Login(site, "admin", "right-pw1");
                string json = (await Web.Get(site, "ASMenu.aspx")).Html;
                // Matches each menu entry whose object runs from id, title, url and icon to a
                // groups key with no braces in between. This picks only the top-level tabs and
                // captures their titles in order.
                var titles = Regex.Matches(json, "\\{\"id\":\"ASMenu_\\d+\",\"title\":\"([^\"]*)\",\"url\":\"[^\"]*\",\"icon\"[^{}]*\"groups\"")
                    .Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
                Assert.Equal(new[] { "Start", "Reports", "View and modify", "Create", "Tools" }, titles);
                Assert.Contains("UserSettings.aspx?idUser=" + user.Id, json);
            }
        }
    }
}
