/*
 * Provisions a scope description on one connection inside a single transaction. Apply creates any
 * missing store objects and refuses a scope name that already exists. For each table it uses a
 * subclass-made SyncTableProvisioning to create the tracking table and triggers and get the
 * table's configuration, then calls the overridable procedure step. At the end it writes all the
 * configurations under the scope name and commits. The prefix and schema are forwarded to the
 * shared SyncConnection.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using Microsoft.Synchronization.Data;

namespace Devart.Data.Synchronization
{
  /// <summary>
  /// Provisions a scope in one transaction: the store tables when they are missing, each table's
  /// objects, and the scope with its tables' configuration in the store.
  /// </summary>
  public abstract class SyncScopeProvisioning
  {
    internal readonly SyncConnection syncConnection;
    private readonly DbConnection connection;

    protected SyncScopeProvisioning(DbConnection connection, DbSyncScopeDescription scopeDescription, SyncScopeProvisioningType provisioningType)
    {
      this.connection = connection;
      syncConnection = CreateSyncConnection(connection);
      ScopeDescription = scopeDescription;
      ProvisioningType = provisioningType;
    }

    public DbSyncScopeDescription ScopeDescription { get; set; }
    /// <summary>
    /// Apply does not read this value.
    /// </summary>
    public SyncScopeProvisioningType ProvisioningType { get; set; }

    public string ObjectPrefix
    {
      get { return syncConnection.ObjectPrefix; }
      set { syncConnection.ObjectPrefix = value; }
    }

    public string ObjectSchema
    {
      get { return syncConnection.ObjectSchema; }
      set { syncConnection.ObjectSchema = value; }
    }

    internal abstract SyncConnection CreateSyncConnection(DbConnection connection);

    protected abstract SyncTableProvisioning CreateTableProvisioning(DbConnection connection, DbSyncTableDescription table);

    /// <summary>Creates the procedures of the table's adapter, whose parameters come from its columns.</summary>
    protected virtual void ExecuteCommandWithParameters(SyncTableProvisioning table)
    {
      table.CreateProcedures();
    }

    public void Apply()
    {
      syncConnection.BeginConnection();
      try
      {
        using (DbTransaction transaction = connection.BeginTransaction())
        {
          syncConnection.Transaction = transaction;
          // The store tables are ensured before the existence check so that ScopeExists has tables
          // to query.
          syncConnection.CreateMissingStoreObjects();
          // A second Apply for the same scope name throws here, before any table objects are made,
          // and the commit is never reached.
          if (syncConnection.ScopeExists(ScopeDescription.ScopeName))
            throw new InvalidOperationException(string.Format("The scope '{0}' is already provisioned in {1}.", ScopeDescription.ScopeName, syncConnection.DisplayDatabaseName));
          List<SyncProviderAdapterConfiguration> configurations = new List<SyncProviderAdapterConfiguration>();
          foreach (DbSyncTableDescription table in ScopeDescription.Tables)
          {
            // The objects come before the procedures because CreateTableObjects, through
            // SelectTable, sets the connection's current table and template parameters, which
            // CreateProcedures then uses.
            SyncTableProvisioning tableProvisioning = CreateTableProvisioning(connection, table);
            configurations.Add(tableProvisioning.CreateTableObjects());
            ExecuteCommandWithParameters(tableProvisioning);
          }
          // The configurations are written once, in ScopeDescription.Tables order, which is the
          // order GetDescriptionForScope later reads them back.
          syncConnection.WriteScope(ScopeDescription.ScopeName, configurations);
          transaction.Commit();
        }
      }
      finally
      {
        // The transaction is cleared even when provisioning throws, so the connection does not
        // keep a disposed transaction.
        syncConnection.Transaction = null;
        syncConnection.EndConnection();
      }
    }
  }
}
