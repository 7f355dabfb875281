using System.Collections.Generic;
using System.Data.Common;
using System.Xml.Serialization;
using Microsoft.Synchronization.Data;

namespace Devart.Data.Synchronization
{
  /// <summary>
  /// How one table of a scope is synchronized. A scope keeps its tables' configurations in the
  /// store, from which a provider builds its adapters.
  /// </summary>
  public class SyncProviderAdapterConfiguration
  {
    public SyncProviderAdapterConfiguration()
    {
      Columns = new List<DbSyncColumnDescription>();
      FilterColumns = new List<DbSyncColumnDescription>();
      FilterParameters = new List<DbParameter>();
    }

    public string TableName { get; set; }
    public string GlobalTableName { get; set; }
    public string TrackingTableName { get; set; }
    public string TrackingTableNameShort { get; set; }
    public List<DbSyncColumnDescription> Columns { get; set; }
    public string FilterClause { get; set; }
    public List<DbSyncColumnDescription> FilterColumns { get; set; }

    /// <summary>Used while the table is provisioned; the store keeps the procedures that declare them.</summary>
    [XmlIgnore]
    public List<DbParameter> FilterParameters { get; set; }
  }
}
