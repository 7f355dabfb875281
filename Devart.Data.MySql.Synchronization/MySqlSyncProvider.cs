/*
 * A synchronization provider for MySQL. It plugs MySqlSyncConnection into DbSyncProviderBase and
 * runs both change application and change enumeration inside Serializable transactions.
 */
using System.Data;
using Devart.Data.Synchronization;
using Microsoft.Synchronization.Data;
using System.Data.Common;

namespace Devart.Data.MySql.Synchronization
{
    public class MySqlSyncProvider : DbSyncProviderBase
    {
        /// <summary>
        /// Passes null for both base arguments, so this constructor sets neither a scope nor a
        /// connection.
        /// </summary>
        public MySqlSyncProvider(): base(null, null)
        {
        }

        public MySqlSyncProvider(string scopeName, MySqlConnection connection)
            : base(scopeName, connection, string.Empty, null)
        {
        }

        public MySqlSyncProvider(string scopeName, MySqlConnection connection, string objectPrefix)
            : base(scopeName, connection, objectPrefix, null)
        {
        }

        public MySqlSyncProvider(string scopeName, MySqlConnection connection, string objectPrefix, string objectSchema)
            : base(scopeName, connection, objectPrefix, objectSchema)
        {
        }

        internal override SyncConnection CreateSyncConnection(DbConnection connection)
        {
            return new MySqlSyncConnection(connection);
        }

        /// <summary>
        /// Serializable isolation keeps applied changes from interleaving with concurrent writers
        /// on the same rows.
        /// </summary>
        protected override IDbTransaction CreateApplicationTransaction()
        {
            return Connection.BeginTransaction(IsolationLevel.Serializable);
        }

        protected override IDbTransaction CreateEnumerationTransaction()
        {
            // Enumeration also uses Serializable isolation, so the rows read stay consistent for
            // the transaction.
            return Connection.BeginTransaction(IsolationLevel.Serializable);
        }
    }
}
