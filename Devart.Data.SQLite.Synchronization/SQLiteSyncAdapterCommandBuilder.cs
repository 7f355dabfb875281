/*
 * Builds the SQLite commands a sync adapter runs for one table: reading changes and single rows,
 * applying inserts, updates and deletes, and keeping tracking metadata. Each command is a
 * SQLiteStoredProcedure with a declared parameter list and a delegate. When the command runs, the
 * delegate generates SQL from a named template using the table template parameters computed once
 * in the constructor. It then copies the procedure's current parameter values into a fresh
 * SQLiteCommand on the procedure's connection and executes it. Write commands report their outcome
 * in the output parameter sync_row_count, while the delegates themselves return 0.
 */
using System.Collections.Generic;
using System.Data;
using Microsoft.Synchronization.Data;
using Devart.Data.Synchronization;
using Devart.Data.SQLite.Synchronization.DataWrappers;
using System.Data.Common;
using Devart.Common;
using Devart.Data.Synchronization.Extensions;

namespace Devart.Data.SQLite.Synchronization
{
  internal class SQLiteSyncAdapterCommandBuilder
  {
    private SQLiteSyncConnection syncConnection;
    private SyncProviderAdapterConfiguration configuration;
    /// <summary>
    /// Template values for the configured table, computed once by the constructor and shared by
    /// every command this builder creates, so all generated statements use the same aliases, column
    /// lists and conditions.
    /// </summary>
    private TableTemplateParameters tableTempateParameters;

    public SQLiteSyncAdapterCommandBuilder(SQLiteSyncConnection syncConnection, SyncProviderAdapterConfiguration configuration)
    {
      this.syncConnection = syncConnection;
      this.configuration = configuration;
      // The template column lists come from the table schema read through syncConnection, while
      // the parameter lists added below come from configuration.Columns.
      this.tableTempateParameters = syncConnection.CreateProcedureParameters(configuration);
    }

    /// <summary>
    /// Declares the parameters for selecting changes after a timestamp. The SQL is generated only
    /// when the reader delegate runs, so it uses the procedure's Connection as it is at execution
    /// time, not at build time.
    /// </summary>
    public IDbCommand CreateSelectChangesCommand()
    {
      SQLiteStoredProcedure storedProcedure = new SQLiteStoredProcedure();

      storedProcedure.Parameters.Add("sync_min_timestamp", SQLiteType.Int64);
      storedProcedure.Parameters.Add("sync_metadata_only", SQLiteType.Integer);
      storedProcedure.Parameters.Add("sync_scope_local_id", SQLiteType.Integer);
      storedProcedure.Parameters.Add("sync_initialize", SQLiteType.Integer);
      storedProcedure.ExecuteReaderFunction = () =>
                                                   {
                                                     // storedProcedure.Connection is read inside the
                                                     // delegate, so it has to be assigned before the
                                                     // command is executed.
                                                     SQLiteCommand command = new SQLiteCommand(syncConnection.GenerateFromTemplate(SyncObjectType.SelectIncremental, tableTempateParameters), storedProcedure.Connection);
                                                     storedProcedure.Parameters.CopyTo(command.Parameters);
                                                     // The raw reader is wrapped together with the
                                                     // template parameters before it reaches the caller.
                                                     return new SelectChangesDataReaderWrapper(command.ExecuteReader(), tableTempateParameters);
                                                   };

      return storedProcedure;
    }

    /// <summary>
    /// Selects one row by key: only primary key columns become parameters, followed by
    /// sync_scope_local_id, and the reader is wrapped as for incremental changes.
    /// </summary>
    public IDbCommand CreateSelectRowCommand()
    {
      SQLiteStoredProcedure storedProcedure = new SQLiteStoredProcedure();

      AddParamatersFromColumns(configuration, storedProcedure.Parameters, true);

      storedProcedure.Parameters.Add("sync_scope_local_id", SQLiteType.Integer);
      storedProcedure.ExecuteReaderFunction = () =>
      {
        SQLiteCommand command = new SQLiteCommand(syncConnection.GenerateFromTemplate(SyncObjectType.SelectRow, tableTempateParameters), storedProcedure.Connection);
        storedProcedure.Parameters.CopyTo(command.Parameters);
        return new SelectChangesDataReaderWrapper(command.ExecuteReader(), tableTempateParameters);
      };

      return storedProcedure;
    }

    /// <summary>
    /// Applies an insert. The tracking check runs first, and the insert template runs only when the
    /// check returns 0; otherwise sync_row_count is forced to 0. For a check result of 1, (1 &gt; 0
    /// &amp;&amp; false) || (1 == 0 &amp;&amp; true) is false, so no insert runs and the count
    /// becomes 0.
    /// </summary>
    public IDbCommand CreateApplyInsertCommand()
    {
      SQLiteStoredProcedure storedProcedure = new SQLiteStoredProcedure();

      AddParamatersFromColumns(configuration, storedProcedure.Parameters, false);
      AddSyncRowCountParameter(storedProcedure.Parameters);
      AssignRecordUpdateCUDFunc(storedProcedure, 
        syncConnection.GenerateFromTemplate(SQLiteSyncObjectType.CheckTrackingRecordForInsert, tableTempateParameters),
        syncConnection.GenerateFromTemplate(SyncObjectType.Insert, tableTempateParameters), false, false, true);

      return storedProcedure;
    }

    /// <summary>
    /// Applies an update with all columns plus the timestamp and force-write flags. The update
    /// template runs only when the tracking check returns a count above 0, and sync_row_count then
    /// holds the rows it changed. With a check result of 0 nothing runs and that 0 stays in
    /// sync_row_count.
    /// </summary>
    public IDbCommand CreateApplyUpdateCommand()
    {
      SQLiteStoredProcedure storedProcedure = new SQLiteStoredProcedure();

      AddParamatersFromColumns(configuration, storedProcedure.Parameters, false);
      storedProcedure.Parameters.Add("sync_min_timestamp", SQLiteType.Int64);
      storedProcedure.Parameters.Add("sync_force_write", SQLiteType.Integer);
      AddSyncRowCountParameter(storedProcedure.Parameters);
      AssignRecordUpdateCUDFunc(storedProcedure,
        syncConnection.GenerateFromTemplate(SQLiteSyncObjectType.CheckTrackingRecordForUpdateDelete, tableTempateParameters),
        syncConnection.GenerateFromTemplate(SyncObjectType.Update, tableTempateParameters), true, true, false);

      return storedProcedure;
    }

    /// <summary>
    /// Same check-then-write flow as the update command, with the delete template after the same
    /// tracking check.
    /// </summary>
    public IDbCommand CreateApplyDeleteCommand()
    {
      SQLiteStoredProcedure storedProcedure = new SQLiteStoredProcedure();

      AddParamatersFromColumns(configuration, storedProcedure.Parameters, false);
      storedProcedure.Parameters.Add("sync_min_timestamp", SQLiteType.Int64);
      storedProcedure.Parameters.Add("sync_force_write", SQLiteType.Integer);
      AddSyncRowCountParameter(storedProcedure.Parameters);
      AssignRecordUpdateCUDFunc(storedProcedure,
        syncConnection.GenerateFromTemplate(SQLiteSyncObjectType.CheckTrackingRecordForUpdateDelete, tableTempateParameters),
        syncConnection.GenerateFromTemplate(SyncObjectType.Delete, tableTempateParameters), true, true, false);
      return storedProcedure;
    }

    /// <summary>
    /// Upserts a tracking record: the update template runs first, and the insert template runs only
    /// when the update changed no rows.
    /// </summary>
    public IDbCommand CreateInsertMetadataCommand()
    {
      SQLiteStoredProcedure storedProcedure = new SQLiteStoredProcedure();

      AddParamatersFromColumns(configuration, storedProcedure.Parameters, true);

      storedProcedure.Parameters.Add("sync_scope_local_id", SQLiteType.Integer);
      storedProcedure.Parameters.Add("sync_row_is_tombstone", SQLiteType.Integer);
      storedProcedure.Parameters.Add("sync_create_peer_key", SQLiteType.Integer);
      storedProcedure.Parameters.Add("sync_create_peer_timestamp", SQLiteType.Int64);
      storedProcedure.Parameters.Add("sync_update_peer_key", SQLiteType.Integer);
      storedProcedure.Parameters.Add("sync_update_peer_timestamp", SQLiteType.Int64);
      storedProcedure.Parameters.Add("sync_check_concurrency", SQLiteType.Integer);
      storedProcedure.Parameters.Add("sync_row_timestamp", SQLiteType.Int64);
      AddSyncRowCountParameter(storedProcedure.Parameters);

      storedProcedure.ExecuteNonQueryFunction = delegate
      {
        SQLiteCommand updateCommand = new SQLiteCommand(syncConnection.GenerateFromTemplate(SQLiteSyncObjectType.UpdateTrackingRecord, tableTempateParameters), storedProcedure.Connection);
        storedProcedure.Parameters.CopyTo(updateCommand.Parameters);
        // ExecuteNonQuery returns an int, which the next line unboxes; sync_row_count ends up
        // holding the count of whichever statement ran last.
        storedProcedure.Parameters["sync_row_count"].Value = updateCommand.ExecuteNonQuery();
        if ((int)storedProcedure.Parameters["sync_row_count"].Value == 0)
        {
          SQLiteCommand insertCommand = new SQLiteCommand(syncConnection.GenerateFromTemplate(SQLiteSyncObjectType.InsertTrackingRecord, tableTempateParameters), storedProcedure.Connection);
          storedProcedure.Parameters.CopyTo(insertCommand.Parameters);
          storedProcedure.Parameters["sync_row_count"].Value = insertCommand.ExecuteNonQuery();
        }
        return 0;
      };

      return storedProcedure;
    }

    /// <summary>
    /// Updates a tracking record, choosing the template by whether the stored record is already a
    /// tombstone.
    /// </summary>
    public IDbCommand CreateUpdateMetadataCommand()
    {
      SQLiteStoredProcedure storedProcedure = new SQLiteStoredProcedure();
      AddParamatersFromColumns(configuration, storedProcedure.Parameters, true);

      storedProcedure.Parameters.Add("sync_scope_local_id", SQLiteType.Integer);
      storedProcedure.Parameters.Add("sync_row_is_tombstone", SQLiteType.Integer);
      storedProcedure.Parameters.Add("sync_create_peer_key", SQLiteType.Integer);
      storedProcedure.Parameters.Add("sync_create_peer_timestamp", SQLiteType.Int64);
      storedProcedure.Parameters.Add("sync_update_peer_key", SQLiteType.Integer);
      storedProcedure.Parameters.Add("sync_update_peer_timestamp", SQLiteType.Int64);
      storedProcedure.Parameters.Add("sync_check_concurrency", SQLiteType.Integer);
      storedProcedure.Parameters.Add("sync_row_timestamp", SQLiteType.Int64);
      AddSyncRowCountParameter(storedProcedure.Parameters);

      storedProcedure.ExecuteNonQueryFunction = delegate
      {
        SQLiteCommand isTombstoneCommand = new SQLiteCommand(syncConnection.GenerateFromTemplate(SQLiteSyncObjectType.CheckIsTomstoneRecord, tableTempateParameters), storedProcedure.Connection);
        storedProcedure.Parameters.CopyTo(isTombstoneCommand.Parameters);
        // The check must return a single 64-bit integer; the (long) unboxing cast throws for
        // anything else, such as a null or DBNull result.
        bool tombstone = ((long)isTombstoneCommand.ExecuteScalar()) > 0;

        string commandText = string.Empty;

        // The tombstone template is used only when the stored record is a tombstone and the
        // incoming sync_row_is_tombstone is 1; every other combination uses the ordinary tracking
        // update. That parameter must hold a boxed int for the cast to succeed.
        if (tombstone && (int)storedProcedure.Parameters["sync_row_is_tombstone"].Value == 1)
          commandText = syncConnection.GenerateFromTemplate(SQLiteSyncObjectType.UpdateTombstoneTrackingRecord, tableTempateParameters);
        else
          commandText = syncConnection.GenerateFromTemplate(SQLiteSyncObjectType.UpdateTrackingRecord, tableTempateParameters);

        SQLiteCommand updateCommand = new SQLiteCommand(commandText, storedProcedure.Connection);
        storedProcedure.Parameters.CopyTo(updateCommand.Parameters);
        storedProcedure.Parameters["sync_row_count"].Value = updateCommand.ExecuteNonQuery();

        return 0;
      };

      return storedProcedure;
    }

    /// <summary>
    /// Deletes a tracking record by key, with the row timestamp and concurrency flag available to
    /// the template, and stores the affected row count in sync_row_count.
    /// </summary>
    public IDbCommand CreateDeleteMetadataCommand()
    {
      SQLiteStoredProcedure storedProcedure = new SQLiteStoredProcedure();
      AddParamatersFromColumns(configuration, storedProcedure.Parameters, true);
      storedProcedure.Parameters.Add("sync_row_timestamp", SQLiteType.Int64);
      storedProcedure.Parameters.Add("sync_check_concurrency", SQLiteType.Integer);
      AddSyncRowCountParameter(storedProcedure.Parameters);

      storedProcedure.ExecuteNonQueryFunction = delegate
      {
        SQLiteCommand deleteCommand = new SQLiteCommand(syncConnection.GenerateFromTemplate(SQLiteSyncObjectType.DeleteTrackingRecord, tableTempateParameters), storedProcedure.Connection);
        storedProcedure.Parameters.CopyTo(deleteCommand.Parameters);
        storedProcedure.Parameters["sync_row_count"].Value = deleteCommand.ExecuteNonQuery();
        return 0;
      };

      return storedProcedure;
    }

    private IDbCommand CreateRecordCUDCommand(string checkCommandText, string updateCommandText, bool usePrimaryKeyColumns)
    {
      SQLiteStoredProcedure storedProcedure = new SQLiteStoredProcedure();
      AddParamatersFromColumns(configuration, storedProcedure.Parameters, false);
      AddSyncRowCountParameter(storedProcedure.Parameters);

      storedProcedure.ExecuteNonQueryFunction = delegate{ 
                                                      SQLiteCommand command = new SQLiteCommand(checkCommandText, storedProcedure.Connection);
                                                      storedProcedure.Parameters.CopyTo(command.Parameters);
                                                      if ((long)command.ExecuteScalar() == 0)
                                                      {
                                                        SQLiteCommand updateCommand = new SQLiteCommand(updateCommandText, storedProcedure.Connection);
                                                        storedProcedure.Parameters.CopyTo(updateCommand.Parameters);
                                                        storedProcedure.Parameters["sync_row_count"].Value = updateCommand.ExecuteNonQuery();
                                                      }
                                                      return 0;
                                                    };
      return storedProcedure;
    }

    /// <summary>
    /// Installs the check-then-write delegate shared by the apply commands. The check's scalar is
    /// stored in sync_row_count first. The write runs when that count is positive and
    /// executeIfExist is set, or when it is zero and executeInsert is set. When no write runs,
    /// returnCkeckRowCount decides whether the check's count is kept or replaced by 0.
    /// </summary>
    private void AssignRecordUpdateCUDFunc(SQLiteStoredProcedure storedProcedure, string checkCommandText, string updateCommandText, bool executeIfExist, bool returnCkeckRowCount, bool executeInsert)
    {
      storedProcedure.ExecuteNonQueryFunction = delegate
      {
        SQLiteCommand checkCommand = new SQLiteCommand(checkCommandText, storedProcedure.Connection);
        storedProcedure.Parameters.CopyTo(checkCommand.Parameters);
        // Storing the check result boxed as a long is what lets the comparisons below unbox it
        // with (long).
        storedProcedure.Parameters["sync_row_count"].Value = (long)checkCommand.ExecuteScalar();
        if (((long)storedProcedure.Parameters["sync_row_count"].Value > 0) && executeIfExist == true
            || ((long)storedProcedure.Parameters["sync_row_count"].Value == 0) && executeInsert == true)
        {
          SQLiteCommand updateCommand = new SQLiteCommand(updateCommandText, storedProcedure.Connection);
          storedProcedure.Parameters.CopyTo(updateCommand.Parameters);
          // After a write, sync_row_count holds the write's affected-row count, an int rather than
          // the long stored above.
          storedProcedure.Parameters["sync_row_count"].Value = updateCommand.ExecuteNonQuery();
        }
        else if (!returnCkeckRowCount)
        {
          storedProcedure.Parameters["sync_row_count"].Value = 0;
        }

        return 0;
      };
    }

    /// <summary>
    /// Adds one parameter per column, named by the column's unquoted name, in configuration.Columns
    /// order and optionally limited to primary key columns. The SQLite type comes from mapping the
    /// declared type name to a DbType and that DbType to a SQLiteType.
    /// </summary>
    private void AddParamatersFromColumns(SyncProviderAdapterConfiguration configuration, SQLiteStoredProcedureParameterCollection parameters, bool usePrimaryKeyColumns)
    {
      IEnumerable<DbSyncColumnDescription> columns = configuration.Columns;

      if (usePrimaryKeyColumns)
        columns = columns.Where(c => c.IsPrimaryKey);

      foreach (DbSyncColumnDescription description in columns)
      {
        DbType type = SQLiteUtils.TypeNameToDbType(description.Type);
        SQLiteType sqLiteType = SQLiteUtils.DbTypeToSQLiteType(type);

        parameters.Add(description.UnquotedName, sqLiteType);
      }
    }

    /// <summary>
    /// Every write command gets this output parameter, and its delegate overwrites the value during
    /// execution.
    /// </summary>
    private void AddSyncRowCountParameter(SQLiteStoredProcedureParameterCollection parameters)
    {
      parameters.Add("sync_row_count", SQLiteType.Integer).Direction = ParameterDirection.Output;
    }
  }

  /// <summary>
  /// Parameter whose type is held only in SQLiteType; reading or setting the inherited DbType
  /// throws NotSupportedException.
  /// </summary>
  internal class SQLiteStoredProcedureParamater : DbParameterBase
  {
    public SQLiteStoredProcedureParameterCollection Parent { get; set; }

    public override DbType DbType
    {
      get
      {
        throw new System.NotSupportedException();
      }
      set
      {
        throw new System.NotSupportedException();
      }
    }

    public SQLiteType SQLiteType { get; set; }

    /// <summary>
    /// Resetting restores NChar as the SQLite type, since DbType cannot be used.
    /// </summary>
    public override void ResetDbType()
    {
      SQLiteType = SQLiteType.NChar;
    }

  }
}
