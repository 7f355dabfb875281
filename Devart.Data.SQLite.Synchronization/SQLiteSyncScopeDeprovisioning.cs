/*
 * Removes a sync scope from a SQLite database through the base deprovisioning logic, supplying a
 * SQLite sync connection and reporting no per-table procedures.
 */
using System.Data.Common;
using Microsoft.Synchronization.Data;
using Devart.Data.Synchronization;
using Devart.Data.Synchronization.Extensions;

namespace Devart.Data.SQLite.Synchronization
{
	public class SQLiteSyncScopeDeprovisioning : SyncScopeDeprovisioning
	{
        public SQLiteSyncScopeDeprovisioning(SQLiteConnection connection)
			: base(connection)
		{
		}

		protected override string[] GetAdapterProcedures(SyncProviderAdapterConfiguration adapterConfiguration)
		{
			// Returns an empty array, so no procedure names are handed to the base class for
			// removal.
			return new string[0];
		}

        internal override SyncConnection CreateSyncConnection(DbConnection connection)
        {
            return new SQLiteSyncConnection(connection);
        }

	}
}
