/*
 * Removes provisioned synchronization objects from MySQL. It reuses the base removal logic and
 * supplies only the MySQL connection wrapper.
 */
using Devart.Data.Synchronization;
using System.Data.Common;

namespace Devart.Data.MySql.Synchronization
{
    public class MySqlSyncScopeDeprovisioning : SyncScopeDeprovisioning
    {
        public MySqlSyncScopeDeprovisioning(MySqlConnection connection)
            : base(connection) {
        }

        internal override SyncConnection CreateSyncConnection(DbConnection connection) {
            return new MySqlSyncConnection(connection);
        }        
    }
}
