// Stand-in for Nordetra.Security, the maker's framework (see README.md): who may reach a stream, and at which level.
using System;
using System.Collections.Generic;

namespace Nordetra.Security
{
    public interface ISecurityPrincipal
    {
        Guid Id { get; }
    }

    public class Access
    {
        public Access()
        {
            PrincipalAccess = new List<PrincipalAccess>();
        }

        public List<PrincipalAccess> PrincipalAccess { get; private set; }
    }

    public class PrincipalAccess
    {
        public PrincipalAccess(ISecurityPrincipal principal, Enum accessLevel)
        {
            Principal = principal;
            AccessLevel = accessLevel;
        }

        public ISecurityPrincipal Principal { get; private set; }
        public Enum AccessLevel { get; private set; }
    }
}
