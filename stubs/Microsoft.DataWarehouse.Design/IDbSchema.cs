// Stand-in for the BI designer's IDbSchema (host: the BI designer): the schema reader a data
// provider hands the designer, with the members the designer calls.
using System;
using System.Data;
using System.Data.Common;

namespace Microsoft.DataWarehouse.Design
{
  public interface IDbSchema : IDisposable
  {
    DbConnection DbConnection { get; set; }
    DataTable GetSchema();
    DataTable GetSchema(string collectionName);
    DataTable GetSchema(string collectionName, string[] restrictionValues);
  }
}
