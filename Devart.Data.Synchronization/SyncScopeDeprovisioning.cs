/*
 * Removes a scope's sync objects and its store record, or every scope and then the store itself,
 * with each public call run in one transaction. A subclass supplies the SyncConnection, and the
 * prefix and schema are forwarded to it. Before dropping anything, DropScope collects the tables
 * of all other scopes. A table still listed by another scope keeps its procedures, triggers and
 * tracking table, and only the scope's record is deleted.
 */
using System;
using System.Data.Common;
using System.Linq;

namespace Devart.Data.Synchronization
{
  /// <summary>
  /// Removes a scope: the objects of its tables that no other scope uses, and its records in the
  /// store; or the whole store with every scope.
  /// </summary>
  public abstract class SyncScopeDeprovisioning
  {
    internal readonly SyncConnection syncConnection;
    private readonly DbConnection connection;

    protected SyncScopeDeprovisioning(DbConnection connection)
    {
      this.connection = connection;
      // This call is virtual and made from the base constructor, so a subclass override runs
      // before that subclass's constructor body.
      syncConnection = CreateSyncConnection(connection);
    }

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

    /// <summary>The names of the procedures of the table's adapter.</summary>
    protected virtual string[] GetAdapterProcedures(SyncProviderAdapterConfiguration adapterConfiguration)
    {
      // Making the table current is what lets GetName produce this table's procedure names; no
      // template values are needed just to name them.
      syncConnection.SetTable(adapterConfiguration.TableName, null);
      return SyncTableProvisioning.Procedures.Select(procedure => syncConnection.GetName(procedure)).ToArray();
    }

    public void DeprovisionScope(string scopeName)
    {
      InTransaction(() => DropScope(scopeName));
    }

    public void DeprovisionStore()
    {
      InTransaction(() =>
      {
        // Each scope is dropped in turn, and the store objects go only after every scope's objects
        // and records have been handled.
        foreach (string scopeName in syncConnection.GetScopeNames())
          DropScope(scopeName);
        syncConnection.DropStoreObjects();
      });
    }

    /// <summary>
    /// Commit is reached only if the action completes; on any exception the transaction is disposed
    /// uncommitted, and the finally block still clears it from the connection and ends the
    /// connection.
    /// </summary>
    private void InTransaction(Action action)
    {
      syncConnection.BeginConnection();
      try
      {
        using (DbTransaction transaction = connection.BeginTransaction())
        {
          syncConnection.Transaction = transaction;
          action();
          transaction.Commit();
        }
      }
      finally
      {
        syncConnection.Transaction = null;
        syncConnection.EndConnection();
      }
    }

    private void DropScope(string scopeName)
    {
      // Scope names are compared ordinally here, while table names below use the connection's
      // comparator. If scopes A and B both list orders, dropping A leaves the objects of orders in
      // place.
      string[] tablesOfOtherScopes = syncConnection.GetScopeNames().Where(name => name != scopeName)
        .SelectMany(syncConnection.ReadScopeConfiguration).Select(configuration => configuration.TableName).ToArray();
      foreach (SyncProviderAdapterConfiguration configuration in syncConnection.ReadScopeConfiguration(scopeName))
      {
        if (tablesOfOtherScopes.Contains(configuration.TableName, syncConnection.StringComparator()))
          continue;
        foreach (string procedure in GetAdapterProcedures(configuration))
          syncConnection.DropProcedure(procedure);
        // The table is set again here so that the trigger and tracking-table drops still target it
        // when an override of GetAdapterProcedures does not set it.
        syncConnection.SetTable(configuration.TableName, null);
        foreach (SyncObjectType trigger in SyncTableProvisioning.Triggers)
          syncConnection.DropObject(trigger);
        // The drop order is procedures, then triggers, then the tracking table; the user table
        // itself is never dropped.
        syncConnection.DropObject(SyncObjectType.TrackingTable);
      }
      // The scope record is deleted even when every one of its tables was shared and skipped.
      syncConnection.DeleteScope(scopeName);
    }
  }
}
