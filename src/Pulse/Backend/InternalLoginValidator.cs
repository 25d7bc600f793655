/*
 * Checks built-in logins against the Login table, where each row stores a random Base64 salt and
 * the PBKDF2 hash of the password with that salt. CreateSalt and HashPassword produce those two
 * values for a new login. IsValid recomputes the hash with the stored salt and returns the stored
 * UserName as the claim.
 */
using System;
using System.Security.Cryptography;
using Pulse.Data;

namespace Pulse.Backend
{
    /// <summary>
    /// Checks a user name and password against the built-in logins (salted PBKDF2 hashes); the claim is the login's user name.
    /// </summary>
    public class InternalLoginValidator : IUserNamePasswordValidator
    {
        private readonly Database database;

        public InternalLoginValidator(Database database)
        {
            this.database = database;
        }

        /// <summary>
        /// Claim stays null on every failure. An unknown user, a null password or a hash mismatch
        /// all return false without saying which one happened.
        /// </summary>
        public bool IsValid(string userName, string password, out string claim)
        {
            claim = null;
            var login = database.Query("SELECT UserName, Salt, PasswordHash FROM Login WHERE UserName = @p0",
                reader => new[] { (string)reader["UserName"], (string)reader["Salt"], (string)reader["PasswordHash"] }, userName);
            if (login.Count == 0 || password == null || HashPassword(password, login[0][1]) != login[0][2])
                return false;
            claim = login[0][0];
            return true;
        }

        /// <summary>
        /// Salts are 16 random bytes in Base64, which is the form HashPassword expects.
        /// </summary>
        public static string CreateSalt()
        {
            var salt = new byte[16];
            using (var random = new RNGCryptoServiceProvider())
            {
                random.GetBytes(salt);
            }
            return Convert.ToBase64String(salt);
        }

        /// <summary>
        /// Derives 32 bytes with 1000 PBKDF2 iterations; the salt must be valid Base64, or
        /// FromBase64String throws.
        /// </summary>
        public static string HashPassword(string password, string salt)
        {
            using (var hash = new Rfc2898DeriveBytes(password, Convert.FromBase64String(salt), 1000))
            {
                return Convert.ToBase64String(hash.GetBytes(32));
            }
        }
    }
}
