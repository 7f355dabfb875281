using System.Data.Common;
using System.Linq;
using Microsoft.Synchronization.Data;

namespace Devart.Data.Synchronization
{
  /// <summary>
  /// Provisions one table: its tracking table with a tracking row for each row already there, the
  /// triggers that keep the tracking rows, and the procedures of the table's adapter.
  /// </summary>
  public abstract class SyncTableProvisioning
  {
    internal static readonly SyncObjectType[] Procedures =
    {
      SyncObjectType.SelectIncremental, SyncObjectType.SelectRow, SyncObjectType.Insert, SyncObjectType.Update, SyncObjectType.Delete,
      SyncObjectType.InsertMetadata, SyncObjectType.UpdateMetadata, SyncObjectType.DeleteMetadata
    };
    internal static readonly SyncObjectType[] Triggers = { SyncObjectType.InsertTrigger, SyncObjectType.UpdateTrigger, SyncObjectType.DeleteTrigger };

    internal readonly SyncConnection syncConnection;

    internal SyncTableProvisioning(SyncConnection connection, DbSyncTableDescription tableDescription)
    {
      syncConnection = connection;
      TableDescription = tableDescription;
    }

    public DbSyncTableDescription TableDescription { get; private set; }

    /// <summary>Provisions the table, and the store if it is missing, inside the caller's transaction.</summary>
    public void Apply(DbTransaction transaction)
    {
      syncConnection.Transaction = transaction;
      syncConnection.BeginConnection();
      try
      {
        syncConnection.CreateMissingStoreObjects();
        CreateTableObjects();
        CreateProcedures();
      }
      finally
      {
        syncConnection.EndConnection();
        syncConnection.Transaction = null;
      }
    }

    /// <summary>Makes the table the connection's current table and returns its configuration.</summary>
    internal SyncProviderAdapterConfiguration SelectTable()
    {
      DbSyncTableDescription table = TableDescription;
      syncConnection.SetTable(table.LocalName, null);
      SyncProviderAdapterConfiguration configuration = new SyncProviderAdapterConfiguration
      {
        TableName = table.LocalName,
        GlobalTableName = table.GlobalName,
        TrackingTableName = syncConnection.GetFullName(SyncObjectType.TrackingTable),
        TrackingTableNameShort = syncConnection.GetName(SyncObjectType.TrackingTable),
        Columns = table.Columns.ToList(),
        FilterClause = table.FilterClause,
        FilterColumns = table.FilterColumns.ToList(),
        FilterParameters = table.FilterParameters.ToList()
      };
      syncConnection.SetTable(table.LocalName, syncConnection.CreateTableTemplateParameters(syncConnection.GetFullName(SyncObjectType.Table),
        configuration.TrackingTableName, configuration.TrackingTableNameShort, configuration.Columns, configuration.FilterColumns,
        configuration.FilterParameters, configuration.FilterClause));
      return configuration;
    }

    /// <summary>Creates the tracking table, filled for the rows already there, and the triggers, unless they exist.</summary>
    internal SyncProviderAdapterConfiguration CreateTableObjects()
    {
      SyncProviderAdapterConfiguration configuration = SelectTable();
      if (!syncConnection.ObjectExists(SyncObjectType.TrackingTable))
      {
        syncConnection.CreateObject(SyncObjectType.TrackingTable);
        syncConnection.CreateObject(SyncObjectType.PopulateTrackingTable);
      }
      foreach (SyncObjectType trigger in Triggers)
        if (!syncConnection.ObjectExists(trigger))
          syncConnection.CreateObject(trigger);
      return configuration;
    }

    internal void CreateProcedures()
    {
      foreach (SyncObjectType procedure in Procedures)
        if (!syncConnection.ProcedureExists(syncConnection.GetName(procedure)))
          syncConnection.CreateObject(procedure, syncConnection.GetFullName(procedure), syncConnection.TableParameters);
    }
  }
}
