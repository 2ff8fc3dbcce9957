using System;
using System.Threading.Tasks;
using Xunit;

namespace ActivationServer.Tests
{
    /// <summary>The AjaxPro handler as page script calls it: the grids' info box (LPWASAjaxHandler, registered by the master page).</summary>
    public class AjaxTests
    {
        static Task<string> Call(Site site, string method, string json)
        {
            return Web.Ajax(site, new Uri("ajaxpro/MelriRa.LPWASAjaxHandler,ActivationServer.ashx", UriKind.Relative), method, json);
        }

        [Fact]
        public async Task InfoBoxOfAKeyIsWrittenForTheSessionsUser()
        {
            string key = Db.Unique("INFO-");
            string id = Db.Insert("INSERT INTO tblWASActivation (Projectname, ModuleID, Entrykey, Keytype) VALUES (N'DemoProject', N'DEMO01', @k, 2)", "@k", key).ToString();
            string json = "{\"url\":\"ManageActivations.aspx?BrimeVikRF_idWASActivation=" + id + "\",\"browser\":\"x\"}";
            var site = new Site();
            Assert.Equal("{\"value\":\"\"}", await Call(site, "CreateXML4InfoBox", json));
            using (new TestUser("admin", "right-pw1"))
            {
                Assert.Contains("Start.aspx", (await Web.Login(site, "admin", "right-pw1")).Url);
                string answer = await Call(site, "CreateXML4InfoBox", json);
                Assert.Matches("\"value\":\"pagecontent/UserDirectories/[^\"]+/A" + id + "\\.xml\"", answer);
                string box = await site.Http.GetStringAsync(answer.Split('"')[3]);
                Assert.Contains(key, box);
                Assert.Contains("\"error\"", await Call(site, "NoSuchMethod", "{}"));
            }
        }
    }
}
