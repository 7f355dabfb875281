namespace Devart.Data.Synchronization
{
  /// <summary>
  /// The objects a scope keeps in a database. Each member's name is also the name of the dialect's
  /// SQL template that creates it. The order groups them: store tables, the timestamp function, the
  /// table and its tracking table, triggers, then the procedures of the table's adapter.
  /// </summary>
  public enum SyncObjectType
  {
    ScopeInfoTable,
    ScopeTable,
    ScopeConfigTable,
    SchemaInfoTable,
    ScopeTemplatesTable,
    ScopeParametersTable,
    AnchorSave,
    Timestamp,
    Table,
    TrackingTable,
    PopulateTrackingTable,
    InsertTrigger,
    UpdateTrigger,
    DeleteTrigger,
    SelectIncremental,
    SelectRow,
    Insert,
    Update,
    Delete,
    InsertMetadata,
    UpdateMetadata,
    DeleteMetadata,
    SelectNewTimestampProcedureCommand,
    UpdateScopeInfoProcedureCommand
  }
}
