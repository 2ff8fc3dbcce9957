/*
 * Exercises the licence service in two ways. Soap posts a SOAP envelope to LpWs.asmx on the
 * running site, and Tag extracts one element's text from the reply. Call drives the shared
 * WSWorker in-process, and Activation reads a column of the key's tblWASActivation row. The HTTP
 * tests expect the licence-gated methods to refuse with 3090 and the others to work. The
 * in-process tests follow a key through activation, check and deactivation, and through refusals
 * for a used-up, locked, expired, unknown-project or bad-ticket request.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using DraleLia;
using MelriRa;
using PelteLin.NET;
using Xunit;

namespace ActivationServer.Tests
{
    /// <summary>The SOAP service LpWs over HTTP as a client calls it, and the engine behind its licence check
    /// through WSWorker in-process, as LpWs calls it (project configuration of web/, tests/App.config).</summary>
    [Collection("engine")]
    public class ServiceTests
    {
        private const string Project = "DemoProject", Module = "DEMO01", Ip = "127.0.0.1";
        /// <summary>
        /// One worker shared by all tests of the class; it reads project settings from the test
        /// configuration.
        /// </summary>
        private static readonly WSWorker Worker = new WSWorker();

        private static async Task<string> Soap(string method, string args)
        {
            // No login is needed: each call sends the request through a fresh Site with an empty
            // cookie store.
            var msg = new HttpRequestMessage(HttpMethod.Post, "LpWs.asmx");
            // The action header names the method in the same namespace as the body element, quoted
            // as SOAP 1.1 expects.
            msg.Headers.Add("SOAPAction", "\"http://www.licencevendor.example/" + method + "\"");
            msg.Content = new StringContent("<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body><"
                + method + " xmlns=\"http://www.licencevendor.example/\">" + args + "</" + method + "></soap:Body></soap:Envelope>", Encoding.UTF8, "text/xml");
            return await (await new Site().Http.SendAsync(msg)).Content.ReadAsStringAsync();
        }

        private static string Tag(string xml, string name)
        {
            // Matches an element with plain text or a self-closing one. For example,
            // <Returncode>3090</Returncode> gives 3090 and <ASReqResult /> gives an empty string.
            Match m = Regex.Match(xml, "<" + name + "(?: [^>]*)?(?:/>|>([^<]*)</" + name + ">)");
            // On a miss, returning the whole reply makes a failing Assert.Equal print what the
            // service actually sent.
            return m.Success ? m.Groups[1].Value : "missing in " + xml;
        }

        private static LPAdvResult Call(string key, int type, string instcodes = "HW1", string project = Project, string ticket = "")
        {
            var req = new LPAdvRequest { Projectname = project, Modulename = Module, EntryKey = key, Requesttype = type, InstCodes = instcodes, Customername = "Customer", Ticket = ticket };
            return type == TRequestType.LPRT_ActivateModule ? Worker.ActivateModule(req, Ip, "t") : Worker.AdvActivateModule(req, Ip, true, "t");
        }

        private static object Activation(string column, string key)
        {
            return Db.Scalar("select " + column + " from tblWASActivation where Projectname = @p and Entrykey = @k", "@p", Project, "@k", key);
        }

        [Fact]
        public async Task GatedMethodsAreRefusedWhileTheServersLicenceToolRefusesTheLicence()
        {
            // The key is new, so a refusal that wrote anything would leave a tblWASActivation row
            // for the check at the end.
            string req = "<request><Projectname>" + Project + "</Projectname><Modulename>" + Module + "</Modulename><EntryKey>" + Db.Unique("k")
                + "</EntryKey><Requesttype>2</Requesttype><InstCodes>HW1</InstCodes></request>";
            foreach (string m in new[] { "ActivateModule", "CheckModule", "DeactivateModule", "DownloadLic" })
                Assert.Equal("3090", Tag(await Soap(m, req + "<reqID>t</reqID>"), "Returncode"));
            Assert.Equal("3090", Tag(await Soap("UploadLic", req), "UploadLicResult"));
            Assert.Equal("3090", Tag(await Soap("ALGCall", "<projectname>" + Project + "</projectname><order>&lt;LP-Order/&gt;</order>"), "Returncode"));
            Assert.Equal("checkLicence failed!", Tag(await Soap("TestConfiguration", "<project>" + Project + "</project><moduleID>" + Module + "</moduleID>"), "TestConfigurationResult"));
            // ASReq and TestASReq signal the refusal with an empty result rather than a code.
            Assert.Equal("", Tag(await Soap("ASReq", "<projectname>" + Project + "</projectname><ctype>715</ctype><parms>x</parms>"), "ASReqResult"));
            Assert.Equal("", Tag(await Soap("TestASReq", "<projectname>" + Project + "</projectname><paramsclear>x</paramsclear><projectPw>pw</projectPw><systemid>s</systemid><rpw>r</rpw>"), "TestASReqResult"));
            // Tag recovers the unique key from the request XML itself, and no activation row may
            // exist for it.
            Assert.Null(Activation("idWASActivation", Tag(req, "EntryKey")));
            // the site asked the licence tool (its stand-in) at its start, for both licences
            string log = Path.Combine(Web.Root, "web", "alg", "alg_lic_call.log");
            // The log must have been written no earlier than the server's pid file, so it records
            // a check made by the current server run.
            Assert.True(File.GetLastWriteTime(log) >= File.GetLastWriteTime(Path.Combine(Web.Root, "var", "fastcgi.pid")));
            Assert.Contains("command check_mac (check): result 3", File.ReadAllText(log));
        }

        [Fact]
        public async Task UngatedMethodsDoTheirWork()
        {
            // The service reports the same assembly version as the WSWorker the tests load.
            Assert.Equal(typeof(WSWorker).Assembly.GetName().Version.ToString(), Tag(await Soap("Version", "<fullInfo>false</fullInfo>"), "VersionResult"));
            Assert.Equal("0", Tag(await Soap("Refresh", "<ticket>t</ticket>"), "RefreshResult"));
            // Test parses the XML-escaped text: a full acknowledgement parses with 0, while a bare
            // Pars element gives 3061.
            Assert.Equal("Result: 0", Tag(await Soap("Test", "<teststring>&lt;ASRPs&gt;&lt;Pars rtype='Ack' rpw='r'&gt;&lt;Ps Tk='ACK'&gt;1&lt;/Ps&gt;&lt;/Pars&gt;&lt;/ASRPs&gt;</teststring>"), "TestResult"));
            Assert.Equal("Result: 3061", Tag(await Soap("Test", "<teststring>&lt;Pars/&gt;</teststring>"), "TestResult"));

            // an activation is confirmed, a refused one is taken back; only from the caller's address
            string kept = Db.Unique("ack"), dropped = Db.Unique("ack");
            // Each in-process activation leaves a pending tblToAcknowledge row whose id comes back
            // as Ack, recorded for 127.0.0.1.
            int ackKept = Call(kept, TRequestType.LPRT_ActivateModule).Ack, ackDropped = Call(dropped, TRequestType.LPRT_ActivateModule).Ack;
            Assert.Equal("0", Tag(await Soap("Acknowledge", "<ticket>t</ticket><ackID>" + ackKept + "</ackID><ok>true</ok>"), "AcknowledgeResult"));
            Assert.Equal("0", Tag(await Soap("Acknowledge", "<ticket>t</ticket><ackID>" + ackDropped + "</ackID><ok>false</ok>"), "AcknowledgeResult"));
            // Both pending rows are gone whether the acknowledgement was true or false; only the
            // key acknowledged with false loses its activation.
            Assert.Null(Db.Scalar("select idToAcknowledge from tblToAcknowledge where idToAcknowledge in (@a, @b)", "@a", ackKept, "@b", ackDropped));
            Assert.NotNull(Activation("idWASActivation", kept));
            Assert.Null(Activation("idWASActivation", dropped));
            Assert.Equal(3014, Worker.Acknowledge("10.0.0.1", "", Call(Db.Unique("ack"), TRequestType.LPRT_ActivateModule).Ack, true, "t"));

            string key = Db.Unique("ci"), mail = key + "@example.com";
            // The mail address is built from a unique key, so the lookup below can only find the
            // row this call created.
            Assert.Equal("0", Tag(await Soap("SendCustomerinfo", "<cust><Projectname>" + Project + "</Projectname><EntryKey>" + key + "</EntryKey><Ticket>"
                + SWUtil.getTicket("TICKET_KEY_PLACEHOLDER") + "</Ticket><CompanyName>ACME</CompanyName><FirstName>Ann</FirstName><LastName>Lee</LastName><EMail>" + mail + "</EMail></cust>"), "SendCustomerinfoResult"));
            Assert.Equal("ACME", Db.Scalar("select CompanyName from tblCustomerInfo where eMail = @m", "@m", mail));

            key = Db.Unique("lic");
            // ChkLic for a key the database does not know yet answers 0: and creates a row for it
            // with the licence key type.
            Assert.Equal("0:", Tag(await Soap("ChkLic", "<projectname>" + Project + "</projectname><ctype>83</ctype><entrykey>" + key
                + "</entrykey><sysid>sys1</sysid><customer>c</customer><email>e</email><version>1</version>"), "ChkLicResult"));
            Assert.Equal(TLicTableKeyType.LTKT_Licence, Convert.ToInt32(Activation("Keytype", key)));
        }

        [Fact]
        public void AKeyIsActivatedCheckedAndDeactivated()
        {
            string key = Db.Unique("key");
            LPAdvResult r = Call(key, TRequestType.LPRT_ActivateModule);
            Assert.Equal(0, r.Returncode);
            // Keys is semicolon-separated: the first part is the key sent back, matching
            // tblAnswer.Sentkey, and the second part is the module.
            string[] keys = r.Keys.Split(';');
            Assert.Equal(Module, keys[1]);
            Assert.Equal(keys[0], Db.Scalar("select a.Sentkey from tblAnswer a join tblWASRequest r on r.idWASRequest = a.idxWASRequest where r.TheKey = @k", "@k", key));
            Assert.Equal(1, Convert.ToInt32(Activation("Tries", key)));
            // Exactly one active history row is expected for the key after one activation.
            Assert.Equal(1, Convert.ToInt32(Db.Scalar("select count(*) from tblHistory h join tblWASActivation a on a.idWASActivation = h.idxWASActivation where a.Entrykey = @k and h.Active = 1", "@k", key)));
            Assert.NotNull(Db.Scalar("select idToAcknowledge from tblToAcknowledge where idToAcknowledge = @a", "@a", r.Ack));

            Assert.Equal(0, Call(key, TRequestType.LPRT_CheckModule).Returncode);
            Assert.Equal(0, Call(key, TRequestType.LPRT_DeactivateModule).Returncode);
            // Deactivation takes the try back, so Tries returns from 1 to 0.
            Assert.Equal(0, Convert.ToInt32(Activation("Tries", key)));
            // the freed try serves another machine
            Assert.Equal(0, Call(key, TRequestType.LPRT_ActivateModule, "HW2").Returncode);
        }

        [Fact]
        public void AKeyIsRefusedWhenUsedUpLockedOrExpired()
        {
            string key = Db.Unique("key");
            Assert.Equal(0, Call(key, TRequestType.LPRT_ActivateModule).Returncode);
            // After HW1 has activated, the same key on a second machine is refused with 3010.
            Assert.Equal(3010, Call(key, TRequestType.LPRT_ActivateModule, "HW2").Returncode);
            Db.Scalar("update tblWASActivation set IsLocked = 1 where Entrykey = @k", "@k", key);
            // Once locked, the key is refused with 3020, even for the machine that holds it.
            Assert.Equal(3020, Call(key, TRequestType.LPRT_ActivateModule).Returncode);
            Db.Scalar("update tblWASActivation set IsLocked = 0, ExpiresAt = @d where Entrykey = @k", "@k", key, "@d", DateTime.Now.AddDays(-1));
            // With the lock lifted but ExpiresAt a day in the past, a check is refused with 3021.
            Assert.Equal(3021, Call(key, TRequestType.LPRT_CheckModule).Returncode);
        }

        [Fact]
        public void RequestsNeedAKnownProjectAndAValidTicketUnlessTheProjectWaivesIt()
        {
            // An empty project name gives 3006; the lower-case name gives 3011, so the lookup does
            // not match DemoProject regardless of case.
            Assert.Equal(3006, Call(Db.Unique("key"), TRequestType.LPRT_ActivateModule, project: "").Returncode);
            Assert.Equal(3011, Call(Db.Unique("key"), TRequestType.LPRT_ActivateModule, project: "demoproject").Returncode);
            // This returns the project object held in ASConfiguration, so changing it affects
            // every later call made through Worker.
            WebProject proj = ASConfiguration.Projects.findProject(Project);
            Assert.True(proj.AcceptCallWithoutValidTicket);
            Assert.Equal(0, Call(Db.Unique("key"), TRequestType.LPRT_ActivateModule, ticket: "bad").Returncode);
            // With the waiver off, a bad ticket on activation is refused with 3014, while a ticket
            // from SWUtil.getTicket passes a check on a fresh key.
            proj.AcceptCallWithoutValidTicket = false;
            try
            {
                Assert.Equal(3014, Call(Db.Unique("key"), TRequestType.LPRT_ActivateModule, ticket: "bad").Returncode);
                Assert.Equal(0, Call(Db.Unique("key"), TRequestType.LPRT_CheckModule, ticket: SWUtil.getTicket("TICKET_SECRET_PLACEHOLDER")).Returncode);
            }
            finally
            {
                // Restores the waiver even when an assert fails, because the other tests run with
                // it on.
                proj.AcceptCallWithoutValidTicket = true;
            }
        }
    }
}
