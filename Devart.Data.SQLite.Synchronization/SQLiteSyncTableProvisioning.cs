/*
 * Provisions a single table for SQLite synchronization. It can wrap a new SQLiteSyncConnection or
 * reuse one from a scope, and its Apply accepts only SQLite transactions.
 */
using Microsoft.Synchronization.Data;
using Devart.Data.Synchronization;

namespace Devart.Data.SQLite.Synchronization
{
	public class SQLiteSyncTableProvisioning : SyncTableProvisioning
	{
		/// <summary>
		/// Each call wraps the connection in a new SQLiteSyncConnection, while the internal
		/// constructor shares an existing one.
		/// </summary>
		public SQLiteSyncTableProvisioning(SQLiteConnection connection, DbSyncTableDescription tableDescription)
			: base(new SQLiteSyncConnection(connection), tableDescription)
		{
		}

        internal SQLiteSyncTableProvisioning(SyncConnection connection, DbSyncTableDescription tableDescription)
			: base(connection, tableDescription)
		{
		}

        public void Apply(SQLiteTransaction transaction)
        {
            base.Apply(transaction);
        }
	}
}
