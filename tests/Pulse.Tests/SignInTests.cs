/*
 * Drives the sign-in flows of the shared Site over HTTP: login forms, credential checks, logout,
 * impersonation, the OAuth client grant, password reset, invitation codes, language choice and
 * redirects to outside URLs. The static helpers block on each async call and return either text or
 * the Location header, so each test reads as a plain sequence of requests. Site.SignIn and
 * Site.NewClient supply separate clients, which lets one test hold several sessions at once. Tests
 * that change site settings restore Site.Builtin in finally, because every class in the collection
 * shares the site and its database.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xunit;

namespace Pulse.Tests
{
    [Collection("Site")]
    public class SignInTests
    {
        /// <summary>
        /// OAuth query: client_id matches the ClientApp row inserted by the access-token test, and
        /// redirect_uri is the URL-encoded registered callback. state must come back unchanged.
        /// </summary>
        private const string app = "client_id=11111111-2222-3333-4444-555555555555&redirect_uri=http%3A%2F%2Fapp.example%2Fcb&state=s1";
        private readonly Site site;

        public SignInTests(Site site)
        {
            this.site = site;
        }

        private static string text(HttpResponseMessage response)
        {
            return response.Content.ReadAsStringAsync().Result;
        }

        private static string location(HttpResponseMessage response)
        {
            return response.Headers.Location.OriginalString;
        }

        private static HttpResponseMessage get(HttpClient client, string url)
        {
            return client.GetAsync(url).Result;
        }

        private static HttpResponseMessage send(HttpClient client, HttpRequestMessage request)
        {
            return client.SendAsync(request).Result;
        }

        /// <summary>
        /// Returns the start URL the site chooses for the client's current user, which shows who is
        /// signed in.
        /// </summary>
        private static string start(HttpClient client)
        {
            return text(get(client, "/streams/start?ajax=true"));
        }

        private static HttpResponseMessage postForm(HttpClient client, string url, params string[] form)
        {
            return client.PostAsync(url, Site.Form(form)).Result;
        }

        private static string post(HttpClient client, string url, params string[] form)
        {
            return text(postForm(client, url, form));
        }

        [Fact]
        public void LoginPagesShowTheirForms()
        {
            var html = site.GetText("/Login");
            Assert.Contains("name=\"txtUserName\"", html);
            Assert.Contains(Site.BuiltinId, html);
            Assert.Contains("does not have access", site.GetText("/common/showloginnoaccess"));
            Assert.Contains("target=\"_top\"", site.GetText("/common/embedlogin"));
            // /common/winlogin answers with a redirect to the 401 error page.
            Assert.Equal("/E/E401", location(site.Get("/common/winlogin")));
        }

        [Fact]
        public void SignInSetsTheRequestContext()
        {
            var id = site.CreateUser("ann", "secret1");
            // An upper-case user name still signs in, and the start page is the user's own feed
            // with the topNews view.
            Assert.Equal("/streams/" + site.FeedOf(id) + "/activities?view=topNews", start(site.SignIn("ANN", "secret1")));
        }

        [Fact]
        public void LoginPostRefusesWhomItMust()
        {
            var client = site.NewClient();
            site.CreateUser("ben", "secret1");
            Assert.Contains("Invalid username or password", post(client, "/common/loginpost", "txtUserName", "ben", "txtPassword", "wrong1"));
            // Disabling the account gives the same refusal. So does removing its external link
            // while re-enabling it.
            site.Database.Execute("UPDATE Account SET Disabled = 1 WHERE DisplayName = 'ben'");
            Assert.Contains("not been given access", post(client, "/common/loginpost", "txtUserName", "ben", "txtPassword", "secret1"));
            site.Database.Execute("DELETE FROM ExternalSystemLink WHERE ExternalKey = 'ben'");
            site.Database.Execute("UPDATE Account SET Disabled = 0 WHERE DisplayName = 'ben'");
            Assert.Contains("not been given access", post(client, "/common/loginpost", "txtUserName", "ben", "txtPassword", "secret1"));

            // An account created with false is refused until EnableClientAccess is set. After that
            // it signs in and starts on the personal view.
            site.CreateUser("cid", "secret1", false);
            Assert.Contains("not been given access", post(client, "/common/loginpost", "txtUserName", "cid", "txtPassword", "secret1"));
            site.ConfigureWith("\"EnableClientAccess\":true");
            try
            {
                Assert.EndsWith("view=personal", start(site.SignIn("cid", "secret1")));
            }
            finally
            {
                site.Configure(Site.Builtin);
            }

            site.CreateUser("dan", "secret1");
            var remember = postForm(client, "/common/loginpost", "txtUserName", "dan", "txtPassword", "secret1", "chkRememberMe", "on");
            // Remember me adds an AUTH cookie whose text contains 9999.
            Assert.Contains(remember.Headers.GetValues("Set-Cookie"), cookie => cookie.Contains("AUTH=") && cookie.Contains("9999"));
        }

        [Fact]
        public void LogOutMakesTheUserAnonymousWhomForbiddenPagesSendToLogin()
        {
            site.CreateUser("eve", "secret1");
            var client = site.SignIn("eve", "secret1");
            // Logout redirects to /Login. Afterwards, an ajax request for a protected page answers
            // with script that opens /Login in the top window.
            Assert.Equal("/Login", location(get(client, "/common/logout")));
            Assert.Contains("window.open('/Login', '_top')", text(get(client, "/streams/people?ajax=true")));
            site.CreateUser("fay", "secret1", false);
            site.ConfigureWith("\"EnableClientAccess\":true");
            try
            {
                // A signed-in account created with false gets 403 for the people page instead of a
                // login redirect.
                Assert.Equal(HttpStatusCode.Forbidden, get(site.SignIn("fay", "secret1"), "/streams/people?ajax=true").StatusCode);
            }
            finally
            {
                site.Configure(Site.Builtin);
            }
        }

        [Fact]
        public void OnlyAdministratorsImpersonate()
        {
            var guy = site.CreateUser("guy", "secret1");
            var hal = site.CreateUser("hal", "secret1");
            site.Database.Execute("UPDATE Account SET IsAdministrator = 1 WHERE AccountId = @p0", hal);
            var client = site.SignIn("guy", "secret1");
            // A non-administrator asking to impersonate is sent to /streams/my and stays itself.
            // An administrator becomes the chosen account.
            Assert.Equal("/streams/my", location(get(client, "/common/impersonate?accountId=" + hal)));
            Assert.Contains(site.FeedOf(guy).ToString(), start(client));
            client = site.SignIn("hal", "secret1");
            get(client, "/common/impersonate?accountId=" + guy);
            Assert.Contains(site.FeedOf(guy).ToString(), start(client));
        }

        [Fact]
        public void ClientAppGetsAnAccessTokenThatSignsIn()
        {
            // INSERT OR IGNORE keeps the insert from failing when the row already exists in the
            // shared database.
            site.Database.Execute("INSERT OR IGNORE INTO ClientApp (ClientId, Name, RedirectUri) VALUES ('11111111-2222-3333-4444-555555555555', 'Phone app', 'http://app.example/cb')");
            var ivy = site.CreateUser("ivy", "secret1");
            var client = site.NewClient();
            Assert.Contains("name=\"oAuth\" value=\"true\"", text(get(client, "/common/oauthlogin?" + app)));
            // The Referrer points at oauthlogin and the form carries oAuth=true. With both, the
            // login post redirects to Authorize with the same query.
            var login = new HttpRequestMessage(HttpMethod.Post, "/common/loginpost") { Content = Site.Form("txtUserName", "ivy", "txtPassword", "secret1", "oAuth", "true") };
            login.Headers.Referrer = new Uri(client.BaseAddress, "/common/oauthlogin?" + app);
            Assert.Equal("/Authorize?" + app, location(send(client, login)));
            Assert.Contains("Phone app", text(get(client, "/Authorize?" + app)));
            // Deny and allow both redirect to the registered callback, with the result in the
            // fragment and state echoed back.
            Assert.Equal("http://app.example/cb#error=unauthorized_client&state=s1", location(get(client, "/Authorize?" + app + "&result=deny")));
            Assert.StartsWith("http://app.example/cb#access_token=", location(get(client, "/Authorize?" + app + "&result=allow")));

            // Once access has been granted, oauthlogin redirects straight to the callback with a
            // token instead of showing the form.
            var granted = location(get(client, "/common/oauthlogin?" + app));
            var token = Regex.Match(granted, "access_token=([^&]*)&state=s1$").Groups[1].Value;
            var other = site.NewClient();
            // A new client signs in with the token alone. A ReturnUrl on another host is ignored,
            // and the request still lands on /.
            Assert.Equal("/", location(get(other, "/Login?AccessToken=" + token)));
            Assert.Equal("/", location(get(site.NewClient(), "/Login?AccessToken=" + token + "&ReturnUrl=http%3A%2F%2Fevil.example%2F")));
            Assert.Contains(site.FeedOf(ivy).ToString(), start(other));

            // An unknown client id gives 400. So does a redirect_uri that differs from the
            // registered one.
            Assert.Equal(HttpStatusCode.BadRequest, site.Get("/common/oauthlogin?client_id=" + Guid.NewGuid() + "&redirect_uri=http%3A%2F%2Fapp.example%2Fcb").StatusCode);
            Assert.Equal(HttpStatusCode.BadRequest, site.Get("/Authorize?" + app.Replace("app.example", "evil.example")).StatusCode);
        }

        [Fact]
        public void ForgottenPasswordIsResetThroughTheMailedLink()
        {
            var client = site.NewClient();
            // An unknown user name gets a general reply, and an account without email gets an
            // explicit error. A valid account gets an empty response and a reset mail.
            Assert.Contains("we will email you a link", post(client, "/common/forgotpassword", "txtUserName", "nobody"));
            site.CreateUser("joe", "secret1");
            site.Database.Execute("UPDATE Account SET EmailAddress = NULL WHERE DisplayName = 'joe'");
            Assert.Contains("No email address", post(client, "/common/forgotpassword", "txtUserName", "joe"));
            site.CreateUser("kim", "secret1");
            Assert.Equal("", post(client, "/common/forgotpassword", "txtUserName", "kim"));

            // The reset mail is picked out by its To header, and the link runs up to the first
            // whitespace.
            var mail = Directory.GetFiles(Path.Combine(site.DataDirectory, "Mail")).Select(System.IO.File.ReadAllText).Single(x => x.Contains("To: kim@example.com"));
            var link = Regex.Match(mail, @"/common/resetpassword\?Ticket=\S+").Value;
            Assert.Contains("txtPasswordConfirm", text(get(client, link)));
            // Too short, mismatched and unknown-ticket posts are each refused with their own
            // message. Only then does the valid post return an empty response.
            Assert.Contains("at least 6", post(client, link, "txtPassword", "abc", "txtPasswordConfirm", "abc"));
            Assert.Contains("do not match", post(client, link, "txtPassword", "abcdef", "txtPasswordConfirm", "abcdeg"));
            Assert.Contains("expired", post(client, "/common/resetpassword?Ticket=x", "txtPassword", "abcdef", "txtPasswordConfirm", "abcdef"));
            Assert.Equal("", post(client, link, "txtPassword", "newpass", "txtPasswordConfirm", "newpass"));
            // Signing in with the new password shows the reset took effect. Opening the reset page
            // without a ticket redirects to /.
            site.SignIn("kim", "newpass");
            Assert.Equal("/", location(get(client, "/common/resetpassword")));
        }

        [Fact]
        public void RegisterWithCodeShowsThePendingInvitation()
        {
            site.CreateUser("lea", "secret1");
            // The steps depend on their order: a pending invite shows the account and an unknown
            // code gives 404. A used invite then redirects to /, and a disabled account goes to
            // NoAccount.
            site.Database.Execute("UPDATE Account SET InviteCode = 'code1', InvitePending = 1 WHERE DisplayName = 'lea'");
            Assert.Contains("lea", site.GetText("/Register?code=code1"));
            Assert.Equal("/E/E404", location(site.Get("/Register?code=none")));
            site.Database.Execute("UPDATE Account SET InvitePending = 0 WHERE DisplayName = 'lea'");
            Assert.Equal("/", location(site.Get("/Register?code=code1")));
            site.Database.Execute("UPDATE Account SET Disabled = 1 WHERE DisplayName = 'lea'");
            Assert.Equal("/E/NoAccount", location(site.Get("/Register?code=code1")));
        }

        [Fact]
        public void LanguageIsTheUsersThenTheBrowsersThenTheSites()
        {
            site.CreateUser("max", "secret1");
            site.Database.Execute("UPDATE Account SET DefaultLanguage = 'fr-FR' WHERE DisplayName = 'max'");
            // The user's language is fr-FR, while the site supports de-DE and fr-FR and defaults
            // to es-ES.
            site.ConfigureWith("\"SupportedLanguagesList\":[\"de-DE\",\"fr-FR\"],\"DefaultLanguage\":\"es-ES\"");
            try
            {
                Func<HttpClient, string, string> lang = (client, browser) =>
                {
                    var request = new HttpRequestMessage(HttpMethod.Get, "/Login");
                    request.Headers.Add("Accept-Language", browser);
                    // Reads the lang attribute of the html element on the login page.
                    return Regex.Match(text(send(client, request)), "<html lang=\"([^\"]*)\"").Groups[1].Value;
                };
                // An unsupported browser language falls back to the site default, and a supported
                // one is used. A signed-in user's own language wins over the browser's.
                Assert.Equal("es-ES", lang(site.NewClient(), "it-IT"));
                Assert.Equal("de-DE", lang(site.NewClient(), "de-DE"));
                Assert.Equal("fr-FR", lang(site.SignIn("max", "secret1"), "de-DE"));
            }
            finally
            {
                site.Configure(Site.Builtin);
            }
        }

        [Fact]
        public void SignedInUsersAreSentToTheHostSiteAndExternalProfiles()
        {
            var ned = site.CreateUser("ned", "secret1");
            // Adds an external key for the built-in provider. UserProfileUrl's {0} is filled with
            // that key, not with the account id.
            site.Database.Execute("INSERT INTO ExternalSystemLink VALUES (@p0, @p1, 'AccountProvider/Name', 'ned.n')", ned, Site.BuiltinId);
            var client = site.SignIn("ned", "secret1");
            site.ConfigureWith("\"UserProfileUrl\":\"http://people.example/{0}\"");
            try
            {
                Assert.Equal("http://people.example/ned.n", location(get(client, "/streams/" + ned + "/viewprofile")));
                site.ConfigureWith("\"HostSiteUrl\":\"http://host.example/portal\"");
                // With HostSiteUrl set, the root redirects a signed-in user to the host site.
                Assert.StartsWith("http://host.example", location(get(client, "/")));
            }
            finally
            {
                site.Configure(Site.Builtin);
            }
        }
    }
}
