/*
 * Calls the server's AjaxPro methods over HTTP as page script does, posting a JSON argument object
 * to a method of a handler type and checking the JSON reply. One test asks for an activation's
 * info box before and after login. The other loads the activations grid to read its search type,
 * then asks the search handler about a list field.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

namespace ActivationServer.Tests
{
    /// <summary>The AjaxPro handler as page script calls it: the grids' info box (LPWASAjaxHandler, registered by the master page).</summary>
    public class AjaxTests
    {
        /// <summary>
        /// Builds the relative handler address from the type name followed by
        /// ",ActivationServer.ashx". The type defaults to the info-box handler; the search test
        /// passes MelriRa.SearchEngine instead.
        /// </summary>
        static Task<string> Call(Site site, string method, string json, string type = "MelriRa.LPWASAjaxHandler")
        {
            return Web.Ajax(site, new Uri("ajaxpro/" + type + ",ActivationServer.ashx", UriKind.Relative), method, json);
        }

        [Fact]
        public async Task InfoBoxOfAKeyIsWrittenForTheSessionsUser()
        {
            string key = Db.Unique("INFO-");
            string id = Db.Insert("INSERT INTO tblWASActivation (Projectname, ModuleID, Entrykey, Keytype) VALUES (N'DemoProject', N'DEMO01', @k, 2)", "@k", key).ToString();
            string json = "{\"url\":\"ManageActivations.aspx?BrimeVikRF_idWASActivation=" + id + "\",\"browser\":\"x\"}";
            var site = new Site();
            // Without a logged-in session the method answers an empty value instead of a file
            // path.
            Assert.Equal("{\"value\":\"\"}", await Call(site, "CreateXML4InfoBox", json));
            using (new TestUser("admin", "right-pw1"))
            {
                Assert.Contains("Start.aspx", (await Web.Login(site, "admin", "right-pw1")).Url);
                string answer = await Call(site, "CreateXML4InfoBox", json);
                Assert.Matches("\"value\":\"pagecontent/UserDirectories/[^\"]+/A" + id + "\\.xml\"", answer);
                // Splitting {"value":"path"} on the double quote gives "{", "value", ":", "path",
                // "}", so element 3 is the written file's path, fetched with the same session.
                string box = await site.Http.GetStringAsync(answer.Split('"')[3]);
                Assert.Contains(key, box);
                Assert.Contains("\"error\"", await Call(site, "NoSuchMethod", "{}"));
            }
        }

        [Fact]
        public async Task SearchOnAListFieldOffersItsValuesFromTheSession()
        {
            using (new TestUser("admin", "right-pw1"))
            {
                var site = await Web.LoggedIn("admin", "right-pw1");
                var page = await Web.Get(site, "ManageActivations.aspx?showgrid=activations");
                string type = Regex.Match(page.Html, "name=\"[^\"]*tbSearchType\"[^>]*value=\"([^\"]*)\"").Groups[1].Value;
                string args = "{\"field\":\"Projectname\",\"searchType\":\"" + type + "\"}";
                Assert.Equal("{\"value\":\"ddl\"}", await Call(site, "SearchfieldChanged", args, "MelriRa.SearchEngine"));
                Assert.Contains("DemoProject", await Call(site, "InitDDL4Search", args, "MelriRa.SearchEngine"));
            }
        }
    }
}
