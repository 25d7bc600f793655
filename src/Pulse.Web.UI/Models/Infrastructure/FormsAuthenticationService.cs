/*
 * Declares the contract for signing a user in by name, optionally with a persistent cookie, and
 * for signing out.
 */
using System.Web;
using System.Web.Security;
using Pulse.Backend;
using Pulse.Backend.Entities;
using Pulse;
using SSOSync = Nordetra.Identity.Synchronization;
using System.Data.SqlClient;

namespace Pulse.Web.UI.Models {
    public interface IFormsAuthenticationService {
        void SignIn( string userName, bool createPersistentCookie );
        void SignOut();
    }
}
