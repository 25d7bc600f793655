/*
 * Checks the shell and routing of the shared Site: the root page, stream URLs when no
 * authentication provider is configured, error pages and the developers page. A second collection,
 * "Fresh site", gets its own Site instance through an xUnit collection fixture, so CaseTests runs
 * against a site the shared tests have not changed.
 */
using System.Net;
using Xunit;

namespace Pulse.Tests
{
    [Collection("Site")]
    public class ShellTests
    {
        private readonly Site site;

        public ShellTests(Site site)
        {
            this.site = site;
        }

        [Fact]
        public void RootAnswersTheShell()
        {
            var html = site.GetText("/");
            Assert.Contains("id=\"content\"", html);
            Assert.Contains("/common/resources", html);
        }

        [Fact]
        public void StreamUrlEndsAtInitialConfigurationWhenNoAuthenticationProviders()
        {
            // Configure with no arguments leaves the site without authentication providers. The
            // finally block restores the built-in one for the shared site.
            site.Configure();
            try
            {
                var response = site.Get("/streams/my/activities");
                Assert.Equal(HttpStatusCode.Found, response.StatusCode);
                // A non-ajax request is redirected to the hash-bang form of the same path, while
                // the ajax request answers with a pointer to InitialConfig.
                Assert.Equal("/#!streams/my/activities", response.Headers.Location.OriginalString);
                Assert.Contains("/Settings/InitialConfig?ajax=true", site.GetText("/streams/my/activities?ajax=true"));
                // The database is already configured, so the wizard starts at Authentication.
                Assert.Contains("/#!Settings/Authentication?init=true", site.GetText("/Settings/InitialConfig?ajax=true"));
            }
            finally
            {
                site.Configure(Site.Builtin);
            }
        }

        [Fact]
        public void ErrorPageRendersOnConfiguredDatabase()
        {
            // Both the E404 and the bare 404 view names render the not-found page.
            Assert.Contains("Page not found", site.GetText("/E/E404"));
            Assert.Contains("Page not found", site.GetText("/E/404?ajax=true"));
        }

        [Fact]
        public void DevelopersShowsTheHelpPage()
        {
            Assert.Contains("Pulse for developers", site.GetText("/developers?ajax=true"));
        }
    }

    [CollectionDefinition("Fresh site")]
    public class FreshSiteCollection : ICollectionFixture<Site>
    {
    }

    [Collection("Fresh site")]
    public class CaseTests
    {
        private readonly Site site;

        public CaseTests(Site site)
        {
            this.site = site;
        }

        [Fact]
        public void LowercaseUrlsFindTheirViews()
        {
            Assert.Contains("Upgrading", site.GetText("/error/upgrading?ajax=true"));
        }
    }
}
