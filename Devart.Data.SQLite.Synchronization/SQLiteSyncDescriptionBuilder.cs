/*
 * Public entry points that describe a sync scope or table from a SQLite database. Each one wraps
 * the given SQLiteConnection in a new SQLiteSyncConnection and delegates to
 * SyncDescriptionBuilder.
 */
using Microsoft.Synchronization.Data;
using Devart.Data.Synchronization;

namespace Devart.Data.SQLite.Synchronization
{
  /// <include file='Doc/SQLiteSyncDescriptionBuilder.xml' path='docs/Class[@name="SQLiteSyncDescriptionBuilder"]/*' />
  public class SQLiteSyncDescriptionBuilder
  {
    /// <include file='Doc/SQLiteSyncDescriptionBuilder.xml' path='docs/Method[@name="GetDescriptionForScope(string,SQLiteConnection)"]/*' />
    public static DbSyncScopeDescription GetDescriptionForScope(string scopeName, SQLiteConnection connection)
    {
      // With no prefix or schema given, both are passed as empty strings, and the scope name moves
      // to last place in the shared builder's argument order.
      return SyncDescriptionBuilder.GetDescriptionForScope(new SQLiteSyncConnection(connection), string.Empty, string.Empty, scopeName);
    }

    /// <include file='Doc/SQLiteSyncDescriptionBuilder.xml' path='docs/Method[@name="GetDescriptionForScope(string,string,SQLiteConnection)"]/*' />
    public static DbSyncScopeDescription GetDescriptionForScope(string scopeName, string objectPrefix, SQLiteConnection connection)
    {
      // Only the object prefix is supplied; the schema stays empty.
      return SyncDescriptionBuilder.GetDescriptionForScope(new SQLiteSyncConnection(connection), objectPrefix, string.Empty, scopeName);
    }
    
    /// <include file='Doc/SQLiteSyncDescriptionBuilder.xml' path='docs/Method[@name="GetDescriptionForScope(string,string,string,SQLiteConnection)"]/*' />
    public static DbSyncScopeDescription GetDescriptionForScope(string scopeName, string objectPrefix, string objectSchema, SQLiteConnection connection)
    {
      // Passes prefix and schema as given, reordered so the scope name comes last.
      return SyncDescriptionBuilder.GetDescriptionForScope(new SQLiteSyncConnection(connection), objectPrefix, objectSchema, scopeName);
    }

    /// <include file='Doc/SQLiteSyncDescriptionBuilder.xml' path='docs/Method[@name="GetDescriptionForTable(string,SQLiteConnection)"]/*' />
    public static DbSyncTableDescription GetDescriptionForTable(string tableName, SQLiteConnection connection)
    {
      // Forwards only the table name, with no column list.
      return SyncDescriptionBuilder.GetDescriptionForTable(new SQLiteSyncConnection(connection), tableName);
    }

    /// <include file='Doc/SQLiteSyncDescriptionBuilder.xml' path='docs/Method[@name="GetDescriptionForTable(string,Collection_string,SQLiteConnection)"]/*' />
    public static DbSyncTableDescription GetDescriptionForTable(string tableName, System.Collections.ObjectModel.Collection<string> columnNames, SQLiteConnection connection)
    {
      // The columnNames collection is passed straight through to the shared builder.
      return SyncDescriptionBuilder.GetDescriptionForTable(new SQLiteSyncConnection(connection), tableName, columnNames);
    }
  }
}
