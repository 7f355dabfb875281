// Replacement for the SQLite data provider's type helpers and connection string builder
// (Devart.Data.SQLite).
using System;
using System.Data;
using System.Data.Common;

namespace Devart.Data.SQLite
{
  public static class SQLiteUtils
  {
    /// <summary>Maps a declared column type to a DbType by SQLite's type affinity rules.</summary>
    public static DbType TypeNameToDbType(string typeName)
    {
      string name = (typeName ?? string.Empty).ToUpperInvariant();
      if (name.Contains("INT"))
        return DbType.Int64;
      if (name.Contains("CHAR") || name.Contains("CLOB") || name.Contains("TEXT"))
        return DbType.String;
      if (name.Contains("BLOB") || name.Length == 0)
        return DbType.Binary;
      if (name.Contains("REAL") || name.Contains("FLOA") || name.Contains("DOUB"))
        return DbType.Double;
      if (name.Contains("BOOL"))
        return DbType.Boolean;
      if (name.Contains("DATE") || name.Contains("TIME"))
        return DbType.DateTime;
      if (name.Contains("GUID") || name.Contains("UNIQUEIDENTIFIER"))
        return DbType.Guid;
      return DbType.Decimal;
    }

    public static SQLiteType DbTypeToSQLiteType(DbType type)
    {
      switch (type)
      {
        case DbType.Int64:
        case DbType.UInt64:
          return SQLiteType.Int64;
        case DbType.Boolean:
        case DbType.Byte:
        case DbType.SByte:
        case DbType.Int16:
        case DbType.Int32:
        case DbType.UInt16:
        case DbType.UInt32:
          return SQLiteType.Integer;
        case DbType.Single:
        case DbType.Double:
        case DbType.Decimal:
        case DbType.Currency:
        case DbType.VarNumeric:
          return SQLiteType.Double;
        case DbType.AnsiStringFixedLength:
        case DbType.StringFixedLength:
          return SQLiteType.NChar;
        case DbType.Binary:
          return SQLiteType.VarBinary;
        case DbType.Date:
        case DbType.DateTime:
        case DbType.DateTime2:
        case DbType.DateTimeOffset:
        case DbType.Time:
          return SQLiteType.DateTime;
        case DbType.Guid:
          return SQLiteType.Guid;
        default:
          return SQLiteType.NVarChar;
      }
    }
  }

  public class SQLiteConnectionStringBuilder : DbConnectionStringBuilder
  {
    public SQLiteConnectionStringBuilder(string connectionString)
    {
      ConnectionString = connectionString;
    }

    /// <summary>A keyword that is not in the connection string reads as null.</summary>
    public override object this[string keyword]
    {
      get
      {
        object value;
        TryGetValue(keyword, out value);
        return value;
      }
      set { base[keyword] = value; }
    }
  }
}
