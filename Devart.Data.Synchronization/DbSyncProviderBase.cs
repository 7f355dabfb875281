/*
 * Builds, per session, the commands a sync provider runs. BeginSession opens the connection if it
 * is closed, creates the dialect's SyncConnection, binds the three scope commands to the
 * connection and creates one adapter per table configuration read from the store. Subclasses
 * supply the dialect through CreateSyncConnection and the transactions through the two Create
 * methods. EndSession closes the connection only if BeginSession opened it, so a connection the
 * caller opened stays open. The prefix and schema are copied to the SyncConnection at each
 * session, so changes take effect at the next BeginSession.
 */
using System.Data;
using System.Data.Common;
using System.Linq;
using Microsoft.Synchronization.Data;

namespace Devart.Data.Synchronization
{
  /// <summary>
  /// A provider of one scope on one connection. A session sets up the scope commands and one
  /// adapter per table of the scope's stored configuration; by default the scope commands are SQL
  /// from the dialect's templates and the adapters call the table's provisioned procedures.
  /// </summary>
  public abstract class DbSyncProviderBase : DbSyncProvider
  {
    /// <summary>
    /// Created anew by each BeginSession; it names objects and reads the scope configuration for
    /// that session.
    /// </summary>
    internal SyncConnection syncConnection;
    private bool openedHere;

    /// <summary>
    /// No prefix and no schema: object names are neither prefixed nor qualified.
    /// </summary>
    protected DbSyncProviderBase(string scopeName, DbConnection connection)
      : this(scopeName, connection, string.Empty, null)
    {
    }

    protected DbSyncProviderBase(string scopeName, DbConnection connection, string objectPrefix, string objectSchema)
    {
      ScopeName = scopeName;
      Connection = connection;
      ObjectPrefix = objectPrefix;
      ObjectSchema = objectSchema;
    }

    public string ObjectPrefix { get; set; }
    public string ObjectSchema { get; set; }

    /// <summary>{0} is the forgotten knowledge column, {1} the scope table.</summary>
    protected string SelectScopeInfo
    {
      get
      {
        return "SELECT scope_id AS sync_scope_id, scope_sync_knowledge AS sync_scope_knowledge, {0} AS sync_scope_cleanup_knowledge, " +
               "scope_timestamp AS sync_scope_timestamp, scope_local_id AS sync_scope_local_id FROM {1} WHERE sync_scope_name = @sync_scope_name";
      }
    }

    protected string ScopeForgottenKnowledgeColName
    {
      get { return "scope_tombstone_cleanup_knowledge"; }
    }

    internal abstract SyncConnection CreateSyncConnection(DbConnection connection);
    protected abstract IDbTransaction CreateApplicationTransaction();
    protected abstract IDbTransaction CreateEnumerationTransaction();

    /// <summary>Opens the connection and sets up the scope commands and the adapters of the scope's tables.</summary>
    public override void BeginSession()
    {
      openedHere = Connection.State != ConnectionState.Open;
      if (openedHere)
        Connection.Open();
      syncConnection = CreateSyncConnection((DbConnection)Connection);
      syncConnection.ObjectPrefix = ObjectPrefix;
      syncConnection.ObjectSchema = ObjectSchema;
      SelectNewTimestampCommand = OnConnection(CreateSelectNewTimestampCommand());
      SelectScopeInfoCommand = OnConnection(CreateSelectScopeInfoCommand());
      UpdateScopeInfoCommand = OnConnection(CreateUpdateScopeInfoCommand());
      // Cleared so a repeated BeginSession does not add the tables' adapters twice.
      SyncAdapters.Clear();
      // Throws InvalidOperationException if the scope is not provisioned in this database.
      foreach (SyncProviderAdapterConfiguration configuration in syncConnection.ReadScopeConfiguration(ScopeName))
      {
        DbSyncAdapter adapter = ConfigurateAdapter(configuration);
        // Commands the adapter leaves null, such as SelectMetadataForCleanupCommand with the
        // default ConfigurateAdapter, pass through OnConnection unchanged; all the others get this
        // connection, including commands an override builds some other way.
        foreach (IDbCommand command in new[] { adapter.SelectIncrementalChangesCommand, adapter.SelectRowCommand, adapter.InsertCommand,
          adapter.UpdateCommand, adapter.DeleteCommand, adapter.InsertMetadataCommand, adapter.UpdateMetadataCommand,
          adapter.DeleteMetadataCommand, adapter.SelectMetadataForCleanupCommand })
          OnConnection(command);
        SyncAdapters.Add(adapter);
      }
    }

    public override void EndSession()
    {
      if (openedHere)
        Connection.Close();
      // Reset so a later EndSession does not close a connection that this session did not open.
      openedHere = false;
    }

    public override IDbTransaction BeginEnumerationTransaction()
    {
      return CreateEnumerationTransaction();
    }

    public override IDbTransaction BeginApplicationTransaction()
    {
      return CreateApplicationTransaction();
    }

    private IDbCommand OnConnection(IDbCommand command)
    {
      if (command != null)
        command.Connection = Connection;
      return command;
    }

    /// <summary>A SQL command with the named input parameters and, if given, one output parameter.</summary>
    private IDbCommand CreateTextCommand(string commandText, string outputParameter, params string[] inputParameters)
    {
      IDbCommand command = Connection.CreateCommand();
      command.CommandText = commandText;
      // The output parameter, if any, comes after the inputs. Example: the update scope command
      // gets its five inputs in order, then sync_row_count as Output.
      foreach (string name in inputParameters.Concat(outputParameter == null ? new string[0] : new[] { outputParameter }))
      {
        DbParameter parameter = syncConnection.CreateParameter();
        parameter.ParameterName = name;
        parameter.Direction = name == outputParameter ? ParameterDirection.Output : ParameterDirection.Input;
        command.Parameters.Add(parameter);
      }
      return command;
    }

    /// <summary>Sets the output parameter sync_new_timestamp to a new timestamp of the database.</summary>
    protected virtual IDbCommand CreateSelectNewTimestampCommand()
    {
      // The template is named after the enum value; its {Timestamp} is replaced by the dialect's
      // new-timestamp expression before the command is built.
      return CreateTextCommand(syncConnection.GetTemplate(SyncObjectType.SelectNewTimestampProcedureCommand.ToString())
        .Replace("{Timestamp}", syncConnection.NewTimestamp), "sync_new_timestamp");
    }

    protected virtual IDbCommand CreateSelectScopeInfoCommand()
    {
      // {0} gets the forgotten knowledge column and {1} the quoted scope table; the only parameter
      // is the input sync_scope_name.
      return CreateTextCommand(string.Format(SelectScopeInfo, ScopeForgottenKnowledgeColName, syncConnection.GetFullName(SyncObjectType.ScopeTable)),
        null, "sync_scope_name");
    }

    /// <summary>Stores the scope's knowledge and timestamp; sync_row_count tells whether the scope was updated.</summary>
    protected virtual IDbCommand CreateUpdateScopeInfoCommand()
    {
      // The template's {0} gets the quoted, possibly schema-qualified scope table name.
      return CreateTextCommand(string.Format(syncConnection.GetTemplate(SyncObjectType.UpdateScopeInfoProcedureCommand.ToString()),
        syncConnection.GetFullName(SyncObjectType.ScopeTable)), "sync_row_count",
        "sync_scope_name", "sync_scope_knowledge", "sync_scope_cleanup_knowledge", "sync_check_concurrency", "sync_scope_timestamp");
    }

    /// <summary>An adapter whose commands call the table's provisioned procedures.</summary>
    protected virtual DbSyncAdapter ConfigurateAdapter(SyncProviderAdapterConfiguration configuration)
    {
      // Makes this table current so that CreateProcedureCommand names its procedures; naming needs
      // no template parameters.
      syncConnection.SetTable(configuration.TableName, null);
      DbSyncAdapter adapter = new DbSyncAdapter { TableName = configuration.TableName, RemoteTableName = configuration.GlobalTableName };
      // RowIdColumns gets the unquoted names of the primary key columns, in configuration order.
      foreach (DbSyncColumnDescription column in configuration.Columns.Where(c => c.IsPrimaryKey))
        adapter.RowIdColumns.Add(column.UnquotedName);
      adapter.SelectIncrementalChangesCommand = CreateProcedureCommand(SyncObjectType.SelectIncremental);
      adapter.SelectRowCommand = CreateProcedureCommand(SyncObjectType.SelectRow);
      adapter.InsertCommand = CreateProcedureCommand(SyncObjectType.Insert);
      adapter.UpdateCommand = CreateProcedureCommand(SyncObjectType.Update);
      adapter.DeleteCommand = CreateProcedureCommand(SyncObjectType.Delete);
      adapter.InsertMetadataCommand = CreateProcedureCommand(SyncObjectType.InsertMetadata);
      adapter.UpdateMetadataCommand = CreateProcedureCommand(SyncObjectType.UpdateMetadata);
      adapter.DeleteMetadataCommand = CreateProcedureCommand(SyncObjectType.DeleteMetadata);
      return adapter;
    }

    private IDbCommand CreateProcedureCommand(SyncObjectType procedure)
    {
      // CommandText is the quoted procedure name, qualified with the object schema, e.g.
      // "sync"."x_Orders_insert" for Insert with prefix x_ and schema sync. The parameters come
      // from the dialect's DeriveParameters, which throws NotSupportedException unless a subclass
      // overrides it.
      IDbCommand command = Connection.CreateCommand();
      command.CommandType = CommandType.StoredProcedure;
      command.CommandText = syncConnection.GetFullName(procedure);
      syncConnection.DeriveProcedureParameters(command);
      return command;
    }
  }
}
