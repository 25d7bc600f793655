// Stand-in for an outside library that Pulse calls (see README.md): only the members the code uses.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Microsoft.IdentityModel.Claims
{
    public interface IClaimsPrincipal : System.Security.Principal.IPrincipal
    {
        ClaimsIdentityCollection Identities { get; }
    }

    public class ClaimsPrincipal : IClaimsPrincipal
    {
        public static ClaimsPrincipal CreateFromIdentities(ClaimsIdentityCollection identities) { throw new NotImplementedException(); }
        public ClaimsIdentityCollection Identities { get; set; }
        public System.Security.Principal.IIdentity Identity { get; set; }
        public bool IsInRole(string role) { throw new NotImplementedException(); }
    }

    public interface IClaimsIdentity : System.Security.Principal.IIdentity
    {
        ClaimCollection Claims { get; }
    }

    public class ClaimsIdentityCollection : List<IClaimsIdentity>
    {
    }

    public class ClaimCollection : List<Claim>
    {
    }

    public class Claim
    {
        public string ClaimType { get; set; }
        public string Value { get; set; }
    }

    public class ClaimsAuthenticationManager
    {
        public virtual IClaimsPrincipal Authenticate(string resourceName, IClaimsPrincipal incomingPrincipal) { throw new NotImplementedException(); }
    }
}
