using System;
using System.Collections.Generic;
using Microsoft.Synchronization.Data;

namespace Devart.Data.Synchronization
{
  /// <summary>Columns are the same tracking-table column when their unquoted names match, ignoring case.</summary>
  public class TrakingTableColumnComparer : IEqualityComparer<DbSyncColumnDescription>
  {
    public bool Equals(DbSyncColumnDescription x, DbSyncColumnDescription y)
    {
      return string.Equals(x.UnquotedName, y.UnquotedName, StringComparison.OrdinalIgnoreCase);
    }

    public int GetHashCode(DbSyncColumnDescription obj)
    {
      return StringComparer.OrdinalIgnoreCase.GetHashCode(obj.UnquotedName);
    }
  }
}
