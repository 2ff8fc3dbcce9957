/*
 * Drives the key-creation pages of the web application over HTTP and checks both the HTML they
 * render and the rows they leave in the database. Each test logs in as admin, loads a page, calls
 * the page's Ajax methods in the order its script would where needed, then posts the form with
 * hfBtnAction naming the action and reads the outcome from the lblError and lblKeys spans. Ajax,
 * Label and Options pull values out of raw HTML and JSON with regular expressions. Tests that
 * store keys tie them to a value from Db.Unique and delete them in finally blocks; page content
 * XML files a test edits are read first and written back afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

namespace ActivationServer.Tests
{
    /// <summary>
    /// The Create tab (CreateSerialnumber, CreateAdditionalKey, AddKey, AddActivationRequest, TamperDetection):
    /// keys from the key generator stand-in, stored as the pages store them. Projects: web/pconfig (DemoProject
    /// with module DEMO01, SampleProject with SMP01 and SMP02).
    /// </summary>
    public class CreateTests
    {
        /// <summary>
        /// Six groups of five characters from A-Z and the digits 2 to 9, joined by hyphens;
        /// unanchored, so Regex.Match picks the first key out of a label that holds other text.
        /// </summary>
        const string KeyPattern = @"[A-Z2-9]{5}(-[A-Z2-9]{5}){5}";

        /// <summary>Calls an [AjaxMethod] of the page as its script does, through the proxy the page references.</summary>
        static async Task<string> Ajax(Site site, WebPage page, string type, string method, string json)
        {
            // The proxy URL is the script src the page got from RegisterTypeForAjax, so the test
            // fails here if the page stopped registering the type; the pattern only needs
            // "ajaxpro/<type>," and a trailing ".ashx".
            string proxy = Regex.Match(page.Html, "src=\"([^\"]*ajaxpro/" + type + ",[^\"]*\\.ashx)\"").Groups[1].Value;
            Assert.NotEqual("", proxy);
            // The src may be relative, so it is resolved against the URL the page was loaded from.
            string answer = await Web.Ajax(site, new Uri(new Uri(page.Url), proxy), method, json);
            Assert.DoesNotContain("\"error\"", answer);
            // Takes what follows "value": up to the closing brace at the very end, dropping the
            // optional quotes, then turns backslash escapes back into characters; for example
            // {"value":"SMP01"} gives SMP01, and {"value":5} gives 5.
            return Regex.Unescape(Regex.Match(answer, "\"value\":\"?(.*?)\"?}$").Groups[1].Value);
        }

        /// <summary>
        /// Text of the span whose client id ends in "_" plus the given id, so the naming-container
        /// prefix of the content page does not matter.
        /// </summary>
        static string Label(WebPage page, string id)
        {
            // Without Singleline the lazy group cannot cross a line break, and a span that is not
            // found gives the empty string, the same as an empty label.
            return Regex.Match(page.Html, "<span id=\"[^\"]*_" + id + "\"[^>]*>(.*?)</span>").Groups[1].Value;
        }

        static string[] Options(WebPage page, string id)
        {
            // Singleline is needed here because the options of a select are rendered on separate
            // lines.
            string select = Regex.Match(page.Html, "<select[^>]*id=\"[^\"]*_" + id + "\"[^>]*>(.*?)</select>", RegexOptions.Singleline).Groups[1].Value;
            // Returns the option values in page order, which is the order the tests compare
            // against.
            return Regex.Matches(select, "value=\"([^\"]*)\"").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
        }

        /// <summary>
        /// Two saves on the same page with the same external group must give two different keys,
        /// each stored exactly once with the project, module, key type 2, group and creating user
        /// that were posted.
        /// </summary>
        [Fact]
        public async Task TwoSerialNumbersForAModuleAreGeneratedAndStored()
        {
            using (new TestUser("admin", "right-pw1"))
            {
                var site = await Web.LoggedIn("admin", "right-pw1");
                string group = Db.Unique("sn");
                var page = await Web.Get(site, "CreateSerialnumber.aspx");
                // The Ajax calls are made in the order the page's script makes them before the
                // form is posted.
                await Ajax(site, page, "CreateSerialnumber", "DetermineModules", "{\"project\":\"SampleProject\"}");
                await Ajax(site, page, "CreateSerialnumber", "ModuleChange", "{\"project\":\"SampleProject\",\"module\":\"SMP02\"}");
                var keys = new List<string>();
                for (int i = 0; i < 2; i++)
                {
                    // the project and module lists as the page's script filled them
                    page = await Web.Post(site, page, Web.Values("hfBtnAction", "save", "tbAmount", "5", "tbExternalGroup", group,
                        "ddlProjects", "SampleProject", "ddlModules", "SMP02"));
                    Assert.Equal("", Label(page, "lblError"));
                    // Only the first key in lblKeys is taken from each save.
                    keys.Add(Regex.Match(Label(page, "lblKeys"), KeyPattern).Value);
                }
                try
                {
                    Assert.NotEqual(keys[0], keys[1]);
                    foreach (string key in keys)
                        Assert.Equal(1, Convert.ToInt32(Db.Scalar("select count(*) from tblWASActivation where EntryKey = @k and Projectname = 'SampleProject' " +
                            "and ModuleID = 'SMP02' and Keytype = 2 and ExternalGroup = @g and CreatedBy = 'admin'", "@k", key, "@g", group)));
                }
                finally
                {
                    // The group from Db.Unique is used by this test alone, so deleting by it
                    // removes only the rows this test created.
                    Db.Scalar("delete from tblWASActivation where ExternalGroup = @g", "@g", group);
                }
            }
        }

        /// <summary>
        /// The project chosen through DetermineModules decides what the next postback renders:
        /// SampleProject gives modules SMP01 and SMP02 with three installation code types,
        /// DemoProject gives DEMO01 with two.
        /// </summary>
        [Fact]
        public async Task ModulesAndInstCodeTypesFollowTheChosenProject()
        {
            using (new TestUser("admin", "right-pw1"))
            {
                var site = await Web.LoggedIn("admin", "right-pw1");
                var page = await Web.Get(site, "CreateAdditionalKey.aspx");
                Assert.Contains("akProjectChanged()", page.Html);

                string answer = await Ajax(site, page, "CreateAdditionalKey", "DetermineModules", "{\"project\":\"SampleProject\"}");
                // The answer lists each module as "text-|-id", separated by ';', and ends the list
                // with "-~-"; only that prefix is checked.
                Assert.StartsWith("SMP01 (Sample Users)-|-SMP01;SMP02 (Sample Counter)-|-SMP02-~-", answer);
                // An empty hfBtnAction posts back without an action, so the page just renders
                // again.
                page = await Web.Post(site, page, Web.Values("hfBtnAction", ""));
                Assert.Equal(new[] { "SMP01", "SMP02" }, Options(page, "ddlModules"));
                Assert.Equal(new[] { "0", "1", "2" }, Options(page, "ddlInstCodeType"));

                await Ajax(site, page, "CreateAdditionalKey", "DetermineModules", "{\"project\":\"DemoProject\"}");
                page = await Web.Post(site, page, Web.Values("hfBtnAction", ""));
                Assert.Equal(new[] { "DEMO01" }, Options(page, "ddlModules"));
                Assert.Equal(new[] { "0", "1" }, Options(page, "ddlInstCodeType"));
            }
        }

        /// <summary>
        /// A template saved on one login is read back from AdditionalKeys.xml on a fresh login and
        /// yields a key for the template's project.
        /// </summary>
        [Fact]
        public async Task AdditionalKeyIsCreatedFromASavedTemplate()
        {
            string file = Path.Combine(Web.Root, "web", "pagecontent", "AdditionalKeys.xml");
            // The file text is kept so the finally block can write it back whatever the test
            // added.
            string templates = File.ReadAllText(file);
            string name = Db.Unique("tpl"), group = Db.Unique("ak");
            using (new TestUser("admin", "right-pw1"))
            {
                try
                {
                    var site = await Web.LoggedIn("admin", "right-pw1");
                    var page = await Web.Get(site, "CreateAdditionalKey.aspx");
                    await Ajax(site, page, "CreateAdditionalKey", "DetermineModules", "{\"project\":\"SampleProject\"}");
                    await Ajax(site, page, "CreateAdditionalKey", "ModuleChange", "{\"project\":\"SampleProject\",\"module\":\"SMP02\"}");
                    // Index 2 is an installation code type that only SampleProject offers, per the
                    // previous test.
                    await Ajax(site, page, "CreateAdditionalKey", "InstCodeTypeChange", "{\"instCodeTypeIndex\":2}");
                    page = await Web.Post(site, page, Web.Values("hfBtnAction", "saveTemplate", "tbTemplateName", name,
                        "tbInstCode", "0A1B2C3D", "tbAdditionalLicences", "7", "ddlActivationState", "2"));
                    Assert.Contains("<Name>" + name + "</Name>", File.ReadAllText(file));

                    // A new login and a fresh GET make sure the template comes from the file and
                    // not from the earlier page's state.
                    site = await Web.LoggedIn("admin", "right-pw1");
                    page = await Web.Get(site, "CreateAdditionalKey.aspx");
                    // Posting with __EVENTTARGET set to the dropdown raises its change event,
                    // which loads the chosen template into the form.
                    page = await Web.Post(site, page, Web.Values("__EVENTTARGET", "ddlKeyDefinitions", "ddlKeyDefinitions", name));
                    Assert.Equal("", Label(page, "lblError"));
                    // Activation state 2, saved in the template, must be the selected option after
                    // loading.
                    Assert.Contains("selected=\"selected\" value=\"2\"", Regex.Match(page.Html, "<select[^>]*_ddlActivationState\"[\\s\\S]*?</select>").Value);
                    page = await Web.Post(site, page, Web.Values("hfBtnAction", "save", "tbExternalGroup", group));
                    Assert.Equal("", Label(page, "lblError"));
                    string key = Regex.Match(Label(page, "lblKeys"), KeyPattern).Value;
                    Assert.Equal(1, Convert.ToInt32(Db.Scalar("select count(*) from tblWASActivation where EntryKey = @k and Projectname = 'SampleProject' " +
                        "and ExternalGroup = @g", "@k", key, "@g", group)));
                }
                finally
                {
                    File.WriteAllText(file, templates);
                    Db.Scalar("delete from tblWASActivation where ExternalGroup = @g", "@g", group);
                }
            }
        }

        /// <summary>
        /// Ten keys made in one save with key details on must all be shown, all differ, and each
        /// must be found under the test's external group.
        /// </summary>
        [Fact]
        public async Task ABatchOfKeysWithKeyDetailsStoresEachShownKeyOnce()
        {
            string group = Db.Unique("kd");
            using (new TestUser("admin", "right-pw1"))
            {
                try
                {
                    var site = await Web.LoggedIn("admin", "right-pw1");
                    var page = await Web.Get(site, "CreateAdditionalKey.aspx");
                    page = await Web.Post(site, page, Web.Values("hfBtnAction", "save", "tbExternalGroup", group, "ddlNumberOfKeys", "10", "chkKeyDetails", "on"));
                    Assert.Equal("", Label(page, "lblError"));
                    // Sorted so the shown list can be compared element by element with the list
                    // read back in the same order.
                    var shown = Regex.Matches(Label(page, "lblKeys"), KeyPattern).Cast<Match>().Select(m => m.Value).OrderBy(k => k).ToList();
                    Assert.Equal(10, shown.Distinct().Count());
                    var stored = new List<string>();
                    foreach (string key in shown)
                        stored.Add((string)Db.Scalar("select EntryKey from tblWASActivation where EntryKey = @k and ExternalGroup = @g", "@k", key, "@g", group));
                    Assert.Equal(shown, stored);
                }
                finally
                {
                    Db.Scalar("delete from tblWASActivation where ExternalGroup = @g", "@g", group);
                }
            }
        }

        /// <summary>
        /// With installation code type 1, an empty code, a code of four characters and an
        /// eight-character code that is not hexadecimal are each refused with their own message,
        /// and nothing is stored for the group.
        /// </summary>
        [Fact]
        public async Task EmptyOrInvalidInstCodeIsRefused()
        {
            using (new TestUser("admin", "right-pw1"))
            {
                string group = Db.Unique("ic");
                var site = await Web.LoggedIn("admin", "right-pw1");
                var page = await Web.Get(site, "CreateAdditionalKey.aspx");
                await Ajax(site, page, "CreateAdditionalKey", "InstCodeTypeChange", "{\"instCodeTypeIndex\":1}");
                page = await Web.Post(site, page, Web.Values("hfBtnAction", "save", "tbInstCode", "", "tbExternalGroup", group));
                Assert.Equal("Please specify the field 'Installation codes'.", Label(page, "lblError"));
                page = await Web.Post(site, page, Web.Values("hfBtnAction", "save", "tbInstCode", "12XY", "tbExternalGroup", group));
                // "12XY" is refused on its length before its characters are checked.
                Assert.Equal("The field 'Installation codes (1)' must be between 00000000 and FFFFFFFF.", Label(page, "lblError"));
                page = await Web.Post(site, page, Web.Values("hfBtnAction", "save", "tbInstCode", "12XY56ZZ", "tbExternalGroup", group));
                // "12XY56ZZ" has the right length, so the hexadecimal check is the one that fails.
                Assert.StartsWith("The field 'Installation codes (1)' must be of type hexadecimal", Label(page, "lblError"));
                Assert.Equal(0, Convert.ToInt32(Db.Scalar("select count(*) from tblWASActivation where ExternalGroup = @g", "@g", group)));
            }
        }

        /// <summary>
        /// A key entered by hand is saved with the posted MaxTries, and saving the same key again
        /// is refused without a second row.
        /// </summary>
        [Fact]
        public async Task AddedModuleKeyIsStoredOnceAndRefusedTwice()
        {
            using (new TestUser("admin", "right-pw1"))
            {
                string key = Db.Unique("ADD-");
                var site = await Web.LoggedIn("admin", "right-pw1");
                var page = await Web.Get(site, "AddKey.aspx");
                await Ajax(site, page, "AddKey", "DetermineModules", "{\"project\":\"SampleProject\",\"activationType\":\"MA\"}");
                // Choosing activation type MA is a postback of ddlActivation, done before the
                // module is chosen by Ajax.
                page = await Web.Post(site, page, Web.Values("__EVENTTARGET", "ddlActivation", "ddlActivation", "MA", "ddlProjects", "SampleProject"));
                await Ajax(site, page, "AddKey", "ModuleChange", "{\"module\":\"SMP02\"}");
                try
                {
                    page = await Web.Post(site, page, Web.Values("hfBtnAction", "save", "tbEntrykey", key, "tbMaxTries", "4"));
                    Assert.Equal("The key has been saved.", Label(page, "lblError"));
                    Assert.Equal(1, Convert.ToInt32(Db.Scalar("select count(*) from tblWASActivation where EntryKey = @k and Projectname = 'SampleProject' " +
                        "and ModuleID = 'SMP02' and Keytype = 2 and MaxTries = 4", "@k", key)));

                    page = await Web.Post(site, page, Web.Values("hfBtnAction", "save", "tbEntrykey", key));
                    Assert.Equal("This key already exists.", Label(page, "lblError"));
                    // Counted without the project filter, so a second row under any project would
                    // fail the test.
                    Assert.Equal(1, Convert.ToInt32(Db.Scalar("select count(*) from tblWASActivation where EntryKey = @k", "@k", key)));
                }
                finally
                {
                    Db.Scalar("delete from tblWASActivation where EntryKey = @k", "@k", key);
                }
            }
        }

        /// <summary>
        /// A manual request for a key with tries left stores the request, the sent key, the
        /// installation code and a history entry, and counts one try.
        /// </summary>
        [Fact]
        public async Task ManualActivationRequestIsStoredAndAnswered()
        {
            using (new TestUser("admin", "right-pw1"))
            {
                string key = Db.Unique("MAN-"), customer = Db.Unique("Customer ");
                string fields = Path.Combine(Web.Root, "web", "pagecontent", "ManuallyRequests.xml"), defaults = File.ReadAllText(fields);
                // The key is inserted directly with MaxTries 3 and Tries 0, so one activation is
                // allowed.
                Db.Scalar("insert into tblWASActivation (Projectname, ModuleID, EntryKey, Keytype, MaxTries, Tries) values ('DemoProject', 'DEMO01', @k, 2, 3, 0)", "@k", key);
                try
                {
                    var site = await Web.LoggedIn("admin", "right-pw1");
                    var page = await Web.Get(site, "AddActivationRequest.aspx");
                    page = await Web.Post(site, page, Web.Values("hfBtnAction", "save", "ddlProjects", "DemoProject", "tbEntrykey", key, "tbCustomername", customer,
                        "chkCopyProtection", "on", "ddmbHF", "#r_r#0#c_c#4#v_v#0A1B2C3D"));
                    Assert.Equal("", Label(page, "lblError"));
                    string sent = Regex.Match(Label(page, "lblKeys"), KeyPattern).Value;
                    Assert.NotEqual("", sent);

                    object request = Db.Scalar("select idWASRequest from tblWASRequest where TheKey = @k and Customername = @c and Projectname = 'DemoProject'", "@k", key, "@c", customer);
                    Assert.NotNull(request);
                    // The key shown on the page must be the one recorded as sent for this request.
                    Assert.Equal(sent, Db.Scalar("select Sentkey from tblAnswer where idxWASRequest = @r", "@r", request));
                    Assert.Equal("0A1B2C3D", Db.Scalar("select Instcode from tblInstcode where idxWASRequest = @r and Code = 1", "@r", request));
                    Assert.NotNull(Db.Scalar("select idHistory from tblHistory where idxWASRequest = @r", "@r", request));
                    // Tries goes from 0 to 1 for the one manual activation.
                    Assert.Equal(1, Convert.ToInt32(Db.Scalar("select Tries from tblWASActivation where EntryKey = @k", "@k", key)));

                    // a default project of pagecontent/ManuallyRequests.xml comes with its own modules
                    File.WriteAllText(fields, defaults.Replace("<LanguageID>85</LanguageID><DefaultValue>", "<LanguageID>85</LanguageID><DefaultValue>SampleProject"));
                    // A new login and GET are needed for the page to read the changed defaults.
                    page = await Web.Get(await Web.LoggedIn("admin", "right-pw1"), "AddActivationRequest.aspx");
                    Assert.Equal(new[] { "SMP01", "SMP02" }, Options(page, "ddlModules"));
                }
                finally
                {
                    // Restores the original file text so later tests see the default fields.
                    File.WriteAllText(fields, defaults);
                    Db.Scalar("delete from tblWASActivation where EntryKey = @k", "@k", key);
                }
            }
        }

        /// <summary>
        /// A key whose tries are used up (MaxTries 1, Tries 1) is first refused with a question to
        /// raise MaxTries; posting the confirmation creates the key and raises MaxTries by one, to
        /// 2.
        /// </summary>
        [Fact]
        public async Task ManualActivationOfAUsedUpKeyRaisesItsMaxTriesWhenConfirmed()
        {
            using (new TestUser("admin", "right-pw1"))
            {
                string key = Db.Unique("MAX-");
                Db.Scalar("insert into tblWASActivation (Projectname, ModuleID, EntryKey, Keytype, MaxTries, Tries) values ('DemoProject', 'DEMO01', @k, 2, 1, 1)", "@k", key);
                try
                {
                    var site = await Web.LoggedIn("admin", "right-pw1");
                    var page = await Web.Get(site, "AddActivationRequest.aspx");
                    var form = Web.Values("hfBtnAction", "save", "tbEntrykey", key, "tbCustomername", "Customer M", "chkCopyProtection", "on", "ddmbHF", "#r_r#0#c_c#4#v_v#0A1B2C3D");
                    page = await Web.Post(site, page, form);
                    // The hidden field tells the page script that the question must be asked.
                    Assert.Equal("true", Site.HiddenField(page.Html, "ctl00$ContentPlaceHolder1$hfRaiseMaxTries"));
                    Assert.Equal("", Label(page, "lblKeys"));
                    Assert.StartsWith("The activation failed", Label(page, "lblError"));   // what stays when the user answers No
                    Assert.Contains("addEventListener(\"load\", arRaiseMaxTries)", page.Html);  // asked once the form is complete

                    // The second post repeats the same form, with no button action and with the
                    // confirmation answer set, as the page script posts it after Yes.
                    form["hfBtnAction"] = "";
                    form["hfRaiseMaxTriesConfirmResult"] = "create";
                    page = await Web.Post(site, page, form);
                    Assert.Matches(KeyPattern, Label(page, "lblKeys"));
                    Assert.Equal("", Label(page, "lblError"));
                    // MaxTries goes from 1 to 2.
                    Assert.Equal(2, Convert.ToInt32(Db.Scalar("select MaxTries from tblWASActivation where EntryKey = @k", "@k", key)));
                }
                finally
                {
                    Db.Scalar("delete from tblWASActivation where EntryKey = @k", "@k", key);
                }
            }
        }

        /// <summary>
        /// A tamper detection key for SampleProject is created and shown as the only content of
        /// lblKeys.
        /// </summary>
        [Fact]
        public async Task TamperDetectionKeyIsCreated()
        {
            using (new TestUser("admin", "right-pw1"))
            {
                var site = await Web.LoggedIn("admin", "right-pw1");
                var page = await Web.Get(site, "TamperDetection.aspx");
                page = await Web.Post(site, page, Web.Values("hfBtnAction", "create", "ddlProjects", "SampleProject", "ddlTamperDetection", "reset global",
                    "tbInstCode", "0A1B2C3D", "tbDays", "5"));
                Assert.Equal("", Label(page, "lblError"));
                // Anchored, so lblKeys must hold exactly one key and nothing else.
                Assert.Matches("^" + KeyPattern + "$", Label(page, "lblKeys"));
            }
        }
    }
}
