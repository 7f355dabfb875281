// Replacement for the SQLite data provider's command (Devart.Data.SQLite), handing the work on to
// Microsoft.Data.Sqlite. A command joins the transaction open on its connection.
using System;
using System.Data;
using System.Data.Common;
using Devart.Common;
using Microsoft.Data.Sqlite;

namespace Devart.Data.SQLite
{
  public class SQLiteCommand : DbCommandBase
  {
    private readonly SQLiteParameterCollection parameters;

    public SQLiteCommand()
      : this(null, null)
    {
    }

    public SQLiteCommand(string commandText, SQLiteConnection connection)
      : base(new SqliteCommand())
    {
      parameters = new SQLiteParameterCollection(this);
      CommandText = commandText;
      Connection = connection;
    }

    public new SQLiteConnection Connection { get; set; }
    public new SQLiteParameterCollection Parameters { get { return parameters; } }
    public new SQLiteTransaction Transaction { get; set; }

    protected override DbConnection DbConnection { get { return Connection; } set { Connection = (SQLiteConnection)value; } }
    protected override DbParameterCollection DbParameterCollection { get { return parameters; } }
    protected override DbTransaction DbTransaction { get { return Transaction; } set { Transaction = (SQLiteTransaction)value; } }

    protected override DbParameter CreateDbParameter()
    {
      return new SQLiteParameter();
    }

    public new SQLiteDataReader ExecuteReader()
    {
      return (SQLiteDataReader)ExecuteDbDataReader(CommandBehavior.Default);
    }

    protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
    {
      return new SQLiteDataReader(base.ExecuteDbDataReader(behavior));
    }

    /// <summary>
    /// Parameters keep their bare names: SQLite binds a bare name to ":name" (or "@name") in the
    /// statement. A value left unset is bound as NULL.
    /// </summary>
    protected override void Bind()
    {
      SqliteCommand inner = (SqliteCommand)Inner;
      inner.Connection = Connection.Inner;
      inner.Transaction = Connection.InnerTransaction;
      inner.Parameters.Clear();
      foreach (SQLiteParameter parameter in parameters)
        inner.Parameters.Add(new SqliteParameter(parameter.ParameterName, parameter.Value ?? DBNull.Value));
    }
  }
}
