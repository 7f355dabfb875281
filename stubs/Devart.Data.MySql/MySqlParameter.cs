// Replacement for the MySQL data provider's parameters (Devart.Data.MySql): a parameter with its
// MySQL type and the command's parameter list.
using System;
using System.Data;
using Devart.Common;

namespace Devart.Data.MySql
{
  public class MySqlParameter : DbParameterBase
  {
    public MySqlType MySqlType { get; set; }

    public override DbType DbType { get; set; }

    public override void ResetDbType()
    {
      DbType = DbType.String;
    }
  }

  public class MySqlParameterCollection : DbParameterBaseCollection
  {
    private readonly MySqlCommand command;

    internal MySqlParameterCollection(MySqlCommand command)
    {
      this.command = command;
    }

    protected override Type ItemType { get { return typeof(MySqlParameter); } }
    protected override DbCommandBase Parent { get { return command; } }
  }

  /// <summary>The column types, named as information_schema names them.</summary>
  public enum MySqlType
  {
    VarChar,
    Char,
    Text,
    VarBinary,
    Binary,
    Blob,
    TinyInt,
    SmallInt,
    Int,
    BigInt,
    Decimal,
    Float,
    Double,
    Date,
    DateTime,
    Time,
    Timestamp
  }
}
