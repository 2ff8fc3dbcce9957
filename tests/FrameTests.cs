/*
 * Fetches Reconnect.aspx without logging in and expects a successful response whose page contains
 * a form.
 */
using System.Net;
using System.Threading.Tasks;
using Xunit;

namespace ActivationServer.Tests
{
    public class FrameTests
    {
        [Fact]
        public async Task TheKeepAlivePageIsServed()
        {
            var site = new Site();
            var response = await site.Get("Reconnect.aspx");
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Contains("<form", await response.Content.ReadAsStringAsync());
        }
    }
}
