/*
 * Exercises the pages other programs call against the running stack: KeyGenerator.aspx for shop
 * orders and activations, SendCustomerInfo.aspx, and ChkLic.aspx. Each test seeds its own rows
 * through Db, using names from Db.Unique so that it finds them again and runs can repeat, then
 * sends requests and checks both the answer text and the rows left in the database. Post goes
 * through Site's HttpClient, PostFrom sends the same form from another local address so the
 * address check applies, and ChkLic goes over HTTPS on port 8443. Two tests rewrite a settings XML
 * under Web.Root and write the saved text back in a finally block, so later tests see the original
 * settings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace ActivationServer.Tests
{
    /// <summary>The pages other programs call: KeyGenerator.aspx (web shops), SendCustomerInfo.aspx, ChkLic.aspx.
    /// Callers and passwords as in web/pagecontent/SecuritySettings.xml, KeyGenerator.xml.</summary>
    public class EndpointTests
    {
        /// <summary>
        /// Answers the body text whatever the status code, because PostAsync does not throw on an
        /// error status, so refusals can be compared as text.
        /// </summary>
        private static async Task<string> Post(string path, string body)
        {
            var content = new StringContent(body, Encoding.UTF8, "application/x-www-form-urlencoded");
            return await (await new Site().Http.PostAsync(path, content)).Content.ReadAsStringAsync();
        }

        /// <summary>The same POST from another address of this machine (not in RestrictedIPAddresses).</summary>
        private static string PostFrom(string ip, string path, string body)
        {
            using (var client = new TcpClient(new IPEndPoint(IPAddress.Parse(ip), 0)))
            {
                client.Connect("127.0.0.1", 8080);
                var stream = client.GetStream();
                // With HTTP/1.0 and no keep-alive the server closes the connection after its
                // answer, which is what lets ReadToEnd below return. Content-Length is body.Length
                // in characters, which matches the byte count only because the bodies are escaped
                // ASCII.
                byte[] req = Encoding.ASCII.GetBytes("POST /" + path + " HTTP/1.0\r\nHost: 127.0.0.1\r\n" +
                    "Content-Type: application/x-www-form-urlencoded\r\nContent-Length: " + body.Length + "\r\n\r\n" + body);
                stream.Write(req, 0, req.Length);
                string answer = new StreamReader(stream).ReadToEnd();
                // The body starts after the first blank line, four characters past the "\r\n\r\n"
                // that ends the headers.
                return answer.Substring(answer.IndexOf("\r\n\r\n") + 4);
            }
        }

        /// <summary>
        /// Adds projectname=DemoProject, so callers pass only the key and the system id.
        /// </summary>
        private static async Task<string> ChkLic(string query)
        {
            var handler = new HttpClientHandler { ServerCertificateCustomValidationCallback = (m, c, ch, e) => true };
            using (var http = new HttpClient(handler))
                return await http.GetStringAsync("https://127.0.0.1:8443/ChkLic.aspx?projectname=DemoProject&" + query);
        }

        [Fact]
        public async Task ShopOrderFromAllowedCallerGetsAStoredKeyOthersAreRefused()
        {
            // Unique names keep this run's shop, article and customer apart from rows left by
            // earlier runs.
            string article = Db.Unique("ART"), company = Db.Unique("Shop customer ");
            int shop = Db.Insert("insert into tblShop (Name, Active) values (@n, 1)", "@n", article);
            // The mapping rows tie the form names article, qty and buyer used in the order below
            // to the fields shopid, quantity and company.
            Db.Scalar("insert into tblFieldMapping (idxShop, Field, Control) values (@s, 'shopid', 'article'), (@s, 'quantity', 'qty'), (@s, 'company', 'buyer')", "@s", shop);
            // The article is tied to module DEMO01 of DemoProject through a select, so nothing is
            // inserted if no project with that ProjectId exists.
            Db.Scalar("insert into tblShopArticle (idxShop, idxProject, ModuleId, ShopId, Days, ExpiryDate, NetworkLicense, SingleUserLicense) " +
                "select @s, idProject, 'DEMO01', @a, 0, '', 0, 2 from tblProject where ProjectId = 'DemoProject'", "@s", shop, "@a", article);
            string order = "shopId=" + shop + "&article=" + article + "&qty=1&buyer=" + Uri.EscapeDataString(company);

            string key = await Post("KeyGenerator.aspx", order + "&password=shop");
            Assert.Matches("^[A-Z0-9]{5}(-[A-Z0-9]{5})+$", key);
            // The key handed back must be the one stored for the customer that the order created
            // under its unique company name.
            Assert.Equal(key, Db.Scalar("select A.EntryKey from tblWASActivation A join tblCustomerInfoWASActivation L on L.idxWASActivation = A.idWASActivation " +
                "join tblCustomerInfo C on C.idCustomerInfo = L.idxCustomerInfo where C.CompanyName = @c", "@c", company));

            Assert.Equal("Access denied: your IP address is not allowed.", PostFrom("127.0.0.2", "KeyGenerator.aspx", order + "&password=shop"));
            Assert.Equal("The password is incorrect.", await Post("KeyGenerator.aspx", order + "&password=wrong"));
            // Neither refused request added a customer, so exactly the one from the accepted order
            // remains.
            Assert.Equal(1, Convert.ToInt32(Db.Scalar("select count(*) from tblCustomerInfo where CompanyName = @c", "@c", company)));

            // past the request limit of KeyGenerator.xml (here 0 a minute) an order is refused
            string settings = Path.Combine(Web.Root, "web", "pagecontent", "KeyGenerator.xml"), limit = File.ReadAllText(settings);
            try
            {
                // The Replace only takes effect if the file holds exactly this element with the
                // value 30; with a limit of 0 the next order is over the limit.
                File.WriteAllText(settings, limit.Replace("<id>maxrequests</id><value>30</value>", "<id>maxrequests</id><value>0</value>"));
                Assert.StartsWith("The maximum number of requests per minute has been reached.", await Post("KeyGenerator.aspx", order + "&password=shop"));
            }
            finally { File.WriteAllText(settings, limit); }
            // The refused order left no second customer behind.
            Assert.Equal(1, Convert.ToInt32(Db.Scalar("select count(*) from tblCustomerInfo where CompanyName = @c", "@c", company)));
        }

        [Fact]
        public async Task CustomerInfoPassesItsChecksToTheWebServiceWorkerOnlyWithThePassword()
        {
            string info = "companyname=ACME&firstname=Ada&lastname=Lovelace&projectname=DemoProject&entrykey=" + Db.Unique("K");
            Assert.StartsWith("SendCustomerInfo ends with: ", await Post("SendCustomerInfo.aspx", info + "&password=website"));
            Assert.Equal("The password is incorrect.", await Post("SendCustomerInfo.aspx", info + "&password=wrong"));
            // A caller outside the allowed addresses gets only "ERROR", not the password message.
            Assert.Equal("ERROR", PostFrom("127.0.0.2", "SendCustomerInfo.aspx", info + "&password=website"));

            // an address that is only a part of an allowed one is refused too, here and by the key generator page's activation
            string settings = Path.Combine(Web.Root, "web", "pagecontent", "SecuritySettings.xml"), allowed = File.ReadAllText(settings);
            try
            {
                File.WriteAllText(settings, allowed.Replace(">127.0.0.1<", ">127.0.0.10<"));
                Assert.Equal("ERROR", await Post("SendCustomerInfo.aspx", info + "&password=website"));
                // An activation request (typeofrequest=am) that has the right password must still
                // fail on the address.
                Assert.Equal("ERROR", await Post("KeyGenerator.aspx", "typeofrequest=am&requesttype=2&projectname=DemoProject&customername=C&entrykey=" + Db.Unique("K") +
                    "&moduleid=DEMO01&instcodetype=1&instcode=0A1B2C3D&password=website"));
            }
            finally { File.WriteAllText(settings, allowed); }
        }

        [Fact]
        public async Task ChkLicAnswersAKnownKeyOnItsSystemOnlyAndRegistersAnUnknownOne()
        {
            string known = Db.Unique("LIC-"), unknown = Db.Unique("NEW-");
            // A licence key (type 3) with its licence info, which a successful check answers after
            // "0:".
            Db.Scalar("insert into tblWASActivation (Projectname, Keytype, Entrykey, Tries, LicenceInfo) values ('DemoProject', 3, @k, 0, 'Pro;5')", "@k", known);

            Assert.Equal("0:Pro;5", await ChkLic("entrykey=" + known + "&sysid=PC1"));
            Assert.Equal("0:Pro;5", await ChkLic("entrykey=" + known + "&sysid=PC1"));
            // The first system that checked the key keeps it; a second system gets a code instead
            // of the licence info.
            Assert.Equal("3010", await ChkLic("entrykey=" + known + "&sysid=PC2"));

            Assert.Equal("0:", await ChkLic("entrykey=" + unknown + "&sysid=PC1"));
            // The unknown key was answered "0:" and stored once as a type 3 key.
            Assert.Equal(1, Convert.ToInt32(Db.Scalar("select count(*) from tblWASActivation where Entrykey = @k and Keytype = 3", "@k", unknown)));

            // The same page over plain HTTP through Site refuses with the HTTPS message.
            Assert.Equal("A secure connection (HTTPS) is required.", await new Site().Http.GetStringAsync("ChkLic.aspx?entrykey=" + known));
        }
    }
}
