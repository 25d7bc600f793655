// Stand-in for an outside library that Pulse calls (see README.md): only the members the code uses.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Microsoft.IdentityModel.Protocols.WSFederation
{
    public abstract class WSFederationMessage
    {
        public static WSFederationMessage CreateFromNameValueCollection(Uri baseUrl, System.Collections.Specialized.NameValueCollection collection) { throw new NotImplementedException(); }
        public string Context { get; set; }
    }

    public class SignInResponseMessage : WSFederationMessage
    {
    }
}
