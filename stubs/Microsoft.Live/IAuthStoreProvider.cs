// Stand-in for an outside library that Pulse calls (see README.md): only the members the code uses.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Microsoft.Live
{
    public interface IAuthStoreProvider
    {
        void StoreToken(System.Web.HttpContext context, string userId, IDictionary<string, string> authInfo);
    }
}
