// Stand-in for an outside library that Pulse calls (see README.md): only the members the code uses.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.IdentityModel.Configuration;
using Microsoft.IdentityModel.Protocols.WSFederation;

namespace Microsoft.IdentityModel.Web
{
    public class WSFederationAuthenticationModule
    {
        public string Issuer { get; set; }
        public string Realm { get; set; }
        public bool RequireHttps { get; set; }
        public ServiceConfiguration ServiceConfiguration { get; set; }
        public void RedirectToIdentityProvider(string uniqueId, string returnUrl, bool persist) { throw new NotImplementedException(); }
        public System.IdentityModel.Tokens.SecurityToken GetSecurityToken(SignInResponseMessage message) { throw new NotImplementedException(); }
    }
}
