// Replacement for the MySQL data provider's connection (Devart.Data.MySql), handing the work on to
// MySqlConnector. Its schema collections are read from information_schema.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Connector = MySqlConnector;

namespace Devart.Data.MySql
{
  public class MySqlConnection : DbConnection
  {
    // Each collection's query; the restrictions narrow the listed columns in order, and a value
    // with "%" is a pattern. A column's DataType, Length, Precision and Scale give back its
    // definition: a length or precision only where the type is declared with one, and ENUM and SET
    // with their values.
    private static readonly Dictionary<string, KeyValuePair<string, string[]>> collections = new Dictionary<string, KeyValuePair<string, string[]>>(StringComparer.OrdinalIgnoreCase)
    {
      { "Tables", Collection("SELECT TABLE_SCHEMA AS `Schema`, TABLE_NAME AS Name, TABLE_TYPE AS Type FROM information_schema.TABLES",
        "TABLE_SCHEMA", "TABLE_NAME") },
      { "Columns", Collection("SELECT TABLE_SCHEMA AS `Schema`, TABLE_NAME AS `Table`, COLUMN_NAME AS Name, ORDINAL_POSITION AS Position, " +
        "IF(DATA_TYPE IN ('enum', 'set'), COLUMN_TYPE, DATA_TYPE) AS DataType, " +
        "IF(DATA_TYPE IN ('char', 'varchar', 'binary', 'varbinary'), CHARACTER_MAXIMUM_LENGTH, NULL) AS Length, " +
        "CASE WHEN DATA_TYPE IN ('datetime', 'timestamp', 'time') THEN NULLIF(DATETIME_PRECISION, 0) WHEN DATA_TYPE IN ('float', 'double', 'real') THEN NULL " +
        "ELSE NUMERIC_PRECISION END AS `Precision`, IF(DATA_TYPE IN ('float', 'double', 'real'), NULL, NUMERIC_SCALE) AS Scale, " +
        "IS_NULLABLE AS Nullable, IFNULL(CHARACTER_SET_NAME, '') AS CharacterSet, IFNULL(COLLATION_NAME, '') AS `Collate` FROM information_schema.COLUMNS",
        "TABLE_SCHEMA", "TABLE_NAME", "COLUMN_NAME") },
      { "PrimaryKeys", Collection("SELECT TABLE_SCHEMA AS `Schema`, TABLE_NAME AS `Table`, COLUMN_NAME AS Name, ORDINAL_POSITION AS Position " +
        "FROM information_schema.KEY_COLUMN_USAGE WHERE CONSTRAINT_NAME = 'PRIMARY'", "TABLE_SCHEMA", "TABLE_NAME") },
      { "Procedures", Collection("SELECT ROUTINE_SCHEMA AS `Schema`, ROUTINE_NAME AS Name FROM information_schema.ROUTINES WHERE ROUTINE_TYPE = 'PROCEDURE'",
        "ROUTINE_SCHEMA", "ROUTINE_NAME") },
      { "Functions", Collection("SELECT ROUTINE_SCHEMA AS `Schema`, ROUTINE_NAME AS Name FROM information_schema.ROUTINES WHERE ROUTINE_TYPE = 'FUNCTION'",
        "ROUTINE_SCHEMA", "ROUTINE_NAME") },
      { "Triggers", Collection("SELECT TRIGGER_SCHEMA AS `Schema`, TRIGGER_NAME AS Name, EVENT_OBJECT_TABLE AS `Table` FROM information_schema.TRIGGERS",
        "TRIGGER_SCHEMA", "TRIGGER_NAME") },
    };

    internal readonly Connector.MySqlConnection Inner;
    private MySqlTransaction transaction;

    public MySqlConnection()
      : this(null)
    {
    }

    public MySqlConnection(string connectionString)
    {
      Inner = new Connector.MySqlConnection();
      ConnectionString = connectionString;
    }

    private static KeyValuePair<string, string[]> Collection(string query, params string[] restrictedColumns)
    {
      return new KeyValuePair<string, string[]>(query, restrictedColumns);
    }

    /// <summary>User variables stay allowed: output parameters of SQL commands are read back through them.</summary>
    public override string ConnectionString
    {
      get { return Inner.ConnectionString; }
      set { Inner.ConnectionString = new Connector.MySqlConnectionStringBuilder(value ?? string.Empty) { AllowUserVariables = true }.ConnectionString; }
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
      transaction = new MySqlTransaction(this, Inner.BeginTransaction(isolationLevel));
      return transaction;
    }

    /// <summary>The transaction still open on the connection, which every command joins.</summary>
    internal Connector.MySqlTransaction InnerTransaction
    {
      get { return transaction == null || transaction.Inner.Connection == null ? null : transaction.Inner; }
    }

    protected override DbCommand CreateDbCommand()
    {
      return new MySqlCommand(null, this);
    }

    internal Connector.MySqlCommand CreateInnerCommand(string commandText)
    {
      return new Connector.MySqlCommand(commandText, Inner, InnerTransaction);
    }

    /// <summary>
    /// In this stub the table has a single CollectionName column listing the six collections below,
    /// and "MetaDataCollections" itself is not a name GetSchema(string) accepts. The provider's
    /// connection, like other ADO.NET providers, serves MetaDataCollections as a collection of its
    /// own.
    /// </summary>
    public override DataTable GetSchema()
    {
      DataTable table = new DataTable("MetaDataCollections");
      table.Columns.Add("CollectionName");
      foreach (string name in collections.Keys)
        table.Rows.Add(name);
      return table;
    }

    public override DataTable GetSchema(string collectionName)
    {
      return GetSchema(collectionName, null);
    }

    /// <summary>Restrictions past those of the collection, such as the "sync" that the sync connection adds to Columns, do not narrow it.</summary>
    public override DataTable GetSchema(string collectionName, string[] restrictionValues)
    {
      KeyValuePair<string, string[]> collection;
      // Only the six collections above are served here, and any other name throws. The provider's
      // connection serves more collections, such as Views and Indexes.
      if (!collections.TryGetValue(collectionName, out collection))
        throw new ArgumentException(string.Format("The collection '{0}' is not supported.", collectionName));
      using (Connector.MySqlCommand command = CreateInnerCommand(collection.Key))
      {
        string[] values = restrictionValues ?? new string[0];
        for (int i = 0; i < Math.Min(values.Length, collection.Value.Length); i++)
          if (!string.IsNullOrEmpty(values[i]))
          {
            command.CommandText += string.Format(" {0} {1} {2} @r{3}", command.CommandText.Contains(" WHERE ") ? "AND" : "WHERE",
              collection.Value[i], values[i].Contains("%") ? "LIKE" : "=", i);
            command.Parameters.AddWithValue("r" + i, values[i]);
          }
        command.CommandText += " ORDER BY 1, 2" + (collectionName.Equals("Columns", StringComparison.OrdinalIgnoreCase) || collectionName.Equals("PrimaryKeys", StringComparison.OrdinalIgnoreCase) ? ", Position" : string.Empty);
        DataTable table = new DataTable(collectionName);
        using (DbDataReader reader = command.ExecuteReader())
          table.Load(reader);
        return table;
      }
    }
  }

  public class MySqlTransaction : DbTransaction
  {
    private readonly MySqlConnection connection;
    internal readonly Connector.MySqlTransaction Inner;

    internal MySqlTransaction(MySqlConnection connection, Connector.MySqlTransaction inner)
    {
      this.connection = connection;
      Inner = inner;
    }

    public override IsolationLevel IsolationLevel { get { return Inner.IsolationLevel; } }
    protected override DbConnection DbConnection { get { return connection; } }
    public override void Commit() { Inner.Commit(); }
    public override void Rollback() { Inner.Rollback(); }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
        Inner.Dispose();
      base.Dispose(disposing);
    }
  }
}
