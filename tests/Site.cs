using System;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

// The tests share one database and log in as the same users: they run one after another.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace ActivationServer.Tests
{
    /// <summary>The running site of ./run.sh start, driven over HTTP the way a browser does.</summary>
    public class Site
    {
        public const string BaseUrl = "http://127.0.0.1:8080/";
        public readonly HttpClient Http;

        public Site()
        {
            Http = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = true })
            {
                BaseAddress = new Uri(BaseUrl),
                Timeout = TimeSpan.FromMinutes(3)
            };
        }

        public async Task<HttpResponseMessage> Get(string path)
        {
            return await Http.GetAsync(path);
        }

        public static string HiddenField(string html, string name)
        {
            Match m = Regex.Match(html, "name=\"" + Regex.Escape(name) + "\"[^>]*value=\"([^\"]*)\"");
            return m.Success ? WebUtility.HtmlDecode(m.Groups[1].Value) : "";
        }
    }
}
