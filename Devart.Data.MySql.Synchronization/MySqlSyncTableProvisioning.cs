/*
 * Provisions a single table for MySQL. The public constructor wraps a MySqlConnection, and the
 * internal one reuses an existing wrapper such as the scope's.
 */
using Devart.Data.Synchronization;
using Microsoft.Synchronization.Data;


namespace Devart.Data.MySql.Synchronization
{
    public class MySqlSyncTableProvisioning : SyncTableProvisioning
    {
        public MySqlSyncTableProvisioning(MySqlConnection connection, DbSyncTableDescription tableDescription)
            : base(new MySqlSyncConnection(connection), tableDescription) {
        }
        internal MySqlSyncTableProvisioning(SyncConnection connection, DbSyncTableDescription tableDescription)
            : base(connection, tableDescription) {
        }

        /// <summary>
        /// Narrows the base Apply to MySqlTransaction, so callers pass a MySQL transaction
        /// directly.
        /// </summary>
        public void Apply(MySqlTransaction transaction) {
            base.Apply(transaction);
        }
    }
}
