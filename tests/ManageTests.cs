/*
 * Drives the Manage pages over HTTP as a logged-in "admin" and checks the rows the pages leave in
 * the database. xUnit builds a new instance for each test, so each test gets a fresh tag from the
 * clock and its own TestUser with a known password, whose grid row count the constructor sets to 2
 * so paging can be seen with three rows. Tests insert the rows they need through Db, name them
 * with the tag so that searches and cleanup find only them, and delete them in finally blocks,
 * children before parents (DropKeyAndRequests, DropLicenceFiles). Check asks the SOAP ChkLic what
 * a client program would get for a key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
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
        /// <summary>
        /// Used both to create the admin user and for every Web.LoggedIn call.
        /// </summary>
        const string Password = "Manage-Test-1";
        /// <summary>
        /// The leading hex digits of the tick count change slowly, so they are cut off and the
        /// fast-changing rest makes the tag.
        /// </summary>
        readonly string tag = "MT" + DateTime.Now.Ticks.ToString("x").Substring(6);

        readonly TestUser admin = new TestUser("admin", Password);

        public ManageTests()
        {
            // Two rows per page means three matching customers spread over two pages, which the
            // paging test relies on.
            Db.Scalar("update tblUser set GridRowCount = 2, Created = getdate() where idUser = @p0", "@p0", admin.Id);
        }

        public void Dispose()
        {
            admin.Dispose();
        }

        [Fact]
        public async Task TheKeyGridIsSearchedAndGivenAsExcelReport()
        {
            int id = Db.Insert("insert into tblWASActivation (Projectname, ModuleID, Entrykey, Keytype, Created) values ('DemoProject', 'DEMO01', @p0, 2, getdate())", "@p0", tag + "-XLS");
            // A key of another project and module, which the module searches below must leave out.
            int other = Db.Insert("insert into tblWASActivation (Projectname, ModuleID, Entrykey, Keytype, Created) values ('SampleProject', 'SMP01', @p0, 2, getdate())", "@p0", tag + "-SMP");
            try
            {
                var site = await Web.LoggedIn("admin", Password);
                // The report is asked for from the page the search answered, with the same key in
                // the box.
                var page = await Web.Post(site, await Web.Get(site, "ManageActivations.aspx?showgrid=activations"), Web.Values("tbEntrykey", tag + "-XLS", "hfBtnAction", "search"), whole: true);
                var response = await Web.Submit(site, page, Web.Values("tbEntrykey", tag + "-XLS", "hfBtnAction", "report"), whole: true);
                // The answer body is read as an .xlsx workbook, opened read-only from memory.
                using (var xlsx = DocumentFormat.OpenXml.Packaging.SpreadsheetDocument.Open(new System.IO.MemoryStream(await response.Content.ReadAsByteArrayAsync()), false))
                {
                    var sheet = System.Linq.Enumerable.First(xlsx.WorkbookPart.WorksheetParts).Worksheet;
                    Assert.Contains(tag + "-XLS", sheet.InnerText);
                    // the last row holds the key; the captions above it have one cell for each of its cells
                    var rows = sheet.Descendants<DocumentFormat.OpenXml.Spreadsheet.Row>().ToArray();
                    // If the caption row and the data row differ in cell count, captions and
                    // values are shifted against each other.
                    Assert.Equal(rows[rows.Length - 2].ChildElements.Count, rows[rows.Length - 1].ChildElements.Count);
                }
                // "SMP" stands for the modules SMP01 and SMP02; the key box still narrows the result
                var modules = await Web.Post(site, page, Web.Values("tbEntrykey", tag + "-XLS", "ddlSearchField", "ModuleID", "ddlSearchCondition", "=", "tbSearchvalue", "SMP", "hfBtnAction", "search"), whole: true);
                // The "\D" after the id keeps, for example, id 12 from matching the link of id
                // 123.
                Assert.DoesNotMatch("BrimeVikRF_idWASActivation=" + other + "\\D", modules.Html);
                var notModules = await Web.Post(site, page, Web.Values("tbEntrykey", tag + "-SMP", "ddlSearchField", "ModuleID", "ddlSearchCondition", "<>", "tbSearchvalue", "SMP", "hfBtnAction", "search"), whole: true);
                // Here the key box names the SMP key itself, so only the "<> SMP" condition can
                // drop it.
                Assert.DoesNotMatch("BrimeVikRF_idWASActivation=" + other + "\\D", notModules.Html);
                // "not equal" to yesterday finds today's key
                string yesterday = DateTime.Today.AddDays(-1).ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                var otherDay = await Web.Post(site, page, Web.Values("tbEntrykey", tag + "-XLS", "ddlSearchField", "Created", "ddlSearchCondition", "<>", "tbCalendarvalue", yesterday, "hfBtnAction", "search"), whole: true);
                // Today's key must appear, since it was created today and so differs from
                // yesterday.
                Assert.Matches("BrimeVikRF_idWASActivation=" + id + "\\D", otherDay.Html);
            }
            finally { Db.Scalar("delete from tblWASActivation where idWASActivation in (@p0, @p1)", "@p0", id, "@p1", other); }
        }

        [Fact]
        public async Task RequestsAreSearchedAndOneIsOpened()
        {
            int id = Db.Insert("insert into tblWASRequest (Projectname, TheKey, Customername, RequestTime, Requesttype, Result) values ('DemoProject', @p0, 'Req Customer', getdate(), 1, 1)", "@p0", tag + "-REQ");
            try
            {
                var site = await Web.LoggedIn("admin", Password);
                var page = await Web.Get(site, "ManageActivations.aspx?showgrid=requests");
                var found = await Web.Post(site, page, Web.Values("tbEntrykey", tag + "-REQ", "hfBtnAction", "search"), whole: true);
                // The search must list the request's link with its id.
                Assert.Contains("BrimeVikRF_idWASRequest=" + id, found.Html);
                var request = await Web.Get(site, "EditActivationRequest.aspx?BrimeVikRF_idWASRequest=" + id);
                // Opening the request shows its stored customer name.
                Assert.Contains("Req Customer", request.Html);
            }
            finally { Db.Scalar("delete from tblWASRequest where idWASRequest = @p0", "@p0", id); }
        }

        [Fact]
        public async Task ALockedKeyIsRefusedByTheCheck()
        {
            // a licence key (key type 3) as the check of a client program asks for it
            int id = Db.Insert("insert into tblWASActivation (Projectname, ModuleID, Keytype, Entrykey, IsLocked, Tries, MaxTries, Created) values ('DemoProject', '', 3, @p0, 0, 0, 5, getdate())", "@p0", tag + "-KEY");
            try
            {
                var site = await Web.LoggedIn("admin", Password);
                var list = await Web.Post(site, await Web.Get(site, "ManageActivations.aspx?showgrid=activations"), Web.Values("tbEntrykey", tag + "-KEY", "hfBtnAction", "search"), whole: true);
                Assert.Contains("BrimeVikRF_idWASActivation=" + id, list.Html);
                // The answer before locking, so the test can show that the lock changed it.
                string before = await Check(tag + "-KEY");
                var key = await Web.Get(site, "EditKey.aspx?BrimeVikRF_idWASActivation=" + id);
                // Checking chkIsLocked and saving must set IsLocked on the row.
                await Web.Post(site, key, Web.Values("chkIsLocked", "on", "hfBtnAction", "save"), whole: true);
                Assert.True(Convert.ToBoolean(Db.Scalar("select IsLocked from tblWASActivation where idWASActivation = @p0", "@p0", id)));
                string after = await Check(tag + "-KEY");
                // After the lock the check answers the numeric value of ASKeyLocked.
                Assert.Equal(((int)DraleLia.TASResult.ASKeyLocked).ToString(), after);
                Assert.NotEqual(after, before);
            }
            finally { DropKeyAndRequests(id, tag + "-KEY"); }
        }

        [Fact]
        public async Task ALicenceFileIsCopiedToAnotherKey()
        {
            // A source licence file: key, value set, link and one group with one part and one
            // value.
            var (set, act) = LicenceFile(tag + "-SRC");
            int target = Db.Insert("insert into tblWASActivation (Projectname, Entrykey, Created) values ('DemoProject', @p0, getdate())", "@p0", tag + "-DST");
            try
            {
                var site = await Web.LoggedIn("admin", Password);
                var view = await Web.Get(site, "LicenseView.aspx?BrimeVikRF_idLicValueSet=" + set);
                var copied = await Web.Post(site, view, Web.Values("tbCopyLicenseKey", tag + "-DST", "hfBtnAction", "copy"), whole: true);
                // The newest set linked to the target key is the copy; max over no rows gives
                // DBNull, which means nothing was copied.
                object copy = Db.Scalar("select max(idxLicValueSet) from tblLVSActivation where idxWASActivation = @p0", "@p0", target);
                Assert.NotEqual(DBNull.Value, copy);
                // After copying, the page moves on to the copy's view.
                Assert.Contains("BrimeVikRF_idLicValueSet=" + copy, copied.Url);
                // The copy has the source's single group.
                Assert.Equal(1, Convert.ToInt32(Db.Scalar("select count(*) from tblLicValueGroup where idxLicValueSet = @p0", "@p0", copy)));
            }
            finally { DropLicenceFiles(act, target); }
        }

        [Fact]
        public async Task AConfigurationItemIsAddedOnce()
        {
            var (set, act) = LicenceFile(tag + "-CFG");
            try
            {
                var site = await Web.LoggedIn("admin", Password);
                var view = await Web.Get(site, "ExpertLicenseView.aspx?BrimeVikRF_idLicValueSet=" + set);
                const string items = "select count(*) from tblLicValuePart P join tblLicValueGroup G on P.idxLicValueGroup = G.idLicValueGroup " +
                    "where G.idxLicValueSet = @p0 and P.Partname = 'Seats'";
                // btnNewConfigurationItem is posted with no value, as the button that was clicked.
                var added = await Web.Post(site, view, Web.Values("tbNewConfigurationItem", "Seats", "btnNewConfigurationItem", null), whole: true);
                Assert.Equal(1, Convert.ToInt32(Db.Scalar(items, "@p0", set)));
                Assert.Contains(">Seats<", added.Html);
                var again = await Web.Post(site, added, Web.Values("tbNewConfigurationItem", "Seats", "btnNewConfigurationItem", null), whole: true);
                // Adding the same item again shows a non-empty error label.
                Assert.Matches("lblError\"[^>]*>[^<]+<", again.Html);
                // The second attempt added no second "Seats" part.
                Assert.Equal(1, Convert.ToInt32(Db.Scalar(items, "@p0", set)));
            }
            finally { DropLicenceFiles(act); }
        }

        [Fact]
        public async Task ACustomerIsCreatedEditedAndDeleted()
        {
            var site = await Web.LoggedIn("admin", Password);
            var form = await Web.Get(site, "ManageCustomer.aspx?Mode=1&option=new&origin=mc");
            var created = await Web.Post(site, form, Web.Values("tbCompanyname", tag + " GmbH", "tbCity", "Siegburg", "hfBtnAction", "save"), whole: true);
            // Found by its tagged name; null if the save stored nothing.
            object id = Db.Scalar("select idCustomerInfo from tblCustomerInfo where CompanyName = @p0", "@p0", tag + " GmbH");
            Assert.NotNull(id);
            try
            {
                // saved again on the same page, the new customer takes the change
                await Web.Post(site, created, Web.Values("tbCity", "Bonn", "hfBtnAction", "save"), whole: true);
                Assert.Equal("Bonn", Db.Scalar("select City from tblCustomerInfo where idCustomerInfo = @p0", "@p0", id));
                // a valid e-mail address does not make up for the missing company name
                await Web.Post(site, created, Web.Values("tbCompanyname", "", "tbEmail", "info@example.com", "hfBtnAction", "save"), whole: true);
                // The save without a company name was refused, so the name stays.
                Assert.Equal(tag + " GmbH", Db.Scalar("select CompanyName from tblCustomerInfo where idCustomerInfo = @p0", "@p0", id));
                var edit = await Web.Get(site, "ManageCustomer.aspx?Mode=1&BrimeVikRF_idCustomerInfo=" + id);
                Assert.Contains("Bonn", edit.Html);
                await Web.Post(site, edit, Web.Values("tbCity", "Koeln", "hfBtnAction", "save"), whole: true);
                Assert.Equal("Koeln", Db.Scalar("select City from tblCustomerInfo where idCustomerInfo = @p0", "@p0", id));
                // the page only asks; the delete itself is the server's, on the posted hfDoDelete
                edit = await Web.Get(site, "ManageCustomer.aspx?Mode=1&BrimeVikRF_idCustomerInfo=" + id);
                // Posting hfDoDelete with "cust" is what deletes the customer.
                var gone = await Web.Post(site, edit, Web.Values("hfDoDelete", "cust"), whole: true);
                // ExecuteScalar answers null when the select finds no row.
                Assert.Null(Db.Scalar("select idCustomerInfo from tblCustomerInfo where idCustomerInfo = @p0", "@p0", id));
                // After the delete the browser lands on the customer list.
                Assert.Contains("ManageCustomers.aspx", gone.Url);
            }
            finally { Db.Scalar("delete from tblCustomerInfo where CompanyName like @p0", "@p0", tag + "%"); }
        }

        [Fact]
        public async Task CustomersAreSearchedSortedAndPaged()
        {
            // Inserted out of order, so a sorted list cannot just follow insertion order.
            foreach (string n in new[] { "B", "A", "C" })
                Db.Scalar("insert into tblCustomerInfo (CompanyName, AddressType, Created) values (@p0, 1, getdate())", "@p0", tag + " " + n);
            // AddressType 2 marks a reseller, which this list of customers must not show.
            Db.Scalar("insert into tblCustomerInfo (CompanyName, AddressType, Created) values (@p0, 2, getdate())", "@p0", tag + " Reseller");
            try
            {
                var site = await Web.LoggedIn("admin", Password);
                var list = await Web.Post(site, await Web.Get(site, "ManageCustomers.aspx?Mode=1"), Web.Values("tbSearch", tag, "hfBtnAction", "search"), whole: true);
                // The search shows only two of the three matches, since the grid holds two rows a
                // page.
                Assert.Equal(new[] { "A", "B" }, Names(list.Html));
                // Sort and page changes are posted as grid events with an argument, as a click in
                // the grid would send them.
                var sorted = await Web.Post(site, list, null, true, "gvManageCustomers", "Sort$CompanyName");
                var second = await Web.Post(site, sorted, null, true, "gvManageCustomers", "Page$2");
                Assert.Equal(2, Names(sorted.Html).Length);
                Assert.Single(Names(second.Html));
                string order = string.Concat(Names(sorted.Html).Concat(Names(second.Html)));
                // Either sort direction is accepted, as long as all three come back in order
                // across the two pages.
                Assert.True(order == "ABC" || order == "CBA", order);
                Assert.DoesNotContain(tag + " Reseller", sorted.Html + second.Html);
            }
            finally { Db.Scalar("delete from tblCustomerInfo where CompanyName like @p0", "@p0", tag + "%"); }
        }

        [Fact]
        public async Task AUserGetsOnlyThePagesItsRightsAllow()
        {
            var site = await Web.LoggedIn("admin", Password);
            // under the basic licence no new user may be made
            var refused = await Web.Get(site, "ManageUser.aspx?option=new");
            // Asking for a new user sends the browser back to the user list.
            Assert.Contains("ManageUsers.aspx", refused.Url);
            object id = admin.Id;
            var user = await Web.Get(site, "ManageUser.aspx?BrimeVikRF_idUser=" + id);
            // The admin and tools boxes are posted empty (unchecked), and only view and modify
            // stays checked.
            await Web.Post(site, user, Web.Values("chkAdminUser", null, "chkCanTools", null, "chkViewAndModify", "on", "hfBtnAction", "save"), whole: true);
            Assert.False(Convert.ToBoolean(Db.Scalar("select IsAdministrator from tblUser where idUser = @p0", "@p0", id)));

            // A fresh login, so the reduced rights of the changed user apply.
            var restricted = await Web.LoggedIn("admin", Password);
            Assert.Contains("access=denied", (await Web.Get(restricted, "ManageUsers.aspx")).Url);
            Assert.DoesNotContain("access=denied", (await Web.Get(restricted, "ManageCustomers.aspx")).Url);
        }

        [Fact]
        public async Task ACustomerListsItsKeysAndLicenceFileAndAKeyIsUnlinked()
        {
            int customer = Db.Insert("insert into tblCustomerInfo (CompanyName, AddressType, Created) values (@p0, 1, getdate())", "@p0", tag + " Keys");
            var (set, first) = LicenceFile(tag + "-K1");
            int second = Db.Insert("insert into tblWASActivation (Projectname, Entrykey, Created) values ('DemoProject', @p0, getdate())", "@p0", tag + "-K2");
            int reseller = Db.Insert("insert into tblCustomerInfo (CompanyName, AddressType, Created) values (@p0, 2, getdate())", "@p0", tag + " Reseller");
            // The second key is linked to both the customer and the reseller, so unlinking it from
            // one must leave the other link.
            Db.Scalar("insert into tblCustomerInfoWASActivation (idxCustomerInfo, idxWASActivation) values (@p0, @p1), (@p0, @p2), (@p3, @p2)", "@p0", customer, "@p1", first, "@p2", second, "@p3", reseller);
            try
            {
                var site = await Web.LoggedIn("admin", Password);
                var page = await Web.Get(site, "ManageCustomer.aspx?Mode=1&BrimeVikRF_idCustomerInfo=" + customer);
                Assert.DoesNotContain("An unexpected error occurred", page.Html);
                Assert.Contains(tag + "-K1", page.Html);
                Assert.Contains(tag + "-K2", page.Html);
                Assert.Contains("BrimeVikRF_idLicValueSet=" + set, page.Html);
                // the key's delete icon: the page asks, the confirmed postback unlinks
                var ask = await Web.Get(site, "ManageCustomer.aspx?action=del&Mode=1&BrimeVikRF_idWASActivation=" + second + "&BrimeVikRF_idCustomerInfo=" + customer + "&PI=0");
                // The hidden question field found under the name hfDelQ names the key about to be
                // unlinked.
                Assert.Contains(tag + "-K2", Site.HiddenField(ask.Html, Web.Name(ask.Html, "hfDelQ")));
                await Web.Post(site, ask, Web.Values("hfDoDelete", "key"), whole: true);
                // Only the first key is still linked to the customer.
                Assert.Equal(first.ToString(), Db.Scalar("select group_concat(idxWASActivation) from tblCustomerInfoWASActivation where idxCustomerInfo = @p0", "@p0", customer).ToString());
                // the key stays linked to its reseller
                Assert.Equal(second.ToString(), Db.Scalar("select group_concat(idxWASActivation) from tblCustomerInfoWASActivation where idxCustomerInfo = @p0", "@p0", reseller).ToString());
            }
            finally
            {
                // Links go first, then customers, then the keys with any licence files; the second
                // key has no set, so only its key row is deleted.
                Db.Scalar("delete from tblCustomerInfoWASActivation where idxCustomerInfo in (@p0, @p1)", "@p0", customer, "@p1", reseller);
                Db.Scalar("delete from tblCustomerInfo where idCustomerInfo in (@p0, @p1)", "@p0", customer, "@p1", reseller);
                DropLicenceFiles(first, second);
            }
        }

        [Fact]
        public async Task TheKeyEditorMovesTheCustomerLinkAndClearsIt()
        {
            int a = Db.Insert("insert into tblCustomerInfo (CompanyName, AddressType, Created) values (@p0, 1, getdate())", "@p0", tag + " A");
            int b = Db.Insert("insert into tblCustomerInfo (CompanyName, AddressType, Created) values (@p0, 1, getdate())", "@p0", tag + " B");
            int key = Db.Insert("insert into tblWASActivation (Projectname, ModuleID, Entrykey, Keytype, Created) values ('DemoProject', 'DEMO01', @p0, 2, getdate())", "@p0", tag + "-EK");
            Db.Scalar("insert into tblCustomerInfoWASActivation (idxCustomerInfo, idxWASActivation) values (@p0, @p1)", "@p0", a, "@p1", key);
            const string links = "select group_concat(idxCustomerInfo) from tblCustomerInfoWASActivation where idxWASActivation = @p0";
            try
            {
                var site = await Web.LoggedIn("admin", Password);
                var page = await Web.Get(site, "EditKey.aspx?BrimeVikRF_idWASActivation=" + key);
                // Posting another customer's id in hfCustomerResult and saving replaces the link
                // to the first customer.
                page = await Web.Post(site, page, Web.Values("hfCustomerResult", b.ToString(), "hfBtnAction", "save"), whole: true);
                Assert.Equal(b.ToString(), Db.Scalar(links, "@p0", key).ToString());
                page = await Web.Get(site, "EditKey.aspx?BrimeVikRF_idWASActivation=" + key);
                // An image button is posted as its name with click coordinates; the values
                // themselves do not matter.
                string clear = Web.Name(page.Html, "imgbtnClearCustomer");
                await Web.Post(site, page, Web.Values(clear + ".x", "3", clear + ".y", "4"), whole: true);
                // An aggregate over no rows still answers one row, holding NULL, so the cleared
                // link shows as DBNull.
                Assert.Equal(DBNull.Value, Db.Scalar(links, "@p0", key));
            }
            finally
            {
                // The link is removed before the customers and the key it refers to.
                Db.Scalar("delete from tblCustomerInfoWASActivation where idxWASActivation = @p0", "@p0", key);
                Db.Scalar("delete from tblCustomerInfo where CompanyName like @p0", "@p0", tag + "%");
                Db.Scalar("delete from tblWASActivation where idWASActivation = @p0", "@p0", key);
            }
        }

        [Fact]
        public async Task AUserAddedAfterLoginIsOpened()
        {
            var site = await Web.LoggedIn("admin", Password);
            Assert.Contains("ManageUsers", (await Web.Get(site, "ManageUsers.aspx")).Url);
            // Inserted after the login, so the page must find users that did not exist when the
            // session began.
            int id = Db.Insert("insert into tblUser (Username, Alias, IsActive, Language, DateFormat, Created) values (@p0, @p0, 1, 'english', 'MM/DD/YYYY', getdate())", "@p0", tag + "u");
            try
            {
                // site.Get answers the raw response, so the status code can be checked.
                var response = await site.Get("ManageUser.aspx?BrimeVikRF_idUser=" + id);
                Assert.Equal(System.Net.HttpStatusCode.OK, response.StatusCode);
                Assert.Contains(tag + "u", await response.Content.ReadAsStringAsync());
            }
            finally { Db.Scalar("delete from tblUser where idUser = @p0", "@p0", id); }
        }

        [Fact]
        public async Task ADeactivationWithATypedInstallationCodeReachesTheEngine()
        {
            // One try already used of five, for a module that a deactivation can take back.
            int key = Db.Insert("insert into tblWASActivation (Projectname, ModuleID, Entrykey, Keytype, Tries, MaxTries, Created) values ('DemoProject', 'DEMO01', @p0, 2, 1, 5, getdate())", "@p0", tag + "-DM");
            try
            {
                var site = await Web.LoggedIn("admin", Password);
                var page = await Web.Get(site, "DeactivateModule.aspx?idWasActivation=" + key);
                // The installation code is typed into the ddmbHF grid field in the form the page
                // reads, with a token.
                page = await Web.Post(site, page, Web.Values("hfIdWASActivation", key.ToString(), "tbToken", "1234", "ddmbHF", "#r_r#0#c_c#4#v_v#0A1B2C3D", "hfBtnAction", "save"), whole: true);
                // The page must not ask for an installation code, since one was given.
                Assert.DoesNotContain("at least one of the installation codes", page.Html);
                // The engine stored exactly one history entry for a request of type 5 on this key.
                Assert.Equal(1, Convert.ToInt32(Db.Scalar("select count(*) from tblHistory H join tblWASRequest R on R.idWASRequest = H.idxWASRequest " +
                    "where H.idxWASActivation = @p0 and R.Requesttype = 5", "@p0", key)));
            }
            finally { DropKeyAndRequests(key, tag + "-DM"); }
        }

        // ---- helpers ----

        // The check a client program makes: ChkLic of the SOAP service (HTTP POST binding), answered by WSWorker.ChkLic.
        static async Task<string> Check(string key)
        {
            // The HTTP POST binding takes the web method's parameters as form fields.
            var answer = await new Site().Http.PostAsync("LpWs.asmx/ChkLic", new FormUrlEncodedContent(new Dictionary<string, string> {
                { "projectname", "DemoProject" }, { "ctype", "83" }, { "entrykey", key }, { "sysid", "SYS-1" }, { "customer", "" }, { "email", "" }, { "version", "1.0" } }));
            // Takes the text of the answer's string element; if nothing matches, Groups[1].Value
            // is empty.
            return Regex.Match(await answer.Content.ReadAsStringAsync(), "<string[^>]*>([^<]*)</string>").Groups[1].Value;
        }

        /// <summary>The key and the requests made for it, with what the engine stored for them.</summary>
        static void DropKeyAndRequests(int id, string entrykey)
        {
            // Requests are found by entry key, so rows the engine stored for them are removed
            // before the requests and the key themselves.
            const string requests = "select idWASRequest from tblWASRequest where TheKey = @p0";
            // Table names come from this fixed list; only the key is a parameter.
            foreach (string table in new[] { "tblInstcode", "tblAnswer", "tblToAcknowledge", "tblHistory" })
                Db.Scalar("delete from " + table + " where idxWASRequest in (" + requests + ")", "@p0", entrykey);
            Db.Scalar("delete from tblWASRequest where TheKey = @p0", "@p0", entrykey);
            Db.Scalar("delete from tblWASActivation where idWASActivation = @p0", "@p0", id);
        }

        (int set, int act) LicenceFile(string key)
        {
            // Builds the chain one level at a time, each insert taking the id of the one before.
            int act = Db.Insert("insert into tblWASActivation (Projectname, Entrykey, Created) values ('DemoProject', @p0, getdate())", "@p0", key);
            int set = Db.Insert("insert into tblLicValueSet (LVSName, Sourcetype, Created) values ('file', 1, getdate())");
            Db.Scalar("insert into tblLVSActivation (idxLicValueSet, idxWASActivation, Created) values (@p0, @p1, getdate())", "@p0", set, "@p1", act);
            int group = Db.Insert("insert into tblLicValueGroup (idxLicValueSet, Grouptype, ModuleID, Created) values (@p0, 1, 'M1', getdate())", "@p0", set);
            int part = Db.Insert("insert into tblLicValuePart (idxLicValueGroup, Parttype, Created) values (@p0, 1, getdate())", "@p0", group);
            Db.Scalar("insert into tblLicValue (idxLicValuePart, LVToken, LVValue, isVisible, Created) values (@p0, 1, '5', 1, getdate())", "@p0", part);
            // Answers the set id, which the licence pages open, and the key id, which
            // DropLicenceFiles takes.
            return (set, act);
        }

        /// <summary>
        /// Deletes children before parents, following the links from each key to its sets.
        /// </summary>
        static void DropLicenceFiles(params int[] acts)
        {
            foreach (int act in acts)
            {
                // Every step finds its rows through tblLVSActivation, so those links are deleted
                // only after the sets, and the key last.
                const string sets = "select idxLicValueSet from tblLVSActivation where idxWASActivation = @p0";
                const string groups = "select idLicValueGroup from tblLicValueGroup where idxLicValueSet in (" + sets + ")";
                Db.Scalar("delete from tblLicValue where idxLicValuePart in (select idLicValuePart from tblLicValuePart where idxLicValueGroup in (" + groups + "))", "@p0", act);
                Db.Scalar("delete from tblLicValuePart where idxLicValueGroup in (" + groups + ")", "@p0", act);
                Db.Scalar("delete from tblLicValueGroup where idxLicValueSet in (" + sets + ")", "@p0", act);
                Db.Scalar("delete from tblLicValueSet where idLicValueSet in (" + sets + ")", "@p0", act);
                Db.Scalar("delete from tblLVSActivation where idxWASActivation = @p0", "@p0", act);
                Db.Scalar("delete from tblWASActivation where idWASActivation = @p0", "@p0", act);
            }
        }

        string[] Names(string html)
        {
            // Collects the letter of each tagged name that ends an element's text, e.g. "<tag> B<"
            // gives "B"; the reseller's name is never matched.
            return Regex.Matches(html, Regex.Escape(tag) + " ([A-C])<").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
        }
    }
}
