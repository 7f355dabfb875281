namespace Devart.Data.Synchronization
{
  /// <summary>
  /// The values a table's SQL templates are filled with: each property fills the placeholder of
  /// its name, such as {TrackingTable}.
  /// </summary>
  public class TableTemplateParameters
  {
    public string Table { get; set; }
    public string TrackingTable { get; set; }
    public string TrackingTableNameShort { get; set; }
    public string TableAlias { get; set; }
    public string TrackingTableAlias { get; set; }
    public string TableNonPkColumnsList { get; set; }
    public int TableNonPkColumnsListCount { get; set; }
    public string TablePkColumnsList { get; set; }
    public string TrackingTablePkColumnsList { get; set; }
    public int TrackingTablePkColumnsListCount { get; set; }
    public string TrackingTablePkColumnsDefinition { get; set; }
    public string TableInsertColumns { get; set; }
    public string TableInsertParameters { get; set; }
    public string InsertPrimaryKeyColumns { get; set; }
    public string InsertPrimaryKeyParameters { get; set; }
    public string TableUpdateColumns { get; set; }
    public string TrackingTablePrimaryKeyCondition { get; set; }
    public string TrackingTablePrimaryKeyConditionWithoutAlias { get; set; }
    public string JoinCondition { get; set; }
    public string FilterCondition { get; set; }
    public string GetNewTimestamp { get; set; }
    /// <summary>Trigger bodies: the new row's key values, and the key matched against the new or old row.</summary>
    public string NewPrimaryKeyValues { get; set; }
    public string NewPrimaryKeyCondition { get; set; }
    public string OldPrimaryKeyCondition { get; set; }
    /// <summary>Procedure signatures: every column, or the key columns, as parameters.</summary>
    public string ProcedureParameters { get; set; }
    public string ProcedurePrimaryKeyParameters { get; set; }
    public string FilterParametersDefinition { get; set; }
  }
}
