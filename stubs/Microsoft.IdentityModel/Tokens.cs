// Stand-in for an outside library that Pulse calls (see README.md): only the members the code uses.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.IdentityModel.Claims;

namespace Microsoft.IdentityModel.Tokens
{
    public class AudienceRestriction
    {
        public AudienceRestriction(System.IdentityModel.Selectors.AudienceUriMode audienceMode)
        {
            AudienceMode = audienceMode;
            AllowedAudienceUris = new List<Uri>();
        }

        public System.IdentityModel.Selectors.AudienceUriMode AudienceMode { get; private set; }
        public List<Uri> AllowedAudienceUris { get; private set; }
    }

    public abstract class IssuerNameRegistry
    {
        public abstract string GetIssuerName(System.IdentityModel.Tokens.SecurityToken securityToken);
    }

    public class SecurityTokenHandlerCollection
    {
        public ClaimsIdentityCollection ValidateToken(System.IdentityModel.Tokens.SecurityToken token) { throw new NotImplementedException(); }
    }
}
