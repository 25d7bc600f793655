using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IdentityModel.Selectors;
using System.IO;
using System.Net.Http;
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
    /// <summary>WS-Federation sign-in; the test plays the identity provider with certificates that it makes.</summary>
    [Collection("Site")]
    public class FederationTests
    {
        private const string Realm = "http://pulse.test/";
        private static readonly X509Certificate2 issuer = certificate(), stranger = certificate();
        private readonly Site site;

        public FederationTests(Site site)
        {
            this.site = site;
            site.Database.Execute("INSERT OR REPLACE INTO Setting (Name, Value) VALUES ('Settings', @p0)", "{'SiteUrl':'" + Realm + "','AuthenticationProviders':[" + Site.Builtin
                + ",{'$type':'Pulse.FederatedAuthenticationProviderDescription, Pulse.Web.UI','Id':'7f9c1e3a-0000-4000-8000-000000000005','IssuerUrl':'https://idp.test/sts',"
                + "'IssuerName':'idp','IssuerCertThumbprint':'" + issuer.Thumbprint + "','PulseAuthenticationClaim':'http://schemas.xmlsoap.org/ws/2005/05/identity/claims/upn'}]}");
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
            var login = site.Client.PostAsync("/common/FederatedLogin", new StringContent("")).Result.Headers.Location.OriginalString;
            Assert.StartsWith("https://idp.test/sts?wa=wsignin1.0&wtrealm=http%3a%2f%2fpulse.test%2f&wreply=http%3a%2f%2fpulse.test%2fLogin%2fFederated%2fReturn&wctx=", login);
            Assert.Equal("login", context(login));
            Assert.Equal("register-abc", context(site.Get("/common/FederatedRegister?code=abc").Headers.Location.OriginalString));
        }

        [Fact]
        public void TokenChecksRejectForgedStrangeMisdirectedAndExpiredAssertions()
        {
            Assert.Equal("jo@pulse.test", Assert.Single(validate(response(issuer, Realm, 1, "jo@pulse.test"))[0].Claims).Value);
            Assert.Throws<Invalid>(() => validate(response(issuer, Realm, 1, "jo@pulse.test").Replace("jo@", "admin@")));
            Assert.Throws<Invalid>(() => validate(response(stranger, Realm, 1, "jo@pulse.test")));
            Assert.Throws<Invalid>(() => validate(response(issuer, "http://other.test/", 1, "jo@pulse.test")));
            Assert.Throws<Invalid>(() => validate(response(issuer, Realm, -1, "jo@pulse.test")));
        }

        private static string context(string redirect)
        {
            return HttpUtility.ParseQueryString(HttpUtility.ParseQueryString(new Uri(redirect).Query)["wctx"])["id"];
        }

        private static Microsoft.IdentityModel.Claims.ClaimsIdentityCollection validate(string wresult)
        {
            var configuration = new ServiceConfiguration { AudienceRestriction = new AudienceRestriction(AudienceUriMode.Always), CertificateValidator = X509CertificateValidator.None };
            configuration.AudienceRestriction.AllowedAudienceUris.Add(new Uri(Realm));
            configuration.IssuerNameRegistry = new PulseIssuerNameRegistry(new Pulse.FederatedAuthenticationProviderDescription { IssuerName = "idp", IssuerCertThumbprint = issuer.Thumbprint });
            var message = WSFederationMessage.CreateFromNameValueCollection(new Uri(Realm), new NameValueCollection { { "wa", "wsignin1.0" }, { "wresult", wresult } });
            return configuration.SecurityTokenHandlers.ValidateToken(new WSFederationAuthenticationModule().GetSecurityToken((SignInResponseMessage)message));
        }

        /// <summary>The issuer's RequestSecurityTokenResponse: a signed SAML 1.1 assertion with a upn claim, valid for the hour before now + hours.</summary>
        private static string response(X509Certificate2 certificate, string audience, int hours, string upn)
        {
            var id = "_" + Guid.NewGuid().ToString("N");
            Func<int, string> time = h => XmlConvert.ToString(DateTime.UtcNow.AddHours(h), XmlDateTimeSerializationMode.Utc);
            var assertion = new XmlDocument { PreserveWhitespace = true };
            assertion.LoadXml("<saml:Assertion xmlns:saml='urn:oasis:names:tc:SAML:1.0:assertion' MajorVersion='1' MinorVersion='1' AssertionID='" + id + "' Issuer='idp' IssueInstant='"
                + time(0) + "'><saml:Conditions NotBefore='" + time(hours - 1) + "' NotOnOrAfter='" + time(hours) + "'><saml:AudienceRestrictionCondition><saml:Audience>" + audience
                + "</saml:Audience></saml:AudienceRestrictionCondition></saml:Conditions><saml:AttributeStatement><saml:Attribute AttributeName='upn' "
                + "AttributeNamespace='http://schemas.xmlsoap.org/ws/2005/05/identity/claims'><saml:AttributeValue>" + upn + "</saml:AttributeValue></saml:Attribute></saml:AttributeStatement></saml:Assertion>");
            var signature = new Signer(assertion) { SigningKey = certificate.PrivateKey, KeyInfo = new KeyInfo() };
            signature.SignedInfo.CanonicalizationMethod = SignedXml.XmlDsigExcC14NTransformUrl;
            var reference = new Reference("#" + id);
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
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "pulse-idp-" + Guid.NewGuid().ToString("N"))).FullName;
            Process.Start(new ProcessStartInfo("sh", "-c 'openssl req -x509 -newkey rsa:2048 -nodes -subj /CN=idp -keyout k -out c && openssl pkcs12 -export -passout pass: "
                + "-keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1 -inkey k -in c -out p' 2>/dev/null") { WorkingDirectory = folder, UseShellExecute = false }).WaitForExit();
            return new X509Certificate2(Path.Combine(folder, "p"), "", X509KeyStorageFlags.Exportable);
        }

        /// <summary>Signs the assertion, which SAML 1.1 names by its AssertionID.</summary>
        private class Signer : SignedXml
        {
            public Signer(XmlDocument document) : base(document)
            {
            }

            public override XmlElement GetIdElement(XmlDocument document, string idValue)
            {
                return document.DocumentElement;
            }
        }
    }
}
