using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using Pulse.Data;
using Xunit;

namespace Pulse.Tests
{
    /// <summary>
    /// The site, started with the README's start on a free loopback port, over its own fresh data folder.
    /// </summary>
    public class Site : IDisposable
    {
        public const string Builtin = "{\"$type\":\"Pulse.BuiltinAuthenticationProviderDescription, Pulse.Web.UI\",\"Id\":\"7f9c1e3a-0000-4000-8000-000000000001\"}";

        private static readonly string root = findRoot();
        private readonly int port;

        public Site()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            DataDirectory = Path.Combine(Path.GetTempPath(), "pulse-test-" + Guid.NewGuid().ToString("N"));
            Database = new Database("Data Source=" + Path.Combine(DataDirectory, "Pulse.db"));
            Configure(Builtin);
            run("start", port + " " + DataDirectory);
            Client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }) { BaseAddress = new Uri("http://127.0.0.1:" + port), Timeout = TimeSpan.FromMinutes(2) };
        }

        public string DataDirectory { get; private set; }
        public Database Database { get; private set; }
        public HttpClient Client { get; private set; }

        /// <summary>Stores site settings whose authentication providers are the given JSON objects (none: null).</summary>
        public void Configure(params string[] authenticationProviders)
        {
            var providers = authenticationProviders.Length == 0 ? "null" : "[" + string.Join(",", authenticationProviders) + "]";
            Database.Execute("INSERT OR REPLACE INTO Setting (Name, Value) VALUES ('Settings', @p0)", "{\"AuthenticationProviders\":" + providers + "}");
        }

        public HttpResponseMessage Get(string url)
        {
            return Client.GetAsync(url).Result;
        }

        public string GetText(string url)
        {
            var response = Get(url);
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            return response.Content.ReadAsStringAsync().Result;
        }

        public void Dispose()
        {
            run("stop", port.ToString());
        }

        private static void run(string script, string arguments)
        {
            using (var process = Process.Start(new ProcessStartInfo(Path.Combine(root, "scripts", script), arguments) { UseShellExecute = false }))
            {
                process.WaitForExit();
            }
        }

        private static string findRoot()
        {
            var directory = AppDomain.CurrentDomain.BaseDirectory;
            while (!System.IO.File.Exists(Path.Combine(directory, "scripts", "start")))
                directory = Path.GetDirectoryName(directory.TrimEnd('/'));
            return directory;
        }
    }

    [CollectionDefinition("Site")]
    public class SiteCollection : ICollectionFixture<Site>
    {
    }
}
