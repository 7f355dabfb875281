// Replacement for the SQLite data provider's connection (Devart.Data.SQLite), handing the work on
// to Microsoft.Data.Sqlite. Its schema collections are computed from the database itself
// (sqlite_master and the table, index and foreign-key pragmas); the sync base reads Tables,
// Triggers and Columns.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Microsoft.Data.Sqlite;

namespace Devart.Data.SQLite
{
  public class SQLiteConnection : DbConnection
  {
    // Each collection's columns; the leading ones, in order, are the ones its restrictions narrow.
    private static readonly Dictionary<string, string[]> collections = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase)
    {
      { "MetaDataCollections", new[] { "CollectionName", "NumberOfRestrictions" } },
      { "ssistables", new[] { "Catalog", "Name", "Type" } },
      { "Tables", new[] { "Catalog", "Name", "Type" } },
      { "Triggers", new[] { "Catalog", "Table", "Name" } },
      { "Columns", new[] { "Catalog", "Table", "Name", "Position", "TypeName", "CharacterMaximumLength", "Precision", "Scale", "Nullable", "PrimaryKey" } },
      { "Indexes", new[] { "Catalog", "Table", "Name", "IsUnique" } },
      { "IndexColumns", new[] { "TableCatalog", "Table", "Index", "Name", "Position" } },
      { "ForeignKeys", new[] { "Catalog", "Table", "Name", "ReferencedTable", "ReferencedKey" } },
      { "ForeignKeyColumns", new[] { "Catalog", "Table", "ForeignKey", "Name", "ReferencedTable", "ReferencedColumn", "Position" } },
    };
    private static readonly Dictionary<string, int> restrictionCounts = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase)
    {
      { "MetaDataCollections", 0 }, { "ssistables", 3 }, { "Tables", 3 }, { "Triggers", 3 }, { "Columns", 3 }, { "Indexes", 3 },
      { "IndexColumns", 3 }, { "ForeignKeys", 3 }, { "ForeignKeyColumns", 3 },
    };

    internal readonly SqliteConnection Inner;
    private SQLiteTransaction transaction;

    public SQLiteConnection()
      : this(null)
    {
    }

    public SQLiteConnection(string connectionString)
    {
      Inner = new SqliteConnection(connectionString);
    }

    public override string ConnectionString
    {
      get { return Inner.ConnectionString; }
      set { Inner.ConnectionString = value; }
    }

    public override string Database { get { return Inner.Database; } }
    public override string DataSource { get { return Inner.DataSource; } }
    public override string ServerVersion { get { return Inner.ServerVersion; } }
    public override ConnectionState State { get { return Inner.State; } }

    public override void ChangeDatabase(string databaseName) { Inner.ChangeDatabase(databaseName); }
    public override void Open() { Inner.Open(); }
    public override void Close() { Inner.Close(); }

    protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
    {
      transaction = new SQLiteTransaction(this, Inner.BeginTransaction(isolationLevel));
      return transaction;
    }

    /// <summary>The transaction still open on the connection, which every command joins.</summary>
    internal SqliteTransaction InnerTransaction
    {
      get { return transaction == null || transaction.Inner.Connection == null ? null : transaction.Inner; }
    }

    protected override DbCommand CreateDbCommand()
    {
      return new SQLiteCommand(null, this);
    }

    internal SqliteCommand CreateInnerCommand(string commandText)
    {
      return new SqliteCommand(commandText, Inner, InnerTransaction);
    }

    public override DataTable GetSchema()
    {
      return GetSchema("MetaDataCollections");
    }

    public override DataTable GetSchema(string collectionName)
    {
      return GetSchema(collectionName, null);
    }

    /// <summary>
    /// Each non-empty restriction keeps the rows whose matching leading column equals it, ignoring
    /// case, as SQLite compares names.
    /// </summary>
    public override DataTable GetSchema(string collectionName, string[] restrictionValues)
    {
      string[] columns;
      if (!collections.TryGetValue(collectionName, out columns))
        throw new ArgumentException(string.Format("The collection '{0}' is not supported.", collectionName));
      restrictionValues = restrictionValues ?? new string[0];
      if (restrictionValues.Length > restrictionCounts[collectionName])
        throw new ArgumentException(string.Format("The collection '{0}' takes at most {1} restrictions.", collectionName, restrictionCounts[collectionName]));

      List<object[]> rows = ReadRows(collectionName).Where(row => restrictionValues
        .Select((value, i) => string.IsNullOrEmpty(value) || string.Equals(value, Convert.ToString(row[i]), StringComparison.OrdinalIgnoreCase))
        .All(match => match)).ToList();

      DataTable table = new DataTable(collectionName);
      for (int i = 0; i < columns.Length; i++)
      {
        object sample = rows.Select(row => row[i]).FirstOrDefault(value => value != null && value != DBNull.Value);
        table.Columns.Add(columns[i], sample == null ? typeof(string) : sample.GetType());
      }
      foreach (object[] row in rows)
        table.Rows.Add(row);
      return table;
    }

    private IEnumerable<object[]> ReadRows(string collectionName)
    {
      switch (collectionName.ToLowerInvariant())
      {
        case "metadatacollections":
          return collections.Keys.Select(name => new object[] { name, restrictionCounts[name] });
        case "ssistables":
        case "tables":
          return Query("SELECT name, type FROM {0}.sqlite_master WHERE type IN ('table', 'view') AND name NOT LIKE 'sqlite%' ORDER BY name");
        case "triggers":
          return Query("SELECT tbl_name, name FROM {0}.sqlite_master WHERE type = 'trigger' ORDER BY tbl_name, name");
        case "columns":
          return Query("SELECT m.name, p.name, p.cid + 1, p.type, p.\"notnull\" = 0 AND p.pk = 0, p.pk > 0 FROM {0}.sqlite_master m " +
                       "JOIN pragma_table_info(m.name, @catalog) p WHERE m.type IN ('table', 'view') ORDER BY m.name, p.cid")
            .Select(row => { string[] type = ParseType((string)row[4]); return new[] { row[0], row[1], row[2], row[3], type[0], Size(type[1]), Size(type[2]), Size(type[3]), (long)row[5] != 0, (long)row[6] != 0 }; });
        case "indexes":
          return Query("SELECT m.name, i.name, i.\"unique\" FROM {0}.sqlite_master m JOIN pragma_index_list(m.name, @catalog) i " +
                       "WHERE m.type = 'table' ORDER BY m.name, i.name")
            .Select(row => new[] { row[0], row[1], row[2], (long)row[3] != 0 });
        case "indexcolumns":
          return Query("SELECT m.name, i.name, c.name, c.seqno + 1 FROM {0}.sqlite_master m JOIN pragma_index_list(m.name, @catalog) i " +
                       "JOIN pragma_index_info(i.name, @catalog) c WHERE m.type = 'table' ORDER BY m.name, i.name, c.seqno");
        case "foreignkeys":
          return ReadForeignKeyColumns().GroupBy(row => row[0] + "." + row[2])
            .Select(key => new[] { key.First()[0], key.First()[1], key.First()[2], key.First()[4], string.Join(",", key.Select(row => row[5])) });
        default:
          return ReadForeignKeyColumns();
      }
    }

    private IEnumerable<object[]> ReadForeignKeyColumns()
    {
      // SQLite gives foreign keys no names: each is named after its table and its number there.
      return Query("SELECT m.name, 'FK_' || m.name || '_' || f.id, f.\"from\", f.\"table\", f.\"to\", f.seq + 1 FROM {0}.sqlite_master m " +
                   "JOIN pragma_foreign_key_list(m.name, @catalog) f WHERE m.type = 'table' ORDER BY m.name, f.id, f.seq");
    }

    /// <summary>Runs the query on every database of the connection; each row starts with the database's name.</summary>
    private List<object[]> Query(string commandText)
    {
      List<object[]> rows = new List<object[]>();
      foreach (string catalog in Catalogs())
      {
        using (SqliteCommand command = CreateInnerCommand(string.Format(commandText, "\"" + catalog.Replace("\"", "\"\"") + "\"")))
        {
          command.Parameters.AddWithValue("catalog", catalog);
          using (SqliteDataReader reader = command.ExecuteReader())
            while (reader.Read())
            {
              object[] row = new object[reader.FieldCount + 1];
              row[0] = catalog;
              for (int i = 0; i < reader.FieldCount; i++)
                row[i + 1] = reader.GetValue(i);
              rows.Add(row);
            }
        }
      }
      return rows;
    }

    private List<string> Catalogs()
    {
      List<string> catalogs = new List<string>();
      using (SqliteCommand command = CreateInnerCommand("SELECT name FROM pragma_database_list WHERE name <> 'temp'"))
      using (SqliteDataReader reader = command.ExecuteReader())
        while (reader.Read())
          catalogs.Add(reader.GetString(0));
      return catalogs;
    }

    /// <summary>Splits a declared type such as "VARCHAR(50)" or "DECIMAL(10,2)" into name, length, precision and scale.</summary>
    private static string[] ParseType(string declaredType)
    {
      string[] parts = declaredType.Split(new[] { '(', ',', ')' }, StringSplitOptions.RemoveEmptyEntries).Select(part => part.Trim()).ToArray();
      if (parts.Length == 2)
        return new[] { parts[0], parts[1], null, null };
      if (parts.Length == 3)
        return new[] { parts[0], null, parts[1], parts[2] };
      return new[] { parts.Length == 0 ? string.Empty : parts[0], null, null, null };
    }

    private static object Size(string value)
    {
      int size;
      return int.TryParse(value, out size) ? (object)size : DBNull.Value;
    }
  }
}
