/*
 * Drives the Tools pages of the running site as a logged-in admin and checks each outcome in the
 * database, in files under the web root, or in the page read back. The Site is created only at the
 * first Open, which logs in; a test sets site to null when it needs a new login, such as after a
 * restart or to read saved settings through a fresh session. Post always sends the whole form as a
 * browser would, with the given changes replacing fields whose names end in the given ids. The
 * tests that change rows or files put them back in a finally block, by deleting the rows they
 * added or rewriting the bytes read before.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

namespace ActivationServer.Tests
{
    /// <summary>The Tools tab: import, log file, restart, shop articles, company data and the server's own licence,
    /// e-mail and security settings, grid columns, project configuration.</summary>
    public class ToolsTests : IDisposable
    {
        const string Password = "Tools-pw-1";
        /// <summary>
        /// xUnit builds a new instance for each test, so each test starts with the "admin" user
        /// freshly inserted (the TestUser constructor deletes any row of that name first) and
        /// Dispose removes it.
        /// </summary>
        readonly TestUser user = new TestUser("admin", Password);
        /// <summary>
        /// Null until the first Open; setting it back to null makes the next Open log in again with
        /// a new cookie container.
        /// </summary>
        Site site;

        public void Dispose()
        {
            user.Dispose();
        }

        /// <summary>
        /// Logs in lazily on first use, so every test reaches its pages through one session unless
        /// it drops site.
        /// </summary>
        async Task<WebPage> Open(string path)
        {
            if (site == null)
                site = await Web.LoggedIn("admin", Password);
            return await Web.Get(site, path);
        }

        /// <summary>
        /// The changes are name/value pairs in turn; whole: true also sends text fields, text areas
        /// and ticked boxes, so fields not named keep the values the page shows.
        /// </summary>
        Task<WebPage> Post(WebPage page, params string[] changes)
        {
            return Web.Post(site, page, Web.Values(changes), whole: true);
        }

        /// <summary>The value of the text field (or text area) whose server id is id.</summary>
        static string Value(string html, string id)
        {
            // Group 1 is the tag name and group 2 the text after the tag up to the next '<'; an id
            // with a prefix ending in '_' matches too, so "x_tbSender" is found for tbSender. With
            // no match every group is empty and the answer is "".
            Match m = Regex.Match(html, "<(input|textarea)[^>]*id=\"(?:[^\"]*_)?" + id + "\"[^>]*>([^<]*)");
            // A text area's value is its content with the leading line break trimmed; an input's
            // value is taken from the value attribute of the matched tag.
            return WebUtility.HtmlDecode(m.Groups[1].Value == "textarea" ? m.Groups[2].Value.TrimStart('\r', '\n') : Regex.Match(m.Value, "value=\"([^\"]*)\"").Groups[1].Value);
        }

        /// <summary>The selected value of the list whose server id is id.</summary>
        static string Selected(string html, string id)
        {
            // The lazy match stops at the first closing tag, so only the options of this list are
            // searched.
            string list = Regex.Match(html, "<select[^>]*id=\"(?:[^\"]*_)?" + id + "\"[\\s\\S]*?</select>").Value;
            // Finds the option only when selected comes before value in the tag; with no option
            // marked the answer is "".
            return Regex.Match(list, "selected=\"selected\" value=\"([^\"]*)\"").Groups[1].Value;
        }

        [Fact]
        public async Task ImportAddsTheKeysOfAFileAndRefusesAMalformedOne()
        {
            // Every key gets k as its prefix, which the delete in finally matches with like.
            string k = Db.Unique("IK");
            try
            {
                var page = await Open("Import.aspx");
                // The file has two rows with MaxTries 3 and 4, so the sum checked next is 7; it
                // goes as upload.csv in a multipart post.
                page = await Web.Post(site, page, Web.Values("ddlProjects", "DemoProject", "hfBtnAction", "start"), whole: true, fileField: "uploadCSV", fileText: "Entrykey;MaxTries\r\n" + k + "1;3\r\n" + k + "2;4\r\n");
                Assert.Contains("2 keys imported.", page.Html);
                Assert.Equal(7, Convert.ToInt32(Db.Scalar("select sum(MaxTries) from tblWASActivation where Projectname = 'DemoProject' and Entrykey like '" + k + "%'")));

                // The header names one column but the row has five values; the count staying at 2
                // shows nothing of the failed file was added.
                page = await Web.Post(site, page, Web.Values("ddlProjects", "DemoProject", "hfBtnAction", "start"), whole: true, fileField: "uploadCSV", fileText: "Entrykey\r\n" + k + "3;1;2;3;4\r\n");
                Assert.Contains("The import failed", page.Html);
                Assert.DoesNotContain("keys imported.", page.Html);
                Assert.Equal(2, Convert.ToInt32(Db.Scalar("select count(*) from tblWASActivation where Entrykey like '" + k + "%'")));

                // a Projectname column of the file is ignored; the values after it stay on their own fields
                page = await Web.Post(site, page, Web.Values("ddlProjects", "DemoProject", "hfBtnAction", "start"), whole: true, fileField: "uploadCSV", fileText: "Projectname;Entrykey;MaxTries\r\nOtherProject;" + k + "5;6\r\n");
                // The row of OtherProject is stored under DemoProject, the project chosen in the
                // list, with MaxTries 6.
                Assert.Contains("1 keys imported.", page.Html);
                Assert.Equal(6, Convert.ToInt32(Db.Scalar("select MaxTries from tblWASActivation where Projectname = 'DemoProject' and Entrykey = '" + k + "5'")));
            }
            finally { Db.Scalar("delete from tblWASActivation where Entrykey like '" + k + "%'"); }
        }

        [Fact]
        public async Task LogFileDownloads()
        {
            await Open("Tools.aspx");
            var tools = await Open("Tools.aspx");
            // Read straight from the HttpClient, because the test needs the response headers to
            // see the file name of the download.
            var response = await site.Get("Tools.aspx?action=logfile");
            Assert.Contains("ActivationServer.log", response.Content.Headers.ContentDisposition.ToString());
            Assert.Contains("Tools.aspx", await response.Content.ReadAsStringAsync());
            // the page's script asks for the cleanup once the download has started: the copy is gone
            Assert.Contains("asField(\"hfAction\").value = \"cleanup\"", tools.Html);
            await Post(tools, "hfAction", "cleanup");
            // After the cleanup post, the copy made for the download no longer exists under web.
            Assert.False(File.Exists(Path.Combine(Web.Root, "web", "lpwslfdwn.txt")));
        }

        [Fact]
        public async Task RestartLoadsANewShopWhoseArticleIsCreatedAndEdited()
        {
            string shop = Db.Unique("Shop"), article = Db.Unique("SA");
            // The new shop's id is kept to choose it in the list and to delete it and its articles
            // afterwards.
            int idShop = Db.Insert("insert into tblShop (Name, Description, Active) values ('" + shop + "', '" + shop + "', 1)");
            try
            {
                // the shops are read when the application starts
                Assert.Contains("Login.aspx", (await Post(await Open("RestartService.aspx"), "hfBtnAction", "restart")).Url);
                WebPage page = null;
                // Polls at most 60 times, 2 seconds apart (about two minutes), until the page
                // lists the new shop; requests that throw while the application is down are
                // ignored, and if no attempt succeeds the assertion below fails.
                for (int i = 0; i < 60 && (page == null || !page.Html.Contains(shop)); i++)
                {
                    await Task.Delay(2000);
                    // The restart ends the session, so each attempt logs in anew.
                    site = null;
                    try { page = await Open("ShopArticle.aspx"); } catch (Exception) { }
                }
                Assert.Contains(shop, page.Html);

                page = await ShopPage(idShop);
                Assert.Contains("shopId=" + idShop, page.Html);
                // Saves a new article whose ShopId is the text in article; the query below finds
                // it by that text and the shop.
                page = await Post(page, "tbShopID", article, "chkNetworkLicense", "on", "hfBtnAction", "save");
                string id = Db.Scalar("select idShopArticle from tblShopArticle where ShopId = '" + article + "' and idxShop = " + idShop)?.ToString();
                Assert.NotNull(id);

                page = await ShopPage(idShop);
                Assert.Contains(article, page.Html);
                // Posting the id into hfLoadId loads that article into the form, which the next
                // line checks.
                page = await Post(page, "hfLoadId", id);
                Assert.Equal(article, Value(page.Html, "tbShopID"));
                await Post(page, "tbDays", "30", "hfBtnAction", "save");
                Assert.Equal(30, Convert.ToInt32(Db.Scalar("select Days from tblShopArticle where idShopArticle = " + id)));
            }
            finally
            {
                // The articles are deleted before the shop they refer to.
                Db.Scalar("delete from tblShopArticle where idxShop = " + idShop);
                Db.Scalar("delete from tblShop where idShop = " + idShop);
            }
        }

        /// <summary>ShopArticle.aspx with the shop chosen (the first shop is chosen when the page opens).</summary>
        async Task<WebPage> ShopPage(int idShop)
        {
            var page = await Open("ShopArticle.aspx");
            // When the shop is not the selected option, the list's value is posted with
            // __EVENTTARGET set to its form name, the postback its change fires.
            return page.Html.Contains("<option selected=\"selected\" value=\"" + idShop + "\"") ? page
                : await Post(page, "ddlShops", idShop.ToString(), "__EVENTTARGET", Web.Name(page.Html, "ddlShops"));
        }

        [Fact]
        public async Task CompanyDataIsSaved()
        {
            // old is null when the table has no row; finally then deletes the row the test created
            // instead of renaming it.
            string name = Db.Unique("Company"), old = Db.Scalar("select max(CompanyName) from tblCompanyInformation") as string;
            try
            {
                var page = await Post(await Open("CompanyInformationView.aspx"), "tbCompanyName", name, "hfBtnAction", "save");
                Assert.Contains("Company information successfully saved.", page.Html);
                Assert.Equal(name, Value((await Open("CompanyInformationView.aspx")).Html, "tbCompanyName"));
            }
            finally
            {
                // Puts the old name back into every row through the parameter @n.
                Db.Scalar(old == null ? "delete from tblCompanyInformation" : "update tblCompanyInformation set CompanyName = @n", "@n", old);
            }
        }

        [Fact]
        public async Task LicenceKeyEnteredIsRefused()
        {
            var page = await Open("CompanyInformationView.aspx");
            Assert.Contains("Not activated", page.Html);
            // The form name of the image button; an image click is posted as its .x and .y
            // coordinates, as a browser sends it.
            string button = Web.Name(page.Html, "imgbtnApplyKey");
            // Enter in the key box clicks the apply button (never the logo's upload or delete)
            Assert.Matches("tbApplyKey\"[^>]*onkeypress=\"[^\"]*imgbtnApplyKey[^\"]*\\.click\\(\\)", page.Html);
            page = await Post(page, "tbCompanyName", "Test company", "tbApplyKey", "AAAA-BBBB-CCCC-DDDD", button + ".x", "3", button + ".y", "4");
            // The result label must start with "Error:" followed by a number.
            Assert.Matches("id=\"[^\"]*lblApplyKeyResult\"[^>]*>Error: \\d+", page.Html);
            Assert.Contains("Not activated", page.Html);
        }

        [Fact]
        public async Task EmailSettingsAreSavedAndReadBack()
        {
            string file = Path.Combine(Web.Root, "web", "pagecontent", "EmailSettings.xml"), sender = Db.Unique("as") + "@example.com";
            // The file's bytes before the test, written back in finally.
            byte[] before = File.ReadAllBytes(file);
            try
            {
                var page = await Open("EmailSettings.aspx");
                page = await Post(page, "tbSender", sender, "tbAccount", "mailer", "tbPassword", "mail-pw-1", "tbRepetition", "mail-pw-1", "hfBtnAction", "save");
                Assert.Contains("The e-mail settings have been saved.", page.Html);
                // Logs in again so the page is read through a new session.
                site = null;
                page = await Open("EmailSettings.aspx");
                Assert.Equal(sender, Value(page.Html, "tbSender"));
                Assert.Equal("mailer", Value(page.Html, "tbAccount"));
                Assert.Equal("2525", Value(page.Html, "tbPort"));
                // the page never holds the password, and a save with its boxes left empty keeps it
                Assert.DoesNotContain("mail-pw-1", page.Html);
                // Both password boxes are sent empty here; the file must still hold the password
                // saved before.
                page = await Post(page, "hfBtnAction", "save");
                Assert.Contains("The e-mail settings have been saved.", page.Html);
                Assert.Contains("<SMTPPassword>mail-pw-1</SMTPPassword>", File.ReadAllText(file));
                // a port that is no number is refused, and nothing is saved
                page = await Post(page, "tbPort", "25x", "tbSender", "other@example.com", "hfBtnAction", "save");
                Assert.DoesNotContain("The e-mail settings have been saved.", page.Html);
                Assert.Contains(sender, File.ReadAllText(file));
            }
            finally { File.WriteAllBytes(file, before); }
        }

        [Fact]
        public async Task SecuritySettingsAreSavedAndReadBack()
        {
            string dir = Path.Combine(Web.Root, "web", "pagecontent");
            // Maps each file to its bytes, or to null when it does not exist yet; finally deletes
            // the files that were absent and rewrites the others.
            var files = new[] { "SecuritySettings.xml", "KeyGenerator.xml", "SendCustomerInfo.xml" }.Select(f => Path.Combine(dir, f))
                .ToDictionary(f => f, f => File.Exists(f) ? File.ReadAllBytes(f) : null);
            try
            {
                // The addresses are posted separated by a comma and read back separated by a
                // semicolon.
                var page = await Post(await Open("SecuritySettings.aspx"), "tbIPAdresses", "10.1.2.3, 10.1.2.4", "chkKeyGeneratorLimitation", "on",
                    "tbKeyGeneratorInterval", "5", "tbKeyGeneratorRequests", "7", "ddlKeyGeneratorIntervalType", "2", "hfBtnAction", "save");
                Assert.Contains("The security settings have been saved.", page.Html);
                site = null;
                page = await Open("SecuritySettings.aspx");
                Assert.Equal("10.1.2.3;10.1.2.4", Value(page.Html, "tbIPAdresses"));
                Assert.Equal("7", Value(page.Html, "tbKeyGeneratorRequests"));
                Assert.Matches("<option selected=\"selected\" value=\"2\">", page.Html);
            }
            finally
            {
                foreach (var f in files)
                    if (f.Value == null) File.Delete(f.Key); else File.WriteAllBytes(f.Key, f.Value);
            }
        }

        [Fact]
        public async Task HiddenGridColumnStaysHidden()
        {
            string key = Db.Unique("DK");
            // The row has a value in ExternalGroup, so that column has something to show in the
            // report.
            Db.Scalar("insert into tblWASActivation (Projectname, ModuleID, Keytype, Entrykey, ExternalGroup, Created) values ('DemoProject', '', 3, '" + key + "', 'grp', now())");
            try
            {
                Assert.Contains("External group", (await Open("Report.aspx?openreport=activation")).Html);
                await Open("UserSettings.aspx?idUser=" + user.Id);
                var page = await Open("DisplayFields.aspx?idUser=" + user.Id);
                // the boxes posted are those ticked; the others are left out, as a browser leaves out unticked boxes
                page = await Web.Post(site, page, new Dictionary<string, string> { { "chkEntrykey", "on" }, { "chkProjectnameAct", "on" }, { "hfBtnAction", "save" } });
                Assert.Equal("39;85", Db.Scalar("select DisplayFieldsWASActivation from tblUser where idUser = " + user.Id));

                // Logs in again so the report is built with the saved column choice.
                site = null;
                string html = (await Open("Report.aspx?openreport=activation")).Html;
                Assert.Contains(key, html);
                Assert.DoesNotContain("External group", html);
            }
            finally { Db.Scalar("delete from tblWASActivation where Entrykey = '" + key + "'"); }
        }

        [Fact]
        public async Task ProjectSettingIsSaved()
        {
            string file = Path.Combine(Web.Root, "web", "pconfig", "DemoProject.config");
            // The file's bytes are written back in finally, after the old values have been posted
            // again.
            byte[] before = File.ReadAllBytes(file);
            var page = await Open("ProjectConfig.aspx");
            // The new value is the old one plus 7, so 15 becomes 22 and always differs from the
            // old one.
            string old = Value(page.Html, "tbTicketValidMinutes"), changed = (int.Parse(old) + 7).ToString();
            string mapping = Selected(page.Html, "ddlCustomerInfoMapping");
            try
            {
                page = await Post(page, "tbTicketValidMinutes", changed, "ddlCustomerInfoMapping", "1", "hfBtnAction", "save");
                Assert.Contains("The project configuration has been saved.", page.Html);
                Assert.Contains("<TicketValidMinutes>" + changed + "</TicketValidMinutes>", File.ReadAllText(file));
                // the mapping is stored as the word that reading the file takes ("first" is 1)
                Assert.Contains("<CustomerInfoMapping>first</CustomerInfoMapping>", File.ReadAllText(file));
                Assert.Equal(changed, Value((await Open("ProjectConfig.aspx")).Html, "tbTicketValidMinutes"));
            }
            finally
            {
                // Restores the old minutes and mapping through the page before the file is
                // rewritten from its saved bytes.
                await Post(await Open("ProjectConfig.aspx"), "tbTicketValidMinutes", old, "ddlCustomerInfoMapping", mapping, "hfBtnAction", "save");
                File.WriteAllBytes(file, before);
            }
        }
    }
}
