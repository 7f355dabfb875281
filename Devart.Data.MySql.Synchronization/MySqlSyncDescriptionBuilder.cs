/*
 * Static entry points that read scope and table descriptions from a MySQL database. Each call
 * wraps the connection in a new MySqlSyncConnection and delegates to the shared
 * SyncDescriptionBuilder. The shorter overloads pass empty strings for the object prefix and
 * schema.
 */
using Devart.Data.Synchronization;
using Microsoft.Synchronization.Data;

namespace Devart.Data.MySql.Synchronization
{
    public class MySqlSyncDescriptionBuilder
    {
        public static DbSyncScopeDescription GetDescriptionForScope(string scopeName, MySqlConnection connection)
        {
            // No wrapper is kept between calls, so each lookup uses the connection's current
            // database.
            return SyncDescriptionBuilder.GetDescriptionForScope(new MySqlSyncConnection(connection), string.Empty, string.Empty, scopeName);
        }

        public static DbSyncScopeDescription GetDescriptionForScope(string scopeName, string objectPrefix, MySqlConnection connection)
        {
            return SyncDescriptionBuilder.GetDescriptionForScope(new MySqlSyncConnection(connection), objectPrefix, string.Empty, scopeName);
        }

        public static DbSyncScopeDescription GetDescriptionForScope(string scopeName, string objectPrefix, string objectSchema, MySqlConnection connection)
        {
            return SyncDescriptionBuilder.GetDescriptionForScope(new MySqlSyncConnection(connection), objectPrefix, objectSchema, scopeName);
        }

        public static DbSyncTableDescription GetDescriptionForTable(string tableName, MySqlConnection connection)
        {
            return SyncDescriptionBuilder.GetDescriptionForTable(new MySqlSyncConnection(connection), tableName);
        }

        /// <summary>
        /// The column names are forwarded unchanged to the shared builder together with the table
        /// name.
        /// </summary>
        public static DbSyncTableDescription GetDescriptionForTable(string tableName, System.Collections.ObjectModel.Collection<string> columnNames, MySqlConnection connection)
        {
            return SyncDescriptionBuilder.GetDescriptionForTable(new MySqlSyncConnection(connection), tableName, columnNames);
        }
    }
}
