/*
 * Exercises sign-in through external providers against the running site. The constructor rewrites
 * the stored Settings row so that the site trusts two things: a WS-Federation issuer, named by the
 * thumbprint of a certificate made with openssl, and an OpenID endpoint served by an HttpListener
 * on a free local port. Federated tests build signed SAML 1.1 assertions with response and post
 * them through signIn. validate runs the same assertions straight through the token handlers. link
 * adds the rows that tie an account to a provider key, and Dispose restores the built-in settings.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IdentityModel.Selectors;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Web;
using System.Xml;
using Microsoft.IdentityModel.Configuration;
using Microsoft.IdentityModel.Protocols.WSFederation;
using Microsoft.IdentityModel.Tokens;
using Microsoft.IdentityModel.Web;
using Pulse.Web.UI;
using Xunit;
using Invalid = System.IdentityModel.Tokens.SecurityTokenValidationException;

namespace Pulse.Tests
{
    /// <summary>Sign-in through outside services; the test plays the identity provider (with certificates it makes) and the OpenID provider.</summary>
    [Collection("Site")]
    public class ExternalSignInTests : IDisposable
    {
        /// <summary>
        /// Realm must match the SiteUrl written to settings and the default audience of response.
        /// The two ids are the provider ids stored in settings and used by link.
        /// </summary>
        private const string Realm = "http://pulse.test/", FederatedId = "7f9c1e3a-0000-4000-8000-000000000005", OpenIdId = "7f9c1e3a-0000-4000-8000-000000000006";
        /// <summary>
        /// Both certificates are made once for the class. Only the issuer's thumbprint goes into
        /// the settings, so assertions signed with stranger must fail.
        /// </summary>
        private static readonly X509Certificate2 issuer = certificate(), stranger = certificate();
        private readonly Site site;
        private readonly HttpListener openIdProvider = new HttpListener();

        public ExternalSignInTests(Site site)
        {
            this.site = site;
            // Binding to port 0 makes the OS pick a free port. The port is read and then released
            // so that the HttpListener can take it.
            var port = new TcpListener(IPAddress.Loopback, 0);
            port.Start();
            openIdProvider.Prefixes.Add("http://127.0.0.1:" + ((IPEndPoint)port.LocalEndpoint).Port + "/");
            port.Stop();
            openIdProvider.Start();
            // Replaces the whole Settings row with the built-in providers plus two more. The
            // federated issuer is trusted by thumbprint and maps the urn:idp/upn claim. The OpenID
            // endpoint is the listener's prefix plus "op".
            site.Database.Execute("INSERT OR REPLACE INTO Setting (Name, Value) VALUES ('Settings', @p0)", "{'SiteUrl':'" + Realm + "','AuthenticationProviders':[" + Site.Builtin
                + ",{'$type':'Pulse.FederatedAuthenticationProviderDescription, Pulse.Web.UI','Id':'" + FederatedId + "','IssuerUrl':'https://idp.test/sts','IssuerName':'idp',"
                + "'IssuerCertThumbprint':'" + issuer.Thumbprint + "','PulseAuthenticationClaim':'urn:idp/upn'},"
                + "{'$type':'Pulse.OpenIdAuthenticationProviderDescription, Pulse.Web.UI','Id':'" + OpenIdId + "','ProviderEndpoint':'" + openIdProvider.Prefixes.First() + "op'}]}");
        }

        public void Dispose()
        {
            // Closing the listener frees the port. Restoring the built-in settings keeps later
            // tests in the Site collection from seeing these providers.
            openIdProvider.Close();
            site.Configure(Site.Builtin);
        }

        [Fact]
        public void FederationMetadataNamesRealmAndReturnEndpoint()
        {
            var xml = site.GetText("/common/FederationMetadata");
            Assert.Contains("entityID=\"" + Realm + "\"", xml);
            Assert.Contains("<wsa:Address>" + Realm + "Login/Federated/Return</wsa:Address>", xml);
        }

        [Fact]
        public void FederatedLoginAndRegisterRedirectToTheIssuer()
        {
            // Redirects are not followed, so Location holds the issuer URL with wa, wtrealm,
            // wreply and wctx, the URLs percent-encoded in lower case.
            var login = site.Client.PostAsync("/common/FederatedLogin", null).Result.Headers.Location.OriginalString;
            Assert.StartsWith("https://idp.test/sts?wa=wsignin1.0&wtrealm=http%3a%2f%2fpulse.test%2f&wreply=http%3a%2f%2fpulse.test%2fLogin%2fFederated%2fReturn&wctx=", login);
            Assert.Equal("login", context(login));
            Assert.Equal("register-abc", context(site.Get("/common/FederatedRegister?code=abc").Headers.Location.OriginalString));
        }

        [Fact]
        public void FederatedLoginReturnSignsInTheLinkedAccountRefusesOthersAndRegisters()
        {
            var id = site.CreateUser("fra", "secret1");
            link(id, FederatedId, "fra@idp");
            // The pending invite code "fc" is what the register-fc operation below refers to.
            site.Database.Execute("UPDATE Account SET InviteCode = 'fc', InvitePending = 1 WHERE AccountId = @p0", id);
            var client = site.NewClient();
            // A linked upn is redirected into the site, and the next request shows that account's
            // feed, so the session belongs to it.
            Assert.StartsWith("/", signIn(client, "login", "fra@idp"));
            Assert.Contains(site.FeedOf(id).ToString(), client.GetStringAsync("/streams/start?ajax=true").Result);
            // A upn with no linked account is refused. The same upn with the register operation
            // instead gets the registration form carrying an authenticationToken.
            Assert.Contains("does not have access", signIn(client, "login", "gus@idp"));
            Assert.Contains("name=\"authenticationToken\"", signIn(client, "register-fc", "gus@idp"));
            site.Database.Execute("UPDATE Account SET Disabled = 1 WHERE AccountId = @p0", id);
            Assert.Contains("does not have access", signIn(client, "login", "fra@idp"));
        }

        [Fact]
        public void OpenIdSignsInTheLinkedAccountThatTheProviderVouchesFor()
        {
            var oli = site.CreateUser("oli", "secret1");
            link(oli, OpenIdId, "http://op.test/oli");
            var client = site.NewClient();
            // Posting the login form redirects to the provider. Its query carries openid.mode and
            // the openid.return_to that every assertion below is sent to.
            var request = HttpUtility.ParseQueryString(client.PostAsync("/common/OpenIdLoginPost", null).Result.Headers.Location.Query);
            Assert.Equal("checkid_setup", request["openid.mode"]);
            Func<string, string, string, string> assertion = (claimedId, signature, returnTo) =>
            {
                // Serves one check_authentication request in the background. It answers
                // is_valid:true only when the form has no "forged" in it, and "forged" can only
                // come from the signature the caller passed.
                Task.Run(() =>
                {
                    var check = openIdProvider.GetContext();
                    var form = new StreamReader(check.Request.InputStream).ReadToEnd();
                    using (var answer = new StreamWriter(check.Response.OutputStream))
                        answer.Write("is_valid:" + (form.Contains("check_authentication") && !form.Contains("forged") ? "true" : "false") + "\n");
                });
                // Plays a positive assertion back to return_to. The nonce is today's date at
                // midnight followed by the signature, so two calls with the same signature send
                // the same nonce.
                var response = client.GetAsync(request["openid.return_to"] + "?openid.mode=id_res&openid.claimed_id=" + HttpUtility.UrlEncode(claimedId) + "&openid.sig=" + signature
                    + "&openid.return_to=" + HttpUtility.UrlEncode(returnTo) + "&openid.response_nonce=" + DateTime.UtcNow.ToString("yyyy-MM-dd") + "T00:00:00Z" + signature).Result;
                IEnumerable<string> cookies;
                return response.Headers.Location.OriginalString + (response.Headers.TryGetValues("Set-Cookie", out cookies) && cookies.Any(c => c.Contains("AUTH=")) ? " signed in" : "");
            };
            Assert.Equal("/E/NoAccount", assertion("http://op.test/max", "s1", request["openid.return_to"]));
            // A forged signature gets is_valid:false, so the linked identity returns to / without
            // a session. The valid s2 then signs in.
            Assert.Equal("/", assertion("http://op.test/oli", "forged", request["openid.return_to"]));
            Assert.Equal("/ signed in", assertion("http://op.test/oli", "s2", request["openid.return_to"]));
            // Sending s2 again repeats the previous nonce, and no AUTH cookie is set this time.
            Assert.Equal("/", assertion("http://op.test/oli", "s2", request["openid.return_to"]));
            site.Database.Execute("UPDATE Account SET Disabled = 1 WHERE AccountId = @p0", oli);
            Assert.Equal("/E/NoAccount", assertion("http://op.test/oli", "s3", request["openid.return_to"]));
            site.Database.Execute("UPDATE Account SET Disabled = 0 WHERE AccountId = @p0", oli);
            Assert.Equal("/", assertion("http://op.test/oli", "s4", "http://other.test/OpenIdLoginReturn"));
        }

        [Fact]
        public void LoginLiveIdSignsInTheAccountLinkedToTheWindowsLiveIdOfItsCookie()
        {
            // wl_id as StoreToken makes it, like the sign-in cookie: FormsAuthentication.GetAuthCookie(liveId).Value
            var id = site.CreateUser("liv", "secret1");
            // Cookies are handled by hand and redirects are not followed, so the Set-Cookie and
            // Location headers stay readable.
            var client = new HttpClient(new HttpClientHandler { UseCookies = false, AllowAutoRedirect = false }) { BaseAddress = site.Client.BaseAddress };
            var cookie = client.PostAsync("/common/loginpost", Site.Form("txtUserName", "liv", "txtPassword", "secret1")).Result.Headers.GetValues("Set-Cookie").First(c => c.Contains("AUTH="));
            link(id, "7f9c1e3a-0000-4000-8000-000000000007", id.ToString());
            var request = new HttpRequestMessage(HttpMethod.Get, "/common/LoginLiveId");
            // For a header such as AUTH=abc; path=/, the split on ; keeps AUTH=abc. The split on
            // the first = then gives abc, even if the value itself contains =.
            request.Headers.Add("Cookie", "wl_id=" + cookie.Split(';')[0].Split(new[] { '=' }, 2)[1]);
            var response = client.SendAsync(request).Result;
            Assert.Equal("/", response.Headers.Location.OriginalString);
            Assert.Contains(response.Headers.GetValues("Set-Cookie"), c => c.Contains("AUTH="));
            // A token whose profile can't be read stores no wl_id
            IEnumerable<string> cookies;
            client.GetAsync("/LiveAuthCallback.axd?wrap_access_token=t1").Result.Headers.TryGetValues("Set-Cookie", out cookies);
            Assert.DoesNotContain(cookies ?? new string[0], c => c.StartsWith("wl_id="));
        }

        [Fact]
        public void TokenChecksRejectForgedStrangeMisdirectedAndExpiredAssertions()
        {
            Assert.Equal("jo@idp", Assert.Single(validate(response("jo@idp"))[0].Claims).Value);
            Assert.Throws<Invalid>(() => validate(response("jo@idp").Replace("jo@", "al@")));
            Assert.Throws<Invalid>(() => validate(response("jo@idp", stranger)));
            Assert.Throws<Invalid>(() => validate(response("jo@idp", audience: "http://other.test/")));
            // hours: -1 makes the assertion valid only from two hours ago until one hour ago, so
            // it has expired.
            Assert.Throws<Invalid>(() => validate(response("jo@idp", hours: -1)));
        }

        private void link(Guid accountId, string providerId, string key)
        {
            // Values follow the table's column order: account, provider id, a fixed link type,
            // then the provider's key for that account.
            site.Database.Execute("INSERT INTO ExternalSystemLink VALUES (@p0, @p1, 'AccountProvider/Id', @p2)", accountId, providerId, key);
        }

        private static string signIn(HttpClient client, string operation, string upn)
        {
            // Posts what an issuer's browser form would post: wresult carries the signed response,
            // and wctx carries the context, whose id names the operation.
            var page = client.PostAsync("/Login/Federated/Return", Site.Form("wa", "wsignin1.0", "wresult", response(upn), "wctx", "rm=0&id=" + operation)).Result;
            // Location and body are joined so that a caller can check either a redirect or an
            // error or registration page.
            return page.Headers.Location + page.Content.ReadAsStringAsync().Result;
        }

        private static string context(string redirect)
        {
            // The wctx value is itself a query string. A redirect whose wctx decodes to
            // rm=0&id=login yields login.
            return HttpUtility.ParseQueryString(HttpUtility.ParseQueryString(new Uri(redirect).Query)["wctx"])["id"];
        }

        private static Microsoft.IdentityModel.Claims.ClaimsIdentityCollection validate(string wresult)
        {
            // Audience checking is always on, with Realm as the only allowed audience. The issuer
            // is resolved by PulseIssuerNameRegistry from the issuer certificate's thumbprint
            // under the name idp.
            var configuration = new ServiceConfiguration { AudienceRestriction = new AudienceRestriction(AudienceUriMode.Always) };
            configuration.AudienceRestriction.AllowedAudienceUris.Add(new Uri(Realm));
            configuration.IssuerNameRegistry = new PulseIssuerNameRegistry(new FederatedAuthenticationProviderDescription { IssuerName = "idp", IssuerCertThumbprint = issuer.Thumbprint });
            var message = WSFederationMessage.CreateFromNameValueCollection(new Uri(Realm), new NameValueCollection { { "wa", "wsignin1.0" }, { "wresult", wresult } });
            // The token is read from the sign-in response and validated by the configured
            // handlers. The test expects SecurityTokenValidationException for each bad assertion.
            return configuration.SecurityTokenHandlers.ValidateToken(new WSFederationAuthenticationModule().GetSecurityToken((SignInResponseMessage)message));
        }

        /// <summary>The issuer's response: a signed SAML 1.1 assertion with a upn claim, valid for the hour before now + hours.</summary>
        private static string response(string upn, X509Certificate2 certificate = null, string audience = Realm, int hours = 1)
        {
            certificate = certificate ?? issuer;
            var id = "_" + Guid.NewGuid().ToString("N");
            // Gives UTC time in sortable form with a Z. With the default hours = 1, the assertion
            // is valid from now until one hour from now.
            Func<int, string> time = h => DateTime.UtcNow.AddHours(h).ToString("s") + "Z";
            var assertion = new XmlDocument { PreserveWhitespace = true };
            assertion.LoadXml("<saml:Assertion xmlns:saml='urn:oasis:names:tc:SAML:1.0:assertion' AssertionID='" + id + "'><saml:Conditions NotBefore='" + time(hours - 1) + "' NotOnOrAfter='" + time(hours) + "'><saml:AudienceRestrictionCondition><saml:Audience>" + audience
                + "</saml:Audience></saml:AudienceRestrictionCondition></saml:Conditions><saml:AttributeStatement><saml:Attribute AttributeName='upn' AttributeNamespace='urn:idp'>"
                + "<saml:AttributeValue>" + upn + "</saml:AttributeValue></saml:Attribute></saml:AttributeStatement></saml:Assertion>");
            // Signer makes the #id reference resolve to the assertion element, and the
            // certificate's private key signs it.
            var signature = new Signer(assertion) { SigningKey = certificate.PrivateKey, KeyInfo = new KeyInfo() };
            signature.SignedInfo.CanonicalizationMethod = SignedXml.XmlDsigExcC14NTransformUrl;
            var reference = new Reference("#" + id);
            // The enveloped transform keeps the signature, which is later appended inside the
            // assertion, out of the digest. Exclusive canonicalization matches the SignedInfo
            // setting.
            reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
            reference.AddTransform(new XmlDsigExcC14NTransform());
            signature.AddReference(reference);
            signature.KeyInfo.AddClause(new KeyInfoX509Data(certificate));
            signature.ComputeSignature();
            assertion.DocumentElement.AppendChild(assertion.ImportNode(signature.GetXml(), true));
            return "<t:RequestSecurityTokenResponse xmlns:t='http://schemas.xmlsoap.org/ws/2005/02/trust'><t:RequestedSecurityToken>" + assertion.OuterXml
                + "</t:RequestedSecurityToken></t:RequestSecurityTokenResponse>";
        }

        private static X509Certificate2 certificate()
        {
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            // Runs openssl through sh to make a self-signed 2048-bit RSA certificate with subject
            // CN=idp. It then exports the key and certificate to a PKCS#12 file with an empty
            // password, so the machine needs sh and openssl.
            Process.Start(new ProcessStartInfo("sh", "-c 'openssl req -x509 -newkey rsa:2048 -nodes -subj /CN=idp -keyout k -out c && openssl pkcs12 -export -legacy -passout pass: -inkey k -in c -out p' 2>/dev/null") { WorkingDirectory = folder, UseShellExecute = false }).WaitForExit();
            return new X509Certificate2(Path.Combine(folder, "p"), "", X509KeyStorageFlags.Exportable);
        }

        private class Signer : SignedXml
        {
            public Signer(XmlDocument document) : base(document)
            {
            }

            /// <summary>
            /// SignedXml's own lookup only matches attributes named Id, ID or id, not AssertionID.
            /// Returning the root element therefore resolves any reference to the assertion.
            /// </summary>
            public override XmlElement GetIdElement(XmlDocument document, string idValue)
            {
                return document.DocumentElement;
            }
        }
    }
}
