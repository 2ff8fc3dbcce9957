using System;
using System.Collections.Generic;
using System.IO;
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
    /// <summary>A page as the browser has it after following redirects.</summary>
    class WebPage
    {
        public string Url, Html;
    }

    /// <summary>The pages of the running site as a browser gets and posts them.</summary>
    static class Web
    {
        public static readonly string Root = FindRoot();

        static string FindRoot()
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "run.sh")))
                dir = dir.Parent;
            return dir.FullName;
        }

        public static async Task<WebPage> Get(Site site, string path)
        {
            return await Read(await site.Http.GetAsync(path));
        }

        static async Task<WebPage> Read(HttpResponseMessage response)
        {
            return new WebPage { Url = response.RequestMessage.RequestUri.ToString(), Html = await response.Content.ReadAsStringAsync() };
        }

        /// <summary>Name/value pairs as the values of a post.</summary>
        public static Dictionary<string, string> Values(params string[] nameValues)
        {
            var values = new Dictionary<string, string>();
            for (int i = 0; i < nameValues.Length; i += 2)
                values[nameValues[i]] = nameValues[i + 1];
            return values;
        }

        public static async Task<WebPage> Post(Site site, WebPage page, Dictionary<string, string> values, bool whole = false,
            string target = null, string argument = "", string fileField = null, string fileText = null)
        {
            return await Read(await Submit(site, page, values, whole, target, argument, fileField, fileText));
        }

        /// <summary>Posts the page's form back: its hidden fields and chosen options (the first one when none is marked), and
        /// with whole every field as the browser sends it (text fields and areas, ticked boxes). The values replace fields by
        /// the end of their name; null leaves a field out (a submit button so named is clicked). target and argument name
        /// the postback event; a file field goes with the text as a file, multipart. Answers the response as it comes.</summary>
        public static async Task<HttpResponseMessage> Submit(Site site, WebPage page, Dictionary<string, string> values, bool whole = false,
            string target = null, string argument = "", string fileField = null, string fileText = null)
        {
            var form = new Dictionary<string, string>();
            foreach (Match input in Regex.Matches(page.Html, "<input[^>]*>"))
            {
                string type = Attribute(input.Value, "type") ?? "text", name = Attribute(input.Value, "name");
                if (name == null || !(type == "hidden" || whole && (type == "checkbox" || type == "radio"
                    ? input.Value.Contains("checked=\"checked\"") : !new[] { "submit", "image", "button", "reset", "file" }.Contains(type))))
                    continue;
                form[name] = Attribute(input.Value, "value") ?? (type == "checkbox" ? "on" : "");
            }
            foreach (Match select in Regex.Matches(page.Html, "<select[^>]*>(.*?)</select>", RegexOptions.Singleline))
            {
                var options = Regex.Matches(select.Groups[1].Value, "<option[^>]*>").Cast<Match>().Select(o => o.Value).ToList();
                string name = Attribute(select.Value, "name"), chosen = options.FirstOrDefault(o => o.Contains("selected=\"selected\"")) ?? options.FirstOrDefault();
                if (name != null && chosen != null)
                    form[name] = Attribute(chosen, "value") ?? "";
            }
            foreach (Match area in Regex.Matches(page.Html, "<textarea[^>]*>(.*?)</textarea>", RegexOptions.Singleline))
                if (whole)
                    form[Attribute(area.Value, "name")] = WebUtility.HtmlDecode(area.Groups[1].Value.TrimStart('\r', '\n'));
            foreach (var v in values ?? new Dictionary<string, string>())
            {
                string name = Name(page.Html, v.Key) ?? v.Key;
                form.Remove(name);
                if (v.Value != null)
                    form[name] = v.Value;
                else if (Regex.IsMatch(page.Html, "<input[^>]*type=\"submit\"[^>]*name=\"" + Regex.Escape(name) + "\""))
                    form[name] = "x";
            }
            if (target != null)
            {
                Match postBack = Regex.Match(WebUtility.HtmlDecode(page.Html), @"__doPostBack\('([^']*\$" + target + "|" + target + ")'");
                form["__EVENTTARGET"] = postBack.Success ? postBack.Groups[1].Value : target;
                form["__EVENTARGUMENT"] = argument;
            }
            string action = Regex.Match(page.Html, "<form[^>]*action=\"([^\"]*)\"").Groups[1].Value;
            var url = new Uri(new Uri(page.Url), WebUtility.HtmlDecode(action));
            if (fileField == null)
                return await site.Http.PostAsync(url, new FormUrlEncodedContent(form));
            var multipart = new MultipartFormDataContent();
            foreach (var f in form)
                multipart.Add(new StringContent(f.Value), f.Key);
            multipart.Add(new ByteArrayContent(Encoding.UTF8.GetBytes(fileText)), Name(page.Html, fileField), "upload.csv");
            return await site.Http.PostAsync(url, multipart);
        }

        /// <summary>The name in the form of the field whose server id is id.</summary>
        public static string Name(string html, string id)
        {
            return Regex.Matches(html, "name=\"([^\"]*)\"").Cast<Match>().Select(m => m.Groups[1].Value)
                .FirstOrDefault(n => n == id || n.EndsWith("$" + id));
        }

        static string Attribute(string tag, string name)
        {
            Match m = Regex.Match(tag, "\\s" + name + "=\"([^\"]*)\"");
            return m.Success ? WebUtility.HtmlDecode(m.Groups[1].Value) : null;
        }

        public static async Task<WebPage> Login(Site site, string user, string password)
        {
            var page = await Get(site, "Login.aspx");
            return await Post(site, page, Values("tbUsername", user, "tbPassword", password, "Login", "Login"));
        }

        /// <summary>A site with the user logged in (on the start page).</summary>
        public static async Task<Site> LoggedIn(string user, string password)
        {
            var site = new Site();
            Assert.Contains("Start.aspx", (await Login(site, user, password)).Url);
            return site;
        }

        /// <summary>Calls an [AjaxMethod] through its AjaxPro handler as page script does; answers the JSON reply.</summary>
        public static async Task<string> Ajax(Site site, Uri handler, string method, string json)
        {
            var call = new HttpRequestMessage(HttpMethod.Post, handler) { Content = new StringContent(json, Encoding.UTF8, "application/json") };
            call.Headers.Add("X-AjaxPro-Method", method);
            return await (await site.Http.SendAsync(call)).Content.ReadAsStringAsync();
        }
    }

    /// <summary>An active user with every right and a password, removed again at the end.</summary>
    class TestUser : IDisposable
    {
        public readonly int Id;

        public TestUser(string name, string password)
        {
            string hash = string.Concat(SHA1.Create().ComputeHash(Encoding.UTF8.GetBytes(password)).Select(b => b.ToString("X2")));
            Db.Scalar("delete from tblUser where Username = '" + name + "'");
            Id = Db.Insert("insert into tblUser (Username, Password, FirstName, LastName, Alias, eMail, IsAdministrator, ViewAndModify, Tools, IsActive, " +
                "ChangePassword, CreateKeys, Reports, Language, DateFormat, AllProjects) values ('" + name + "', '" + hash + "', 'Test', '" + name +
                "', '" + name + "', '" + name + "-test@example.com', 1, 1, 1, 1, 0, 1, 1, 'english', 'MM/DD/YYYY', 1)");
        }

        public void Dispose()
        {
            Db.Scalar("delete from tblUser where idUser = " + Id);
        }
    }
}
