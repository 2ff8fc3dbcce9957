using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

namespace ActivationServer.Tests
{
    /// <summary>The Manage tab (requests, keys, licence files, customers, users) over HTTP, as its user drives it.
    /// Under the basic licence (the licence tool refuses) only "admin" and "supervisor" may log in: these tests
    /// log in as "admin", a user they insert and remove.</summary>
    public class ManageTests : IDisposable
    {
        const string Cs = "Data Source=127.0.0.1,1433;Initial Catalog=LPWAS;User ID=lpwas;Password=lpwas";
        const string Password = "Manage-Test-1";
        readonly string tag = "MT" + DateTime.Now.Ticks.ToString("x").Substring(6);

        public ManageTests()
        {
            Sql("delete from tblUser where Username = 'admin'");
            Sql("insert into tblUser (Username, Password, FirstName, LastName, Alias, eMail, IsAdministrator, ViewAndModify, Tools, IsActive, " +
                "ChangePassword, CreateKeys, Reports, Language, DateFormat, AllProjects, GridRowCount, Created) values ('admin', @p0, 'Ad', 'Min', " +
                "'admin', 'admin@example.com', 1, 1, 1, 1, 0, 1, 1, 'english', 'MM/DD/YYYY', 1, 2, getdate())", Sha1(Password));
        }

        public void Dispose()
        {
            Sql("delete from tblUser where Username = 'admin'");
        }

        [Fact]
        public async Task RequestsAreSearchedAndOneIsOpened()
        {
            int id = Insert("insert into tblWASRequest (Projectname, TheKey, Customername, RequestTime, Requesttype, Result) values ('DemoProject', @p0, 'Req Customer', getdate(), 1, 1)", tag + "-REQ");
            try
            {
                var site = await Login();
                var page = await site.Get("ManageActivations.aspx?showgrid=requests");
                var found = await site.Post(page, new Dictionary<string, string> { { "tbEntrykey", tag + "-REQ" }, { "hfBtnAction", "search" } });
                Assert.Contains("BrimeVikRF_idWASRequest=" + id, found.Html);
                var request = await site.Get("EditActivationRequest.aspx?BrimeVikRF_idWASRequest=" + id);
                Assert.Contains("Req Customer", request.Html);
            }
            finally { Sql("delete from tblWASRequest where idWASRequest = @p0", id); }
        }

        [Fact]
        public async Task ALockedKeyIsRefusedByTheCheck()
        {
            // a licence key (key type 3) as the check of a client program asks for it
            int id = Insert("insert into tblWASActivation (Projectname, ModuleID, Keytype, Entrykey, IsLocked, Tries, MaxTries, Created) values ('DemoProject', '', 3, @p0, 0, 0, 5, getdate())", tag + "-KEY");
            try
            {
                var site = await Login();
                var list = await site.Post(await site.Get("ManageActivations.aspx?showgrid=activations"),
                    new Dictionary<string, string> { { "tbEntrykey", tag + "-KEY" }, { "hfBtnAction", "search" } });
                Assert.Contains("BrimeVikRF_idWASActivation=" + id, list.Html);
                string before = await Check(tag + "-KEY");
                var key = await site.Get("EditKey.aspx?BrimeVikRF_idWASActivation=" + id);
                await site.Post(key, new Dictionary<string, string> { { "chkIsLocked", "on" }, { "hfBtnAction", "save" } });
                Assert.True(Convert.ToBoolean(Scalar("select IsLocked from tblWASActivation where idWASActivation = @p0", id)));
                string after = await Check(tag + "-KEY");
                Assert.Equal(((int)DraleLia.TASResult.ASKeyLocked).ToString(), after);
                Assert.NotEqual(after, before);
            }
            finally
            {
                const string requests = "select idWASRequest from tblWASRequest where TheKey = @p0";
                foreach (string table in new[] { "tblInstcode", "tblAnswer", "tblToAcknowledge", "tblHistory" })
                    Sql("delete from " + table + " where idxWASRequest in (" + requests + ")", tag + "-KEY");
                Sql("delete from tblWASRequest where TheKey = @p0", tag + "-KEY");
                Sql("delete from tblWASActivation where idWASActivation = @p0", id);
            }
        }

        [Fact]
        public async Task ALicenceFileIsCopiedToAnotherKey()
        {
            var (set, act) = LicenceFile(tag + "-SRC");
            int target = Insert("insert into tblWASActivation (Projectname, Entrykey, Created) values ('DemoProject', @p0, getdate())", tag + "-DST");
            try
            {
                var site = await Login();
                var view = await site.Get("LicenseView.aspx?BrimeVikRF_idLicValueSet=" + set);
                var copied = await site.Post(view, new Dictionary<string, string> { { "tbCopyLicenseKey", tag + "-DST" }, { "hfBtnAction", "copy" } });
                object copy = Scalar("select max(idxLicValueSet) from tblLVSActivation where idxWASActivation = @p0", target);
                Assert.NotEqual(DBNull.Value, copy);
                Assert.Contains("BrimeVikRF_idLicValueSet=" + copy, copied.Url);
                Assert.Equal(1, Convert.ToInt32(Scalar("select count(*) from tblLicValueGroup where idxLicValueSet = @p0", copy)));
            }
            finally { DropLicenceFiles(act, target); }
        }

        [Fact]
        public async Task AConfigurationItemIsAddedOnce()
        {
            var (set, act) = LicenceFile(tag + "-CFG");
            try
            {
                var site = await Login();
                var view = await site.Get("ExpertLicenseView.aspx?BrimeVikRF_idLicValueSet=" + set);
                const string items = "select count(*) from tblLicValuePart P join tblLicValueGroup G on P.idxLicValueGroup = G.idLicValueGroup " +
                    "where G.idxLicValueSet = @p0 and P.Partname = 'Seats'";
                var added = await site.Post(view, new Dictionary<string, string> { { "tbNewConfigurationItem", "Seats" }, { "btnNewConfigurationItem", null } });
                Assert.Equal(1, Convert.ToInt32(Scalar(items, set)));
                Assert.Contains(">Seats<", added.Html);
                var again = await site.Post(added, new Dictionary<string, string> { { "tbNewConfigurationItem", "Seats" }, { "btnNewConfigurationItem", null } });
                Assert.Matches("lblError\"[^>]*>[^<]+<", again.Html);
                Assert.Equal(1, Convert.ToInt32(Scalar(items, set)));
            }
            finally { DropLicenceFiles(act); }
        }

        [Fact]
        public async Task ACustomerIsCreatedEditedAndDeleted()
        {
            var site = await Login();
            var form = await site.Get("ManageCustomer.aspx?Mode=1&option=new&origin=mc");
            await site.Post(form, new Dictionary<string, string> { { "tbCompanyname", tag + " GmbH" }, { "tbCity", "Bonn" }, { "hfBtnAction", "save" } });
            object id = Scalar("select idCustomerInfo from tblCustomerInfo where CompanyName = @p0", tag + " GmbH");
            Assert.NotNull(id);
            try
            {
                var edit = await site.Get("ManageCustomer.aspx?Mode=1&BrimeVikRF_idCustomerInfo=" + id);
                Assert.Contains("Bonn", edit.Html);
                await site.Post(edit, new Dictionary<string, string> { { "tbCity", "Koeln" }, { "hfBtnAction", "save" } });
                Assert.Equal("Koeln", Scalar("select City from tblCustomerInfo where idCustomerInfo = @p0", id));
                // the page only asks; the delete itself is the server's, on the posted hfDoDelete
                edit = await site.Get("ManageCustomer.aspx?Mode=1&BrimeVikRF_idCustomerInfo=" + id);
                var gone = await site.Post(edit, new Dictionary<string, string> { { "hfDoDelete", "cust" } });
                Assert.Null(Scalar("select idCustomerInfo from tblCustomerInfo where idCustomerInfo = @p0", id));
                Assert.Contains("ManageCustomers.aspx", gone.Url);
            }
            finally { Sql("delete from tblCustomerInfo where CompanyName like @p0", tag + "%"); }
        }

        [Fact]
        public async Task CustomersAreSearchedSortedAndPaged()
        {
            foreach (string n in new[] { "B", "A", "C" })
                Sql("insert into tblCustomerInfo (CompanyName, AddressType, Created) values (@p0, 1, getdate())", tag + " " + n);
            Sql("insert into tblCustomerInfo (CompanyName, AddressType, Created) values (@p0, 2, getdate())", tag + " Reseller");
            try
            {
                var site = await Login();
                var list = await site.Post(await site.Get("ManageCustomers.aspx?Mode=1"),
                    new Dictionary<string, string> { { "tbSearch", tag }, { "hfBtnAction", "search" } });
                Assert.Equal(new[] { "A", "B" }, Names(list.Html));
                var sorted = await site.Post(list, null, "gvManageCustomers", "Sort$CompanyName");
                var second = await site.Post(sorted, null, "gvManageCustomers", "Page$2");
                Assert.Equal(2, Names(sorted.Html).Length);
                Assert.Single(Names(second.Html));
                string order = string.Concat(Names(sorted.Html).Concat(Names(second.Html)));
                Assert.True(order == "ABC" || order == "CBA", order);
                Assert.DoesNotContain(tag + " Reseller", sorted.Html + second.Html);
            }
            finally { Sql("delete from tblCustomerInfo where CompanyName like @p0", tag + "%"); }
        }

        [Fact]
        public async Task AUserGetsOnlyThePagesItsRightsAllow()
        {
            var site = await Login();
            // under the basic licence no new user may be made
            var refused = await site.Get("ManageUser.aspx?option=new");
            Assert.Contains("ManageUsers.aspx", refused.Url);
            object id = Scalar("select idUser from tblUser where Username = 'admin'");
            var user = await site.Get("ManageUser.aspx?BrimeVikRF_idUser=" + id);
            await site.Post(user, new Dictionary<string, string> { { "chkAdminUser", null }, { "chkCanTools", null }, { "chkViewAndModify", "on" }, { "hfBtnAction", "save" } });
            Assert.False(Convert.ToBoolean(Scalar("select IsAdministrator from tblUser where idUser = @p0", id)));

            var restricted = await Login();
            Assert.Contains("access=denied", (await restricted.Get("ManageUsers.aspx")).Url);
            Assert.DoesNotContain("access=denied", (await restricted.Get("ManageCustomers.aspx")).Url);
        }

        // ---- helpers ----

        async Task<Browser> Login()
        {
            var b = new Browser();
            var login = await b.Get("Login.aspx");
            await b.Post(login, new Dictionary<string, string> { { "tbUsername", "admin" }, { "tbPassword", Password }, { "Login", null } });
            return b;
        }

        // The check a client program makes: ChkLic of the SOAP service (HTTP POST binding), answered by WSWorker.ChkLic.
        static async Task<string> Check(string key)
        {
            var answer = await new Site().Http.PostAsync("LpWs.asmx/ChkLic", new FormUrlEncodedContent(new Dictionary<string, string> {
                { "projectname", "DemoProject" }, { "ctype", "83" }, { "entrykey", key }, { "sysid", "SYS-1" }, { "customer", "" }, { "email", "" }, { "version", "1.0" } }));
            return Regex.Match(await answer.Content.ReadAsStringAsync(), "<string[^>]*>([^<]*)</string>").Groups[1].Value;
        }

        (int set, int act) LicenceFile(string key)
        {
            int act = Insert("insert into tblWASActivation (Projectname, Entrykey, Created) values ('DemoProject', @p0, getdate())", key);
            int set = Insert("insert into tblLicValueSet (LVSName, Sourcetype, Created) values ('file', 1, getdate())");
            Sql("insert into tblLVSActivation (idxLicValueSet, idxWASActivation, Created) values (@p0, @p1, getdate())", set, act);
            int group = Insert("insert into tblLicValueGroup (idxLicValueSet, Grouptype, ModuleID, Created) values (@p0, 1, 'M1', getdate())", set);
            int part = Insert("insert into tblLicValuePart (idxLicValueGroup, Parttype, Created) values (@p0, 1, getdate())", group);
            Sql("insert into tblLicValue (idxLicValuePart, LVToken, LVValue, isVisible, Created) values (@p0, 1, '5', 1, getdate())", part);
            return (set, act);
        }

        static void DropLicenceFiles(params int[] acts)
        {
            foreach (int act in acts)
            {
                const string sets = "select idxLicValueSet from tblLVSActivation where idxWASActivation = @p0";
                const string groups = "select idLicValueGroup from tblLicValueGroup where idxLicValueSet in (" + sets + ")";
                Sql("delete from tblLicValue where idxLicValuePart in (select idLicValuePart from tblLicValuePart where idxLicValueGroup in (" + groups + "))", act);
                Sql("delete from tblLicValuePart where idxLicValueGroup in (" + groups + ")", act);
                Sql("delete from tblLicValueGroup where idxLicValueSet in (" + sets + ")", act);
                Sql("delete from tblLicValueSet where idLicValueSet in (" + sets + ")", act);
                Sql("delete from tblLVSActivation where idxWASActivation = @p0", act);
                Sql("delete from tblWASActivation where idWASActivation = @p0", act);
            }
        }

        string[] Names(string html)
        {
            return Regex.Matches(html, Regex.Escape(tag) + " ([A-C])<").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
        }

        static string Sha1(string s)
        {
            using (var sha = SHA1.Create())
                return BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(s))).Replace("-", "");
        }

        static SqlCommand Command(SqlConnection c, string sql, object[] args)
        {
            var cmd = new SqlCommand(sql, c);
            for (int i = 0; i < args.Length; i++)
                cmd.Parameters.AddWithValue("@p" + i, args[i]);
            return cmd;
        }

        static void Sql(string sql, params object[] args)
        {
            using (var c = new SqlConnection(Cs)) { c.Open(); Command(c, sql, args).ExecuteNonQuery(); }
        }

        static object Scalar(string sql, params object[] args)
        {
            using (var c = new SqlConnection(Cs)) { c.Open(); return Command(c, sql, args).ExecuteScalar(); }
        }

        static int Insert(string sql, params object[] args)
        {
            using (var c = new SqlConnection(Cs))
            {
                c.Open();
                Command(c, sql, args).ExecuteNonQuery();
                return Convert.ToInt32(new SqlCommand("select @@IDENTITY", c).ExecuteScalar());
            }
        }
    }

    /// <summary>A page as the browser holds it, and a client that posts its form back the way the page's script
    /// does: every field as it stands, some changed (by the end of their name; null leaves a field out).</summary>
    public class Browser
    {
        public class Page { public string Url; public string Html; }

        readonly Site site = new Site();

        public async Task<Page> Get(string path)
        {
            var r = await site.Get(path);
            return new Page { Url = r.RequestMessage.RequestUri.ToString(), Html = await r.Content.ReadAsStringAsync() };
        }

        public async Task<Page> Post(Page page, Dictionary<string, string> changes, string target = "", string argument = "")
        {
            var fields = new List<KeyValuePair<string, string>>();
            foreach (Match m in Regex.Matches(page.Html, @"<input\b[^>]*>", RegexOptions.IgnoreCase))
            {
                string type = Attr(m.Value, "type") ?? "text", name = Attr(m.Value, "name");
                if (name == null || type == "submit" || type == "image" || type == "button") continue;
                if ((type == "checkbox" || type == "radio") && !Regex.IsMatch(m.Value, @"\bchecked\b")) continue;
                fields.Add(new KeyValuePair<string, string>(name, Attr(m.Value, "value") ?? (type == "checkbox" ? "on" : "")));
            }
            foreach (Match m in Regex.Matches(page.Html, @"<select\b[^>]*>(.*?)</select>", RegexOptions.Singleline | RegexOptions.IgnoreCase))
            {
                var options = Regex.Matches(m.Groups[1].Value, @"<option\b[^>]*>").Cast<Match>().Select(o => o.Value).ToList();
                string chosen = options.FirstOrDefault(o => o.Contains("selected")) ?? options.FirstOrDefault();
                if (chosen != null) fields.Add(new KeyValuePair<string, string>(Attr(m.Value, "name"), Attr(chosen, "value") ?? ""));
            }
            foreach (Match m in Regex.Matches(page.Html, @"<textarea\b[^>]*>(.*?)</textarea>", RegexOptions.Singleline))
                fields.Add(new KeyValuePair<string, string>(Attr(m.Value, "name"), WebUtility.HtmlDecode(m.Groups[1].Value.TrimStart('\r', '\n'))));
            foreach (var change in changes ?? new Dictionary<string, string>())
            {
                string name = Regex.Matches(page.Html, "name=\"([^\"]*)\"").Cast<Match>().Select(m => m.Groups[1].Value)
                    .FirstOrDefault(n => n == change.Key || n.EndsWith("$" + change.Key)) ?? change.Key;
                fields.RemoveAll(f => f.Key == name);
                if (change.Value != null) fields.Add(new KeyValuePair<string, string>(name, change.Value));
                else if (Regex.IsMatch(page.Html, "<input[^>]*type=\"submit\"[^>]*name=\"" + Regex.Escape(name) + "\""))
                    fields.Add(new KeyValuePair<string, string>(name, "x"));
            }
            Match postBack = Regex.Match(WebUtility.HtmlDecode(page.Html), @"__doPostBack\('([^']*\$" + target + "|" + target + ")'");
            string uniqueTarget = postBack.Success ? postBack.Groups[1].Value : target;
            fields.RemoveAll(f => f.Key == "__EVENTTARGET" || f.Key == "__EVENTARGUMENT");
            fields.Add(new KeyValuePair<string, string>("__EVENTTARGET", uniqueTarget));
            fields.Add(new KeyValuePair<string, string>("__EVENTARGUMENT", argument));
            string action = WebUtility.HtmlDecode(Attr(Regex.Match(page.Html, @"<form\b[^>]*>").Value, "action") ?? "");
            var r = await site.Http.PostAsync(new Uri(new Uri(page.Url), action), new FormUrlEncodedContent(fields));
            return new Page { Url = r.RequestMessage.RequestUri.ToString(), Html = await r.Content.ReadAsStringAsync() };
        }

        static string Attr(string tag, string name)
        {
            Match m = Regex.Match(tag, @"\b" + name + "=\"([^\"]*)\"", RegexOptions.IgnoreCase);
            return m.Success ? WebUtility.HtmlDecode(m.Groups[1].Value) : null;
        }
    }
}
