/*
 * Keeps registered client apps (id, name, redirect URI) and the grants that let an app act for an
 * account, reading and writing them through the database passed in. App reads go through
 * queryClientApps, which appends a WHERE or ORDER BY clause to one fixed SELECT. GetClient takes
 * the first match and returns null for an unknown id.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Nordetra;
using Nordetra.Security;
using Nordetra.Identity.Synchronization;
using Pulse.Data;
using Pulse.Import;

namespace Pulse.Backend
{
    public partial class AccessService
    {
        private readonly Database database;

        public AccessService(Database database)
        {
            this.database = database;
        }

        public ClientApp GetClient(Guid clientId)
        {
            return queryClientApps("WHERE ClientId = @p0", clientId).FirstOrDefault();
        }

        public object ListClientApps()
        {
            return queryClientApps("ORDER BY Name");
        }

        /// <summary>Whether the account has let the client app act for it.</summary>
        public bool IsAccessGranted(Guid clientId, Guid accountId)
        {
            return database.Scalar("SELECT 1 FROM ClientGrant WHERE ClientId = @p0 AND AccountId = @p1", clientId, accountId) != null;
        }

        public void GrantAccess(Guid clientId, Guid accountId)
        {
            // INSERT OR IGNORE skips a row that would break a table constraint instead of failing,
            // so where the pair is kept unique, granting twice leaves a single grant.
            database.Execute("INSERT OR IGNORE INTO ClientGrant (ClientId, AccountId) VALUES (@p0, @p1)", clientId, accountId);
        }

        private List<ClientApp> queryClientApps(string clause, params object[] args)
        {
            return database.Query("SELECT ClientId, Name, RedirectUri FROM ClientApp " + clause,
                reader => new ClientApp { Id = new Guid((string)reader["ClientId"]), Name = (string)reader["Name"], RedirectUri = (string)reader["RedirectUri"] }, args);
        }
    }
}
