/*
 * Exercises the settings area of the web UI through the shared Site fixture. It covers the
 * first-run configuration wizard on a separately started copy of the app, rendering of stored
 * settings and administration pages, log search and paging, and CSV user import. Most tests
 * request pages through page, which adds the ajax flag, and they read or write the fixture's
 * database directly to set up state. Tests that overwrite the stored Settings row restore the
 * built-in provider configuration in a finally block, because every class in the Site collection
 * shares one site and database.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xunit;

namespace Pulse.Tests
{
    [Collection("Site")]
    public class SettingsTests
    {
        /// <summary>
        /// Stored settings JSON holding the built-in provider, a federated provider and a domain
        /// security provider, each tagged with $type. The AccountSyncTaskPeriod of 01:30:00 is
        /// expected on the General page as 90 minutes.
        /// </summary>
        private const string settings = "{\"SiteUrl\":\"http://pulse.test\",\"SupportedLanguagesList\":[\"en\",\"fr\"],\"AccountSyncEnabled\":true,\"AccountSyncTaskPeriod\":\"01:30:00\","
            + "\"AuthenticationProviders\":[" + Site.Builtin + ",{\"$type\":\"Pulse.FederatedAuthenticationProviderDescription, Pulse.Web.UI\",\"IssuerUrl\":\"https://sts.test/\",\"IssuerName\":\"STS\",\"IssuerCertThumbprint\":\"AB12\"}],"
            + "\"DomainSecurityProviders\":[{\"$type\":\"Pulse.AllowedDomainsSecurityProviderDescription, Pulse.Web.UI\",\"Domains\":\"wiki.test\"}]}";
        private readonly Site site;

        public SettingsTests(Site site)
        {
            this.site = site;
        }

        /// <summary>
        /// Appends the ajax flag with &amp; when the name already has a query and with ? otherwise,
        /// so "Log?page=1" becomes /Settings/Log?page=1&amp;ajax=true.
        /// </summary>
        private string page(string name)
        {
            return site.GetText("/Settings/" + name + (name.Contains("?") ? "&" : "?") + "ajax=true");
        }

        [Fact]
        public void InitialConfigurationLeadsThroughDatabaseQueueAndAuthentication()
        {
            // Walks five directories up from the test output to reach the folder holding scripts
            // and src. Both are copied into the data directory so that Web.config can be edited
            // without touching the source tree.
            var root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../.."));
            var copy = Path.Combine(site.DataDirectory, "copy");
            Directory.CreateDirectory(copy + "/src");
            run("cp -r " + root + "/scripts " + copy + " && cp -r " + root + "/src/Pulse.Web.UI " + copy + "/src");
            var config = copy + "/src/Pulse.Web.UI/Web.config";
            var lines = System.IO.File.ReadAllLines(config);
            // Binding to port 0 lets the OS pick a free port. The port is released at once so the
            // started app can claim a number next to it.
            var listener = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var client = new HttpClient { Timeout = TimeSpan.FromMinutes(2) };
            // The lambda captures port, so it follows the increment made before each start. Every
            // wizard request carries init=true and ajax=true.
            Func<string, string> get = url => client.GetStringAsync("http://127.0.0.1:" + port + url + "?init=true&ajax=true").Result;
            // The first pass keeps no connection string. The second keeps lines containing "Pulse"
            // in quotes, so the database entry survives while the queue entry is still removed.
            foreach (var kept in new[] { "", "\"Pulse\"" })
            {
                // Precedence makes this (neither the Pulse nor the Queue entry) or (kept is set
                // and the line contains it). On the first pass both add lines are therefore
                // dropped.
                System.IO.File.WriteAllLines(config, lines.Where(x => !x.Contains("<add name=\"Pulse\"") && !x.Contains("<add name=\"Queue\"") || kept != "" && x.Contains(kept)));
                // ++port runs before the call, so the first pass starts on the free port plus one
                // and the second on plus two. The stop script later receives the same value.
                run(copy + "/scripts/start " + ++port + " " + copy + "/data");
                try
                {
                    if (kept == "")
                    {
                        // With no database configured, the wizard starts at the Database step, and
                        // the Queue page sends back to InitialConfig instead of rendering.
                        Assert.Contains("/#!Settings/Database?init=true", get("/Settings/InitialConfig"));
                        Assert.Contains("Step 1 of 3", get("/Settings/Database"));
                        Assert.Contains("/#!Settings/InitialConfig", get("/Settings/Queue"));
                    }
                    else
                    {
                        // With the database connection kept, InitialConfig skips to Queue, whose
                        // server field is prefilled with this machine's host name.
                        Assert.Contains("/#!Settings/Queue?init=true", get("/Settings/InitialConfig"));
                        Assert.Contains("value=\"" + Dns.GetHostName() + "\"", get("/Settings/Queue"));
                    }
                    // Authentication is the last of the three steps in both passes.
                    Assert.Contains("Step 3 of 3", get("/Settings/Authentication"));
                }
                finally
                {
                    run(copy + "/scripts/stop " + port);
                }
            }
            // The shared site is already configured, so InitialConfig sends straight to the
            // settings root.
            Assert.Contains("'/#!Settings'", page("InitialConfig"));
        }

        [Fact]
        public void StoredSettingsKeepTheirProviderTypes()
        {
            // INSERT OR REPLACE overwrites any existing Settings row. The CdnConfigs row is
            // written in the same statement and checked on the Cdn page.
            site.Database.Execute("INSERT OR REPLACE INTO Setting (Name, Value) VALUES ('Settings', @p0), ('CdnConfigs', '[{\"Id\":\"cdn-1\",\"ForDocument\":true}]')", settings);
            try
            {
                var general = page("General");
                Assert.Contains("value=\"http://pulse.test\"", general);
                Assert.Contains("value=\"en,fr\"", general);
                Assert.Contains("name=\"AccountSyncPeriod\" value=\"90\"", general);
                // (.|\n)* lets the pattern span lines between the section title and the field. The
                // federated input's name has a prefix before :IssuerUrl, which [^"]* absorbs.
                Assert.Matches("WS-Federation(.|\\n)*Issuer URL \\*\\s*<input type=\"text\" name=\"[^\"]*:IssuerUrl\" value=\"https://sts.test/\"", page("Authentication"));
                Assert.Matches("Allowed domains(.|\\n)*Domains \\*\\s*<input type=\"text\" name=\"Domains\" value=\"wiki.test\"", page("EmbedSecurity"));
                Assert.Contains("cdn-1", page("Cdn"));
            }
            finally
            {
                // Restores the built-in-only settings so later tests in the shared collection
                // still sign in normally.
                site.Configure(Site.Builtin);
            }
        }

        [Fact]
        public void AdministrationPagesRender()
        {
            var certificate = new System.Security.Cryptography.X509Certificates.X509Certificate2(Convert.FromBase64String(
                "MIIBbzCCARWgAwIBAgIUWcwYVY48dmW1a69FZfckQ/38clQwCgYIKoZIzj0EAwIwDDEKMAgGA1UEAwwBUjAgFw0yNjEyMTAxNzI3NDhaGA8yMTI2MTExNjE3Mjc0OFowDDEKMAgGA1UEAwwBUjBZMBMGByqGSM49AgEGCCqGSM49AwEHA0IABB9iOBiSivEX9ViAbz9KMQSUa95yJwixCJnZ23v3KyplVeNkjDYPD4u0Q/SKITdQg0cgGSg1gUtea7/7JO8Mh+ajUzBRMB0GA1UdDgQWBBTOGq8qgGWvsACL8a0+ENuR/1CG2jAfBgNVHSMEGDAWgBTOGq8qgGWvsACL8a0+ENuR/1CG2jAPBgNVHRMBAf8EBTADAQH/MAoGCCqGSM49BAMCA0gAMEUCIQDMLgdTNkag9IAMBKTIRwBUnNMeHYW2GyRnHewLWICNTAIgXHXr2gqIAe90l0A87DcI21qsjCQQbeDkgnsuTk0F7qM="));
            // Checked before the certificate row exists. After the insert, the same page must show
            // the thumbprint computed from the raw bytes.
            Assert.Contains("has no root certificate", page("Certificate"));
            site.Database.Execute("INSERT INTO Certificate (Name, Data) VALUES ('Root', @p0)", certificate.RawData);
            // Only the group with CanViewPublicContent set to 1 is expected among the suggested
            // feeds.
            site.Database.Execute("INSERT INTO SecurityGroup (GroupId, Name, CanViewPublicContent) VALUES (@p0, 'Staff', 1), (@p1, 'Guests', 0)", Guid.NewGuid(), Guid.NewGuid());
            Assert.Contains(certificate.Thumbprint, page("Certificate"));
            var suggested = page("SuggestedFeeds");
            Assert.Contains("Staff", suggested);
            Assert.DoesNotContain("Guests", suggested);
            // The Queue and Database forms default their server field to the machine name.
            Assert.Contains("value=\"" + Environment.MachineName + "\"", page("Queue"));
            Assert.Contains("value=\"" + Environment.MachineName + "\"", page("Database"));
            Assert.Contains(">Built-in login</option>", page("GroupAdministration"));
            var index = page("Index");
            Assert.StartsWith("<div class=\"subheading\">", index);
            // Requests every settings page linked from the index, so each one is rendered at least
            // once.
            foreach (var link in Regex.Matches(index, "href=\"/Settings/(\\w+)\"").Cast<Match>())
                page(link.Groups[1].Value);
            // License and ManualActivation are expected to answer 404 rather than render.
            Assert.Equal(HttpStatusCode.NotFound, site.Get("/Settings/License?ajax=true").StatusCode);
            Assert.Equal(HttpStatusCode.NotFound, site.Get("/Settings/ManualActivation?ajax=true").StatusCode);
        }

        [Fact]
        public void LogShowsTracedErrorsNewestFirstByPhraseAndType()
        {
            // The 404 from License leaves a traced entry that a lower-case phrase with type 2
            // still finds, so phrase matching ignores case.
            site.Get("/Settings/License?ajax=true");
            Assert.Contains("SettingsController.License", page("Log?phrase=settingscontroller.license&type=2"));
            // Entries 0 to 52 get type 4, and entries 53 and 54 get type 2; all share one
            // timestamp. The trailing period keeps "entry 5." from matching inside "entry 52.".
            for (int i = 0; i < 55; i++)
                site.Database.Execute("INSERT INTO Log (TimeUtc, EventType, EventId, Source, Message) VALUES ('2020-01-01T00:00:00Z', @p0, 1, 'Test', @p1)", i < 53 ? 4 : 2, "paged entry " + i + ".");
            var first = page("Log?phrase=PAGED+entry&type=4");
            // 53 type-4 entries at 50 per page leave 50 on the first page and 3 (entries 0 to 2)
            // on the second. Entry 52 appearing before 51 shows newest first even among equal
            // timestamps.
            Assert.Equal(50, Regex.Matches(first, "class=\"log-entry\"").Count);
            Assert.True(first.IndexOf("entry 52.") < first.IndexOf("entry 51."));
            // The Older link carries the next page index and keeps phrase and type exactly as
            // given, HTML-encoded.
            Assert.Contains("?page=1&amp;phrase=PAGED+entry&amp;type=4\">Older", first);
            var second = page("Log?page=1&phrase=paged+entry&type=4");
            Assert.Equal(3, Regex.Matches(second, "class=\"log-entry\"").Count);
            Assert.Contains("entry 0.", second);
            Assert.DoesNotContain("Older", second);
            // The type filter keeps both type-2 entries off both pages.
            Assert.DoesNotContain("entry 53.", first + second);
        }

        /// <summary>
        /// Posts a multipart import form with the invite flag, a message containing an ampersand
        /// and a non-ASCII letter, and the CSV when it is not null. It returns "ok" when the
        /// response script points to the success page. Otherwise it loads the error page named by
        /// the script and returns the text of its error element; that target already carries a
        /// query, so the ajax flag is appended with &amp;.
        /// </summary>
        private string import(string csv, string invite = "")
        {
            var form = new MultipartFormDataContent { { new StringContent(invite), "chkSendInvite" }, { new StringContent("Hello & welcome, Zoë"), "txtMessage" } };
            if (csv != null)
                form.Add(new ByteArrayContent(System.Text.Encoding.UTF8.GetBytes(csv)), "userData", "users.csv");
            var script = site.Client.PostAsync("/Settings/UserDataImport?ajax=true", form).Result.Content.ReadAsStringAsync().Result;
            var target = Regex.Match(script, "'/#!(Settings/[^']*)'").Groups[1].Value;
            return target == "Settings/UserDataImportSuccess" ? "ok" : Regex.Match(site.GetText("/" + target + "&ajax=true"), "class=\"error\">([^<]*)<").Groups[1].Value;
        }

        [Fact]
        public void ImportCreatesOrUpdatesUsersAndInvitesNewOnes()
        {
            // The first import has the expected header order, a quoted value containing a comma,
            // CRLF endings and invitations turned on.
            Assert.Equal("ok", import("DisplayName,EmailAddress,UserName\r\n\"Lee, Ann\",ann@test.org,ann.lee\r\n", "on"));
            // Columns come in another order with LF endings. The upper-case user name matches the
            // existing account and updates its name and email, while the second row creates a new
            // account without an invitation.
            Assert.Equal("ok", import("UserName,DisplayName,EmailAddress\nANN.LEE,Ann Lee,ann@test.com\nbo,Bo,bo@test.com\n"));
            // ORDER BY ExternalKey puts the updated account first and the new one second.
            var accounts = site.Database.Query("SELECT DisplayName, EmailAddress, InviteCode, InvitePending FROM Account a JOIN ExternalSystemLink e ON e.AccountId = a.AccountId WHERE ExternalKey IN ('ann.lee', 'bo') ORDER BY ExternalKey",
                x => new[] { x.GetString(0), x.GetString(1), x.GetString(2), x.GetInt64(3).ToString() });
            Assert.Equal(new[] { "Ann Lee", "ann@test.com" }, accounts[0].Take(2));
            // The new account is marked invite pending even though no invitation mail was sent for
            // it.
            Assert.Equal("1", accounts[1][3]);
            // Exactly one mail goes to the address from the first import. Its body after the first
            // blank line is base64 UTF-8, decoded to check the message and the register link with
            // the stored invite code.
            var mail = Directory.GetFiles(Path.Combine(site.DataDirectory, "Mail")).Select(System.IO.File.ReadAllText).Single(x => x.Contains("To: ann@test.org"));
            mail = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(mail.Substring(mail.IndexOf("\r\n\r\n"))));
            Assert.Contains("Hello & welcome, Zoë", mail);
            Assert.Contains("/Register?code=" + accounts[0][2], mail);
            Assert.DoesNotContain(Directory.GetFiles(Path.Combine(site.DataDirectory, "Mail")), x => System.IO.File.ReadAllText(x).Contains("bo@test.com"));
        }

        [Fact]
        public void ImportErrorsTellWhatToFix()
        {
            // Each call checks one message: missing file, blank file, unclosed quote, wrong value
            // count, wrong header, malformed email and blank user name.
            Assert.Equal("There was a problem importing your users.", import(null));
            Assert.Equal("The file is empty: its first line must name the columns.", import("\n\n"));
            Assert.Equal("The quoted value that starts on line 2 has no closing quote.", import("DisplayName,EmailAddress,UserName\nX,\"x@test.com,x\n"));
            Assert.Equal("Line 3 has 2 values, but the first line names 3 columns.", import("DisplayName,EmailAddress,UserName\nA,a@test.com,a\nB,b@test.com\n"));
            Assert.Equal("The first line of the file must name the columns DisplayName, EmailAddress and UserName.", import("Name,EmailAddress,UserName\nA,a@test.com,a\n"));
            Assert.Equal("Line 2 has no valid EmailAddress.", import("DisplayName,EmailAddress,UserName\nA,A <a@test.com>,a\n"));
            Assert.Equal("Line 2 has no UserName.", import("DisplayName,EmailAddress,UserName\nA,a@test.com, \n"));
            // The error page HTML-encodes the e parameter it displays.
            Assert.Contains("&amp; &quot;fix&quot;", page("UserDataImportError?e=%26+%22fix%22"));
        }

        /// <summary>
        /// Runs the command through /bin/sh -c, wrapped in double quotes. It blocks until the shell
        /// exits, so copies and start or stop scripts finish before the next step.
        /// </summary>
        private static void run(string command)
        {
            using (var process = Process.Start(new ProcessStartInfo("/bin/sh", "-c \"" + command + "\"") { UseShellExecute = false }))
            {
                process.WaitForExit();
            }
        }
    }
}
