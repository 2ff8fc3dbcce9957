/*
 * Seeds two activation keys with requests and history, plus a customer and a licence file linked
 * to one key. It then checks that the Reports pages, the CSV export and the Excel download show
 * the expected key and leave out the other. The constructor builds the data through Key and
 * Request and records a delete statement in cleanup for each row it adds. Dispose replays those
 * statements in the order they were added, then removes the test user. Each test logs in over HTTP
 * and searches the returned HTML or file for the unique strings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using DocumentFormat.OpenXml.Packaging;
using Xunit;

namespace ActivationServer.Tests
{
    /// <summary>The Reports tab (Report.aspx, its CSV export through GenerateExport.aspx and its Excel report) on keys,
    /// requests, a customer and a licence file the test makes.</summary>
    public class ReportTests : IDisposable
    {
        /// <summary>
        /// Used both to create the test user and to log in as it in every test.
        /// </summary>
        const string Password = "Report-pw-1";
        /// <summary>
        /// Unique values, so a report row can be told apart from other data in the shared database
        /// by a plain substring search of the page.
        /// </summary>
        readonly string ok = Db.Unique("RK"), failed = Db.Unique("RF"), company = Db.Unique("0RC");
        /// <summary>
        /// Delete statements run by Dispose in insertion order, so dependent rows added earlier are
        /// removed before the rows they point to.
        /// </summary>
        readonly List<string> cleanup = new List<string>();
        /// <summary>
        /// Replaces any user named admin with an active one holding every right and this password,
        /// so Web.LoggedIn can log in; its Dispose deletes it.
        /// </summary>
        readonly TestUser user = new TestUser("admin", Password);

        public ReportTests()
        {
            // ok: last request successful, used twice, reactivated, moved; linked to a customer and a licence file.
            // failed: one licence check refused because the key is locked (3020).
            int keyOk = Key(ok), keyFailed = Key(failed);
            // Three requests for ok, with try numbers 2, 3 and 1 and the reactivation flag set
            // only on the second.
            Request(keyOk, ok, 2, 0, 0, 2);
            Request(keyOk, ok, 2, 0, 1, 3);
            Request(keyOk, ok, 5, 0, 0, 1);
            Request(keyFailed, failed, 4, 3020, 0, 1);
            // Db.Insert returns the new row's id, which the link rows and the cleanup statements
            // need.
            int customer = Db.Insert("insert into tblCustomerInfo (CompanyName, AddressType, Created) values ('" + company + "', 1, now())");
            // Linking the customer to keyOk is what lets the addresslist report show company.
            Db.Scalar("insert into tblCustomerInfoWASActivation (idxCustomerInfo, idxWASActivation) values (" + customer + ", " + keyOk + ")");
            int set = Db.Insert("insert into tblLicValueSet (LVSName, Created) values ('" + ok + "-file', now())");
            // This link row ties the licence file to keyOk; the licensefiles report is expected to
            // show the file's name and not the failed key.
            Db.Scalar("insert into tblLVSActivation (idxLicValueSet, idxWASActivation, Created) values (" + set + ", " + keyOk + ", now())");
            cleanup.Add("delete from tblCustomerInfoWASActivation where idxCustomerInfo = " + customer);
            cleanup.Add("delete from tblCustomerInfo where idCustomerInfo = " + customer);
            cleanup.Add("delete from tblLVSActivation where idxLicValueSet = " + set);
            cleanup.Add("delete from tblLicValueSet where idLicValueSet = " + set);
        }

        /// <summary>
        /// Inserts an unlocked key with Tries 1 of MaxTries 5 and queues its cleanup. History rows
        /// are deleted before the requests and the key row they refer to.
        /// </summary>
        int Key(string entrykey)
        {
            int id = Db.Insert("insert into tblWASActivation (Projectname, ModuleID, Keytype, Entrykey, IsLocked, Tries, MaxTries, Created) " +
                "values ('DemoProject', '', 3, '" + entrykey + "', 0, 1, 5, now())");
            cleanup.Add("delete from tblHistory where idxWASActivation = " + id);
            cleanup.Add("delete from tblWASRequest where TheKey = '" + entrykey + "'");
            cleanup.Add("delete from tblWASActivation where idWASActivation = " + id);
            return id;
        }

        /// <summary>
        /// Adds one tblWASRequest row and a tblHistory row that links it to the key id. The history
        /// row carries attempt as its Try and the same result.
        /// </summary>
        static void Request(int key, string entrykey, int type, int result, int reactivation, int attempt)
        {
            int id = Db.Insert("insert into tblWASRequest (Projectname, TheKey, Customername, RequestTime, Requesttype, Result, IsReactivation) " +
                "values ('DemoProject', '" + entrykey + "', 'Report customer', now(), " + type + ", " + result + ", " + reactivation + ")");
            Db.Scalar("insert into tblHistory (idxWASRequest, idxWASActivation, Try, Result, Created) values (" + id + ", " + key + ", " + attempt + ", " + result + ", now())");
        }

        public void Dispose()
        {
            // Statements run one by one in the order queued; an exception stops the remaining
            // deletes and the user removal.
            foreach (string sql in cleanup)
                Db.Scalar(sql);
            user.Dispose();
        }

        [Fact]
        public async Task EveryReportOfTheMenuListsItsRows()
        {
            var site = await Web.LoggedIn("admin", Password);
            // Collects each report name linked from the menu as openreport=name. movedlics is
            // appended by hand; if the menu also linked it, the list would hold it twice and the
            // next assert would fail.
            var reports = Regex.Matches((await Web.Get(site, "ASMenu.aspx")).Html, "Report\\.aspx\\?openreport=(\\w+)\"")
                .Cast<Match>().Select(m => m.Groups[1].Value).Concat(new[] { "movedlics" }).ToList();
            // the report and what it shows of the test's data (and, where it filters, what it leaves out)
            var expected = new Dictionary<string, string[]> {
                { "requests", new[] { ok, null } }, { "licverchecks", new[] { failed, ok } }, { "addresslist", new[] { company, null } },
                { "activation", new[] { ok, null } }, { "errrequests", new[] { failed, ok } }, { "erractivations", new[] { failed, ok } },
                { "succrequests", new[] { ok, failed } }, { "succactivations", new[] { ok, failed } }, { "reactivations", new[] { ok, failed } },
                { "reusedactivations", new[] { ok, failed } }, { "lockedlicences", new[] { failed, ok } }, { "licensefiles", new[] { ok + "-file", failed } },
                { "movedlics", new[] { ok, failed } } };
            // Comparing both name sets sorted makes a new or removed menu report fail here, before
            // the dictionary lookup below could throw.
            Assert.Equal(expected.Keys.OrderBy(k => k), reports.OrderBy(k => k));
            foreach (string report in reports)
            {
                string html = (await Web.Get(site, "Report.aspx?openreport=" + report)).Html;
                Assert.True(html.Contains(expected[report][0]), report + " lacks its row");
                // A null second entry marks a report with no filter to check; otherwise that
                // string must not appear anywhere in the page.
                Assert.True(expected[report][1] == null || !html.Contains(expected[report][1]), report + " shows a row it filters out");
            }
        }

        [Fact]
        public async Task EachMenuItemOpensTheReportOfItsTitle()
        {
            var site = await Web.LoggedIn("admin", Password);
            string menu = (await Web.Get(site, "ASMenu.aspx")).Html;
            foreach (string title in new[] { "Reused keys", "Reactivations" })
            {
                // The menu page carries its items as title, description and url entries, and this
                // captures the url that follows the given title.
                string url = Regex.Match(menu, "\"title\":\"" + title + "\",\"description\":\"[^\"]*\",\"url\":\"([^\"]*)\"").Groups[1].Value;
                Assert.Contains(">" + title + "<", (await Web.Get(site, url)).Html);
            }
        }

        [Fact]
        public async Task AKeyWhoseRequestsShareASecondIsClassifiedByTheLastOne()
        {
            // Both requests share the same RequestTime, so time alone cannot decide which is last.
            // The test expects the later-inserted request, with result 0, to decide.
            string key = Db.Unique("RT");
            int id = Key(key);
            foreach (int result in new[] { 3020, 0 })
            {
                int request = Db.Insert("insert into tblWASRequest (Projectname, TheKey, RequestTime, Requesttype, Result) values ('DemoProject', @k, '2026-01-02 03:04:05', 2, @r)", "@k", key, "@r", result);
                Db.Scalar("insert into tblHistory (idxWASRequest, idxWASActivation, Try, Result, Created) values (@q, @a, 1, @r, now())", "@q", request, "@a", id, "@r", result);
            }
            var site = await Web.LoggedIn("admin", Password);
            // Counted as successful because the later request's result is 0, even though an
            // earlier one was refused with 3020.
            Assert.Contains(key, (await Web.Get(site, "Report.aspx?openreport=succactivations")).Html);
            Assert.DoesNotContain(key, (await Web.Get(site, "Report.aspx?openreport=erractivations")).Html);
        }

        [Fact]
        public async Task ReportAsExcelFileHoldsTheRows()
        {
            var site = await Web.LoggedIn("admin", Password);
            var page = await Web.Get(site, "Report.aspx?openreport=succactivations");
            // hfBtnAction report with whole posts every form field. The client follows redirects,
            // so the response is the downloaded file.
            var response = await Web.Submit(site, page, Web.Values("hfBtnAction", "report"), whole: true);
            // The path of the final request after redirects shows that the site answered with an
            // .xlsx file.
            Assert.EndsWith(".xlsx", response.RequestMessage.RequestUri.AbsolutePath);
            using (var xlsx = SpreadsheetDocument.Open(new MemoryStream(await response.Content.ReadAsByteArrayAsync()), false))
            {
                // InnerText covers only the sheet's own XML, so the rows must be written as text
                // in the worksheet, not only in the shared string table.
                string text = xlsx.WorkbookPart.WorksheetParts.First().Worksheet.InnerText;
                Assert.Contains(ok, text);
                // The succactivations report must leave out the failed key in the file just as on
                // the page.
                Assert.DoesNotContain(failed, text);
            }
        }

        [Fact]
        public async Task ExportWritesTheReportRowsAsCsv()
        {
            var site = await Web.LoggedIn("admin", Password);
            // The export button posts back and redirects to GenerateExport.aspx, which carries the
            // report type in its query string.
            var page = await Web.Post(site, await Web.Get(site, "Report.aspx?openreport=erractivations"), new Dictionary<string, string> { { "hfBtnAction", "export" } });
            Assert.Contains("GenerateExport.aspx?type=report", page.Url);
            Assert.Contains("ajaxpro/GenerateExport,ActivationServer.ashx", page.Html);   // the page's script calls DoExport so
            // The call sends the session cookies of site, so DoExport exports the report last
            // opened in this session.
            string answer = await Web.Ajax(site, new Uri("ajaxpro/GenerateExport,ActivationServer.ashx", UriKind.Relative), "DoExport", "{\"type\":\"report\"}");
            // The reply holds the CSV file's path in its value field; a failed export leaves path
            // empty, and the assert then shows the whole reply.
            string path = Regex.Match(answer, "\"value\":\"([^\"#]+\\.csv)\"").Groups[1].Value;
            Assert.True(path != "", answer);
            string csv = await site.Http.GetStringAsync(path);
            Assert.Contains(failed, csv);
            // erractivations filters out keys whose last request succeeded, so ok must be missing
            // from the file.
            Assert.DoesNotContain(ok, csv);

            // the licence files report exports its own rows
            await Web.Post(site, await Web.Get(site, "Report.aspx?openreport=licensefiles"), new Dictionary<string, string> { { "hfBtnAction", "export" } });
            // After the licensefiles page is opened, the same DoExport call must follow the newly
            // chosen report instead of the earlier one.
            answer = await Web.Ajax(site, new Uri("ajaxpro/GenerateExport,ActivationServer.ashx", UriKind.Relative), "DoExport", "{\"type\":\"report\"}");
            path = Regex.Match(answer, "\"value\":\"([^\"#]+\\.csv)\"").Groups[1].Value;
            Assert.True(path != "", answer);
            Assert.Contains(ok + "-file", await site.Http.GetStringAsync(path));
        }
    }
}
