/*
 * Starts the web site as a separate process on a free loopback port, over a database file in a new
 * temporary folder, for tests that drive it over HTTP. The constructor writes the settings row
 * before running the start script, so the site starts with only the built-in provider. Tests then
 * insert rows through Database and send requests through Client or through the clients that
 * NewClient and SignIn return. Dispose runs the stop script for the same port. Parallel test runs
 * are turned off because every test in the "Site" collection shares this one site and its single
 * settings row.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using Pulse.Backend;
using Pulse.Data;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Pulse.Tests
{
    /// <summary>
    /// The site, started with the README's start on a free loopback port, over its own fresh data folder.
    /// </summary>
    public class Site : IDisposable
    {
        /// <summary>
        /// The site reads this JSON object as a provider description whose Id is BuiltinId. The
        /// same id goes into login links and the sign-in form.
        /// </summary>
        public const string BuiltinId = "7f9c1e3a-0000-4000-8000-000000000001";
        public const string Builtin = "{\"$type\":\"Pulse.BuiltinAuthenticationProviderDescription, Pulse.Web.UI\",\"Id\":\"" + BuiltinId + "\"}";

        /// <summary>
        /// Worked out once per test process, by walking up from the test output folder.
        /// </summary>
        private static readonly string root = findRoot();
        private readonly int port;

        public Site()
        {
            // Binding to port 0 lets the operating system choose a free port. The listener is
            // stopped right away so that the site can bind that port itself.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // The "N" format gives 32 hex digits with no hyphens, so each run gets a folder name
            // of its own.
            DataDirectory = Path.Combine(Path.GetTempPath(), "pulse-test-" + Guid.NewGuid().ToString("N"));
            Database = new Database("Data Source=" + Path.Combine(DataDirectory, "Pulse.db"));
            // The settings are written before the site starts, so its first read already finds the
            // built-in provider.
            Configure(Builtin);
            // run blocks until the script exits, so the client below is only created after the
            // start script has finished.
            run("start", port + " " + DataDirectory);
            // Redirects are not followed, so tests can check 302 responses and their Location
            // headers.
            Client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }) { BaseAddress = new Uri("http://127.0.0.1:" + port), Timeout = TimeSpan.FromMinutes(2) };
        }

        public string DataDirectory { get; private set; }
        public Database Database { get; private set; }
        public HttpClient Client { get; private set; }

        /// <summary>Stores site settings whose authentication providers are the given JSON objects (none: null).</summary>
        public void Configure(params string[] authenticationProviders)
        {
            // An empty call stores JSON null. Configure(Builtin) stores
            // {"AuthenticationProviders":[{...}]}.
            var providers = authenticationProviders.Length == 0 ? "null" : "[" + string.Join(",", authenticationProviders) + "]";
            // SQLite's INSERT OR REPLACE replaces a row that clashes on a unique constraint
            // instead of failing.
            Database.Execute("INSERT OR REPLACE INTO Setting (Name, Value) VALUES ('Settings', @p0)", "{\"AuthenticationProviders\":" + providers + "}");
        }

        /// <summary>Stores site settings: the built-in provider and the given JSON members.</summary>
        public void ConfigureWith(string members)
        {
            // members is spliced in as raw JSON text. For example, "\"EnableClientAccess\":true"
            // gives {"EnableClientAccess":true,"AuthenticationProviders":[...builtin...]}.
            Database.Execute("INSERT OR REPLACE INTO Setting (Name, Value) VALUES ('Settings', @p0)", "{" + members + ",\"AuthenticationProviders\":[" + Builtin + "]}");
        }

        /// <summary>Stores a user (employee or customer) with a built-in login and e-mail userName@example.com; returns its id.</summary>
        public Guid CreateUser(string userName, string password, bool employee = true)
        {
            // The account gets its own feed, so every user has a stream under /streams/{feedId}.
            Guid id = Guid.NewGuid(), feedId = Guid.NewGuid();
            Database.Execute("INSERT INTO Feed (FeedId, Name, EntityTypeId) VALUES (@p0, @p1, @p2)", feedId, userName, DatabaseConstants.EntityTypes.User);
            Database.Execute("INSERT INTO Account (AccountId, FeedId, DisplayName, EmailAddress) VALUES (@p0, @p1, @p2, @p2 || '@example.com')", id, feedId, userName);
            Database.Execute("INSERT INTO GroupMember (GroupId, AccountId) VALUES (@p0, @p1)", employee ? DatabaseConstants.GroupIds.Employees : DatabaseConstants.GroupIds.AllUsers, id);
            // Links the account to the built-in provider, keyed by the user name, so a sign-in
            // with that name and BuiltinId finds this account.
            Database.Execute("INSERT INTO ExternalSystemLink (AccountId, AuthenticationProviderId, ExternalSystem, ExternalKey) VALUES (@p0, @p1, 'AccountProvider/Id', @p2)", id, BuiltinId, userName);
            // Stores the password through the same service the site uses.
            new AccountService(Database).UpdateInternalLogin(userName, password);
            return id;
        }

        /// <summary>The feed of an account.</summary>
        public Guid FeedOf(Guid accountId)
        {
            // The column is read as text and parsed. The cast throws if no row matches.
            return new Guid((string)Database.Scalar("SELECT FeedId FROM Account WHERE AccountId = @p0", accountId));
        }

        /// <summary>A client with its own cookies, not following redirects.</summary>
        public HttpClient NewClient()
        {
            // Each client gets its own cookie container, so a sign-in cookie stays with that
            // client and does not leak into the shared anonymous Client.
            return new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, CookieContainer = new CookieContainer() }) { BaseAddress = Client.BaseAddress, Timeout = Client.Timeout };
        }

        /// <summary>A new client signed in as the login page does it.</summary>
        public HttpClient SignIn(string userName, string password)
        {
            var client = NewClient();
            // Posts the same fields the login page sends. .Result blocks until the response
            // arrives.
            var response = client.PostAsync("/common/loginpost", Form("txtUserName", userName, "txtPassword", password, "authentication-provider-id", BuiltinId)).Result;
            // An empty body counts as a successful sign-in.
            Assert.Equal("", response.Content.ReadAsStringAsync().Result);
            return client;
        }

        /// <summary>
        /// Takes name/value pairs in turn. Form("a","1","b","2") encodes a=1&amp;b=2. An odd count
        /// throws when it reads the missing value.
        /// </summary>
        public static FormUrlEncodedContent Form(params string[] namesAndValues)
        {
            var fields = new List<KeyValuePair<string, string>>();
            for (int i = 0; i < namesAndValues.Length; i += 2)
                fields.Add(new KeyValuePair<string, string>(namesAndValues[i], namesAndValues[i + 1]));
            return new FormUrlEncodedContent(fields);
        }

        public HttpResponseMessage Get(string url)
        {
            // Uses the shared client, which has not signed in.
            return Client.GetAsync(url).Result;
        }

        public string GetText(string url)
        {
            var response = Get(url);
            // Asserts 200 before reading the body, so a redirect or error fails the test here.
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            return response.Content.ReadAsStringAsync().Result;
        }

        public void Dispose()
        {
            run("stop", port.ToString());
        }

        private static void run(string script, string arguments)
        {
            // Runs root/scripts/<script> directly, without a shell, and waits for it to exit.
            using (var process = Process.Start(new ProcessStartInfo(Path.Combine(root, "scripts", script), arguments) { UseShellExecute = false }))
            {
                process.WaitForExit();
            }
        }

        private static string findRoot()
        {
            var directory = AppDomain.CurrentDomain.BaseDirectory;
            // Trims the trailing '/' so that GetDirectoryName moves up one level instead of only
            // dropping the slash.
            while (!System.IO.File.Exists(Path.Combine(directory, "scripts", "start")))
                directory = Path.GetDirectoryName(directory.TrimEnd('/'));
            return directory;
        }
    }

    /// <summary>
    /// xUnit creates one Site for all classes marked [Collection("Site")] and disposes it after the
    /// last of them.
    /// </summary>
    [CollectionDefinition("Site")]
    public class SiteCollection : ICollectionFixture<Site>
    {
    }
}
