// Stand-in for the Windows Live ID OAuth WRAP helper for ASP.NET (Microsoft.Live, see README.md): the token store
// that the application provides.
using System.Collections.Generic;

namespace Microsoft.Live
{
    public interface IAuthStoreProvider
    {
        void StoreToken(System.Web.HttpContext context, string userId, IDictionary<string, string> authInfo);
    }
}
