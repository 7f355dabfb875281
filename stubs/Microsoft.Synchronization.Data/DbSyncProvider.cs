// Stand-in for the sync framework's DbSyncProvider and DbSyncAdapter (host: the sync framework's
// orchestrator, which is not rebuilt). They hold the commands a provider sets up, and declare the
// hooks a host drives a provider with.
using System.Collections.ObjectModel;
using System.Data;

namespace Microsoft.Synchronization.Data
{
  public abstract class DbSyncProvider
  {
    protected DbSyncProvider()
    {
      SyncAdapters = new Collection<DbSyncAdapter>();
    }

    public string ScopeName { get; set; }
    public IDbConnection Connection { get; set; }
    public IDbCommand SelectNewTimestampCommand { get; set; }
    public IDbCommand SelectScopeInfoCommand { get; set; }
    public IDbCommand UpdateScopeInfoCommand { get; set; }
    public Collection<DbSyncAdapter> SyncAdapters { get; private set; }

    /// <summary>Readies the provider's connection, commands and adapters for a sync session.</summary>
    public abstract void BeginSession();
    public abstract void EndSession();

    /// <summary>The transaction the host reads the provider's changes in.</summary>
    public abstract IDbTransaction BeginEnumerationTransaction();

    /// <summary>The transaction the host applies changes to the provider in.</summary>
    public abstract IDbTransaction BeginApplicationTransaction();
  }

  /// <summary>The commands that read and apply the changes of one table.</summary>
  public class DbSyncAdapter
  {
    public DbSyncAdapter()
    {
      RowIdColumns = new Collection<string>();
    }

    public string TableName { get; set; }
    public string RemoteTableName { get; set; }
    public Collection<string> RowIdColumns { get; private set; }
    public IDbCommand SelectIncrementalChangesCommand { get; set; }
    public IDbCommand SelectRowCommand { get; set; }
    public IDbCommand InsertCommand { get; set; }
    public IDbCommand UpdateCommand { get; set; }
    public IDbCommand DeleteCommand { get; set; }
    public IDbCommand InsertMetadataCommand { get; set; }
    public IDbCommand UpdateMetadataCommand { get; set; }
    public IDbCommand DeleteMetadataCommand { get; set; }
    public IDbCommand SelectMetadataForCleanupCommand { get; set; }
  }
}
