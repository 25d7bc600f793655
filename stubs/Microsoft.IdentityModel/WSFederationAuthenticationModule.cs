// Stand-in for Windows Identity Foundation 3.5 (Microsoft.IdentityModel.dll, see README.md): the passive WS-Federation sign-in.
using System;
using System.IdentityModel.Tokens;
using System.Web;
using System.Xml;
using Microsoft.IdentityModel.Configuration;
using Microsoft.IdentityModel.Protocols.WSFederation;
using Microsoft.IdentityModel.Tokens;

namespace Microsoft.IdentityModel.Web
{
    public class WSFederationAuthenticationModule
    {
        public string Issuer { get; set; }
        public string Realm { get; set; }
        public bool RequireHttps { get; set; }
        public ServiceConfiguration ServiceConfiguration { get; set; }

        /// <summary>
        /// Sends the browser to the issuer with a sign-in request: wa, wtrealm, wreply and wctx (rm, id and ru).
        /// </summary>
        public void RedirectToIdentityProvider(string uniqueId, string returnUrl, bool persist)
        {
            if (RequireHttps && !Issuer.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                throw new InvalidOperationException("The issuer must be reached over https: " + Issuer);
            var context = string.Format("rm={0}&id={1}&ru={2}", persist ? 1 : 0, HttpUtility.UrlEncode(uniqueId), HttpUtility.UrlEncode(returnUrl));
            var url = string.Format("{0}{1}wa={2}&wtrealm={3}&wreply={4}&wctx={5}", Issuer, Issuer.Contains("?") ? "&" : "?",
                WSFederationMessage.SignIn, HttpUtility.UrlEncode(Realm), HttpUtility.UrlEncode(returnUrl), HttpUtility.UrlEncode(context));
            HttpContext.Current.Response.Redirect(url, false);
        }

        /// <summary>
        /// Takes the SAML 1.1 assertion out of the RequestSecurityTokenResponse of the message.
        /// </summary>
        public SecurityToken GetSecurityToken(SignInResponseMessage message)
        {
            var response = new XmlDocument { PreserveWhitespace = true, XmlResolver = null };
            response.LoadXml(message.Result);
            var assertion = response.SelectSingleNode("//*[local-name()='RequestedSecurityToken']/*[local-name()='Assertion' and namespace-uri()='"
                + Saml11SecurityToken.Namespace + "']") as XmlElement;
            if (assertion == null)
                throw new SecurityTokenException("The response carries no SAML 1.1 assertion");
            return new Saml11SecurityToken(assertion);
        }
    }
}
