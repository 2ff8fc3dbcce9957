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
            var browser = new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = true };
            Http = new HttpClient(new AgainOnServerGlitch { InnerHandler = browser })
            {
                BaseAddress = new Uri(BaseUrl),
                Timeout = TimeSpan.FromMinutes(3)
            };
        }

        public async Task<HttpResponseMessage> Get(string path)
        {
            return await Http.GetAsync(path);
        }

        /// <summary>
        /// fastcgi-mono-server4 (Mono 6.8) now and then fails a request in its own code ("Unable to reset abort because no
        /// abort was requested") before the application sees it; such a request is sent once more. Any other answer counts.
        /// </summary>
        class AgainOnServerGlitch : DelegatingHandler
        {
            protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, System.Threading.CancellationToken cancel)
            {
                byte[] body = request.Content == null ? null : await request.Content.ReadAsByteArrayAsync();
                HttpResponseMessage response = await base.SendAsync(request, cancel);
                if (response.StatusCode != HttpStatusCode.InternalServerError
                    || !(await response.Content.ReadAsStringAsync()).Contains("Unable to reset abort because no abort was requested"))
                    return response;
                var again = new HttpRequestMessage(request.Method, request.RequestUri);
                foreach (var header in request.Headers) again.Headers.TryAddWithoutValidation(header.Key, header.Value);
                if (body != null)
                {
                    again.Content = new ByteArrayContent(body);
                    foreach (var header in request.Content.Headers) again.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
                return await base.SendAsync(again, cancel);
            }
        }

        public static string HiddenField(string html, string name)
        {
            Match m = Regex.Match(html, "name=\"" + Regex.Escape(name) + "\"[^>]*value=\"([^\"]*)\"");
            return m.Success ? WebUtility.HtmlDecode(m.Groups[1].Value) : "";
        }
    }
}
