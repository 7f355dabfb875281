// Replacement for the SQLite data provider's transaction (Devart.Data.SQLite), handing the work on
// to Microsoft.Data.Sqlite.
using System.Data;
using System.Data.Common;
using Microsoft.Data.Sqlite;

namespace Devart.Data.SQLite
{
  public class SQLiteTransaction : DbTransaction
  {
    private readonly SQLiteConnection connection;
    internal readonly SqliteTransaction Inner;

    internal SQLiteTransaction(SQLiteConnection connection, SqliteTransaction inner)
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
