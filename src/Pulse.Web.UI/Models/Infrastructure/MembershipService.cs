/*
 * Declares membership operations: the minimum password length, credential checks, user creation
 * that reports a MembershipCreateStatus, and password changes that need the old password.
 */
using System.Data.SqlClient;
using System.Web.Security;
using Pulse.Backend;
using Pulse.Backend.Entities;

namespace Pulse.Web.UI.Models {
    public interface IMembershipService {
        int MinPasswordLength { get; }

        bool ValidateUser( string userName, string password );
        MembershipCreateStatus CreateUser( string userName, string password, string email );
        bool ChangePassword( string userName, string oldPassword, string newPassword );
    }
}
