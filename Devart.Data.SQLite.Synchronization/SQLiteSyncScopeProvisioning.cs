/*
 * Provisions a sync scope on a SQLite database through the base provisioning logic. The
 * constructors chain to one full form, which defaults to a null scope description and the Scope
 * provisioning type. Each table is provisioned with this scope's shared sync connection. The base
 * step that executes commands with parameters is overridden to do nothing.
 */
using System.Data.Common;
using Microsoft.Synchronization.Data;
using Devart.Data.Synchronization;
using Devart.Data.Synchronization.Extensions;

namespace Devart.Data.SQLite.Synchronization
{
    public class SQLiteSyncScopeProvisioning : SyncScopeProvisioning
	{
        public SQLiteSyncScopeProvisioning(SQLiteConnection connection)
            : this(connection, null, SyncScopeProvisioningType.Scope)
		{
		}

		public SQLiteSyncScopeProvisioning(SQLiteConnection connection, DbSyncScopeDescription scopeDescription)
			: this(connection, scopeDescription, SyncScopeProvisioningType.Scope)
		{
		}

		public SQLiteSyncScopeProvisioning(SQLiteConnection connection, SyncScopeProvisioningType provisioningType)
			: this(connection, null, provisioningType)
		{
		}

        public SQLiteSyncScopeProvisioning(SQLiteConnection connection, DbSyncScopeDescription scopeDescription, SyncScopeProvisioningType provisioningType)
			: base(connection, scopeDescription, provisioningType)
		{
		}

		internal override SyncConnection CreateSyncConnection(DbConnection connection)
		{
			return new SQLiteSyncConnection(connection);
		}

        protected override SyncTableProvisioning CreateTableProvisioning(DbConnection connection, DbSyncTableDescription table)
        {
            // The table provisioning reuses this scope's sync connection instead of wrapping the
            // connection again, so every table shares it.
            return new SQLiteSyncTableProvisioning(this.syncConnection, table);
        }

        protected override void ExecuteCommandWithParameters(SyncTableProvisioning table)
        {
            // do nothing
        }
	}
}
