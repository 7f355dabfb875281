/*
 * Builds sync-framework descriptions through a SyncConnection, either from a scope's stored
 * configuration or from a table's live columns. The scope method sets the connection's prefix and
 * schema, then turns each stored table configuration into a table description. The table methods
 * read the columns from the connection. The column-list overload checks every requested name
 * before it adds anything.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Synchronization.Data;

namespace Devart.Data.Synchronization
{
  /// <summary>Describes a table from the database, or a provisioned scope from its store.</summary>
  public static class SyncDescriptionBuilder
  {
    /// <summary>The description of a scope provisioned in the store that the prefix and schema name.</summary>
    public static DbSyncScopeDescription GetDescriptionForScope(SyncConnection connection, string objectPrefix, string objectSchema, string scopeName)
    {
      // These settings stay on the connection after the call returns, and they are set before the
      // read that goes through the same connection.
      connection.ObjectPrefix = objectPrefix;
      connection.ObjectSchema = objectSchema;
      DbSyncScopeDescription scope = new DbSyncScopeDescription(scopeName);
      foreach (SyncProviderAdapterConfiguration configuration in connection.ReadScopeConfiguration(scopeName))
      {
        // One table description per stored configuration, carrying its local name, global name and
        // filter clause.
        DbSyncTableDescription table = new DbSyncTableDescription(configuration.TableName) { GlobalName = configuration.GlobalTableName, FilterClause = configuration.FilterClause };
        // Columns and filter columns keep their stored order.
        configuration.Columns.ForEach(table.Columns.Add);
        configuration.FilterColumns.ForEach(table.FilterColumns.Add);
        scope.Tables.Add(table);
      }
      return scope;
    }

    public static DbSyncTableDescription GetDescriptionForTable(SyncConnection connection, string tableName)
    {
      DbSyncTableDescription table = new DbSyncTableDescription(tableName);
      // Every column, in the order GetTableColumns returns them.
      connection.GetTableColumns(tableName).ForEach(table.Columns.Add);
      return table;
    }

    /// <summary>Only the listed columns, in the table's order.</summary>
    public static DbSyncTableDescription GetDescriptionForTable(SyncConnection connection, string tableName, Collection<string> columnNames)
    {
      DbSyncTableDescription table = new DbSyncTableDescription(tableName);
      var columns = connection.GetTableColumns(tableName);
      // Names are checked before anything is added, and the first name with no match under the
      // connection's comparator throws; requesting "id" and "nme" from a table with id and name
      // throws for 'nme'.
      foreach (string name in columnNames.Where(name => !columns.Any(column => connection.StringComparator().Equals(column.UnquotedName, name))))
        throw new ArgumentException(string.Format("The table '{0}' has no column '{1}'.", tableName, name));
      // Filtering the table's list rather than the requested one keeps the table's order and
      // yields each column once; requesting "name", "id" gives id, name when the table lists id
      // first.
      columns.Where(column => columnNames.Contains(column.UnquotedName, connection.StringComparator())).ToList().ForEach(table.Columns.Add);
      return table;
    }
  }
}
