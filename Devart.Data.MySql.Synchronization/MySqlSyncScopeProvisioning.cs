/*
 * Provisions a synchronization scope in MySQL. Every constructor chains to the three-argument one,
 * defaulting to a null description and SyncScopeProvisioningType.Default. Tables are provisioned
 * through MySqlSyncTableProvisioning.
 */
using Devart.Data.Synchronization;
using Microsoft.Synchronization.Data;
using System.Data.Common;

namespace Devart.Data.MySql.Synchronization
{
    public class MySqlSyncScopeProvisioning : SyncScopeProvisioning
    {
        public MySqlSyncScopeProvisioning(MySqlConnection connection) : this(connection, null, SyncScopeProvisioningType.Default)
        {
        }

        public MySqlSyncScopeProvisioning(MySqlConnection connection, DbSyncScopeDescription scopeDescription) : this(connection, scopeDescription, SyncScopeProvisioningType.Default)
        {
        }

        public MySqlSyncScopeProvisioning(MySqlConnection connection, SyncScopeProvisioningType provisioningType) : this(connection, null, provisioningType)
        {
        }

        public MySqlSyncScopeProvisioning(MySqlConnection connection, DbSyncScopeDescription scopeDescription, SyncScopeProvisioningType provisioningType)
            : base(connection, scopeDescription, provisioningType)
        {
        }

        internal override SyncConnection CreateSyncConnection(DbConnection connection) {
            return new MySqlSyncConnection(connection);
        }

        /// <summary>
        /// The connection argument is not used. Each table provisioning shares the scope's existing
        /// syncConnection wrapper.
        /// </summary>
        protected override SyncTableProvisioning CreateTableProvisioning(DbConnection connection, DbSyncTableDescription tableDescription)
        {
            return new MySqlSyncTableProvisioning(syncConnection, tableDescription);
        }
    }
}
