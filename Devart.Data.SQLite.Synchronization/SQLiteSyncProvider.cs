/*
 * Adapts the generic sync provider base to SQLite by building each scope-level command as a
 * SQLiteStoredProcedure. Its parameters are declared up front, and a delegate generates SQL from
 * templates on the sync connection when the command runs. ConfigurateAdapter builds per-table
 * adapters from SQLiteSyncAdapterCommandBuilder. The sync connection is created as a
 * SQLiteSyncConnection, and the template calls cast it back to that type. Both application and
 * enumeration work run in Serializable transactions on the provider's connection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Microsoft.Synchronization.Data;
using Devart.Data.Synchronization;
using Devart.Data.Synchronization.Extensions;

namespace Devart.Data.SQLite.Synchronization
{
	public class SQLiteSyncProvider : DbSyncProviderBase
	{
		/// <summary>
		/// Scope name and connection are left null for the base class to receive later.
		/// </summary>
		public SQLiteSyncProvider()
			: base(null, null)
		{
		}

		/// <summary>
		/// Uses an empty object prefix and no schema.
		/// </summary>
		public SQLiteSyncProvider(string scopeName, SQLiteConnection connection)
			: base(scopeName, connection, string.Empty, null)
		{
		}

		public SQLiteSyncProvider(string scopeName, SQLiteConnection connection, string objectPrefix)
			: base(scopeName, connection, objectPrefix, null)
		{
		}

		public SQLiteSyncProvider(string scopeName, SQLiteConnection connection, string objectPrefix, string objectSchema)
			: base(scopeName, connection, objectPrefix, objectSchema)
		{
		}

		protected override IDbCommand CreateSelectNewTimestampCommand()
		{
			SQLiteStoredProcedure procedure = new SQLiteStoredProcedure();
            // The parameter is output-only, so CopyTo would skip it, and the delegate sets its
            // Value directly.
            procedure.Parameters.Add("sync_new_timestamp", SQLiteType.Int64).Direction = ParameterDirection.Output;

			procedure.ExecuteNonQueryFunction = () =>
			{
                // The generated query runs with no parameters on the procedure's own Connection,
                // which the caller must have assigned. The scalar result becomes the new
                // timestamp.
                procedure.Parameters["sync_new_timestamp"].Value = new SQLiteCommand(
                    ((SQLiteSyncConnection)this.syncConnection).GenerateFromTemplate(SyncObjectType.SelectNewTimestampProcedureCommand, null), procedure.Connection)
                                                                        .ExecuteScalar();
				// The return value is 0 rather than a row count, and the result is delivered only
				// through the output parameter.
				return 0;
			};

			return procedure;
		}

		protected override IDbCommand CreateSelectScopeInfoCommand()
		{
			SQLiteStoredProcedure procedure = new SQLiteStoredProcedure();
			procedure.Parameters.Add("sync_scope_name", SQLiteType.NVarChar);

			// Unlike the other commands, this one runs on the provider's Connection, not on
			// procedure.Connection.
			procedure.ExecuteReaderFunction = () =>
			{
                SQLiteCommand command = (SQLiteCommand)this.Connection.CreateCommand();
                procedure.Parameters.CopyTo(command.Parameters);
                
				// The select template is filled with the forgotten-knowledge column name as {0}
				// and the scope table's full name as {1}.
				command.CommandText = string.Format(base.SelectScopeInfo, base.ScopeForgottenKnowledgeColName,
					syncConnection.GetFullName(SyncObjectType.ScopeTable));
				return command.ExecuteReader();
			};

			return procedure;
		}


        protected override IDbCommand CreateUpdateScopeInfoCommand()
        {
            SQLiteStoredProcedure procedure = new SQLiteStoredProcedure();
            procedure.Parameters.Add("sync_scope_name", SQLiteType.NVarChar);
            procedure.Parameters.Add("sync_scope_knowledge", SQLiteType.Binary);
            procedure.Parameters.Add("sync_scope_cleanup_knowledge", SQLiteType.Binary);
            procedure.Parameters.Add("sync_check_concurrency", SQLiteType.VarBinary);
            procedure.Parameters.Add("sync_scope_timestamp", SQLiteType.Int64);
            // The five input parameters above reach SQL through CreateInnerCommand, while this
            // output one receives the affected-row count.
            procedure.Parameters.Add("sync_row_count", SQLiteType.VarBinary).Direction = ParameterDirection.Output;

			procedure.ExecuteNonQueryFunction = () =>
			{
                // The update template is generated first and then formatted with the scope table's
                // full name as {0}. The number of rows the statement changed is stored in
                // sync_row_count.
                procedure.Parameters["sync_row_count"].Value = procedure.CreateInnerCommand(string.Format(
					((SQLiteSyncConnection)this.syncConnection)
                        .GenerateFromTemplate(SyncObjectType.UpdateScopeInfoProcedureCommand, null),
					this.syncConnection.GetFullName(SyncObjectType.ScopeTable))
                ).ExecuteNonQuery();
			    return 0;
			};

			return procedure;
        }

        /// <summary>
        /// RowIdColumns receives the unquoted names of primary-key columns in configuration order.
        /// For example, a table keyed on (OrderId, LineNo) yields those two names.
        /// </summary>
        protected override DbSyncAdapter ConfigurateAdapter(SyncProviderAdapterConfiguration configuration)
        {
            SQLiteSyncAdapterCommandBuilder commandBuilder = new SQLiteSyncAdapterCommandBuilder((SQLiteSyncConnection)syncConnection, configuration);
            DbSyncAdapter adapter = new DbSyncAdapter();
            adapter.TableName = configuration.TableName;
            adapter.RemoteTableName = configuration.GlobalTableName;
            foreach (DbSyncColumnDescription column in ExtHelper.Where<DbSyncColumnDescription>(configuration.Columns, c => c.IsPrimaryKey == true))
                adapter.RowIdColumns.Add(column.UnquotedName);

            adapter.SelectIncrementalChangesCommand = commandBuilder.CreateSelectChangesCommand();
            adapter.SelectRowCommand = commandBuilder.CreateSelectRowCommand();
            adapter.InsertCommand = commandBuilder.CreateApplyInsertCommand();
            adapter.UpdateCommand = commandBuilder.CreateApplyUpdateCommand();
            adapter.DeleteCommand = commandBuilder.CreateApplyDeleteCommand();
            adapter.InsertMetadataCommand = commandBuilder.CreateInsertMetadataCommand();
            adapter.UpdateMetadataCommand = commandBuilder.CreateUpdateMetadataCommand();
            adapter.DeleteMetadataCommand = commandBuilder.CreateDeleteMetadataCommand();
            // This command has no delegates assigned, so calling any Execute method on it throws
            // ArgumentNullException.
            adapter.SelectMetadataForCleanupCommand = new SQLiteStoredProcedure();

            return adapter;
        }

        internal override SyncConnection CreateSyncConnection(DbConnection connection)
        {
            return new SQLiteSyncConnection(connection);
        }

        protected override IDbTransaction CreateApplicationTransaction()
        {
            // Serializable isolation is requested on the provider's connection for both apply and
            // enumeration transactions.
            return this.Connection.BeginTransaction(IsolationLevel.Serializable);
        }

        protected override IDbTransaction CreateEnumerationTransaction()
        {
            return this.Connection.BeginTransaction(IsolationLevel.Serializable);
        }
	}
}
