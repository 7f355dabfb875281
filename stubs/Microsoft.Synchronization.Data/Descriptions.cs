// Stand-in for the sync framework's scope, table and column descriptions (host: the sync
// framework): plain holders of what a provider describes and provisions.
using System.Collections.ObjectModel;
using System.Data.Common;

namespace Microsoft.Synchronization.Data
{
  public class DbSyncScopeDescription
  {
    public DbSyncScopeDescription(string scopeName)
    {
      ScopeName = scopeName;
      Tables = new Collection<DbSyncTableDescription>();
    }

    public string ScopeName { get; set; }
    public Collection<DbSyncTableDescription> Tables { get; private set; }
  }

  public class DbSyncTableDescription
  {
    public DbSyncTableDescription(string tableName)
    {
      GlobalName = LocalName = tableName;
      Columns = new Collection<DbSyncColumnDescription>();
      FilterColumns = new Collection<DbSyncColumnDescription>();
      FilterParameters = new Collection<DbParameter>();
    }

    /// <summary>The table's name on every peer; LocalName is its name in this database.</summary>
    public string GlobalName { get; set; }
    public string LocalName { get; set; }
    public Collection<DbSyncColumnDescription> Columns { get; private set; }
    public string FilterClause { get; set; }
    public Collection<DbSyncColumnDescription> FilterColumns { get; private set; }
    public Collection<DbParameter> FilterParameters { get; private set; }
  }

  public class DbSyncColumnDescription
  {
    public string UnquotedName { get; set; }
    public string Type { get; set; }
    public string Size { get; set; }
    public int Precision { get; set; }
    public int Scale { get; set; }
    public bool IsNullable { get; set; }
    public bool IsPrimaryKey { get; set; }
  }
}
