// Replacement for the SQLite data provider's parameters (Devart.Data.SQLite): a parameter with its
// SQLite type and the command's parameter list.
using System;
using System.Data;
using Devart.Common;

namespace Devart.Data.SQLite
{
  public class SQLiteParameter : DbParameterBase
  {
    public SQLiteType SQLiteType { get; set; }

    public override DbType DbType { get; set; }

    public override void ResetDbType()
    {
      DbType = DbType.String;
    }
  }

  public class SQLiteParameterCollection : DbParameterBaseCollection
  {
    private readonly SQLiteCommand command;

    internal SQLiteParameterCollection(SQLiteCommand command)
    {
      this.command = command;
    }

    protected override Type ItemType { get { return typeof(SQLiteParameter); } }
    protected override DbCommandBase Parent { get { return command; } }
  }

  public enum SQLiteType
  {
    Integer,
    Int64,
    Double,
    NChar,
    NVarChar,
    Binary,
    VarBinary,
    DateTime,
    Guid
  }
}
