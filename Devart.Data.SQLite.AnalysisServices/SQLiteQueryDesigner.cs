/*
 * Supplies a query designer that only passes a fixed provider name to its base designer.
 */
namespace Devart.Data.SQLite.AnalysisServices {
  #region QueryDesigner

  internal class SQLiteQueryDesigner : Devart.Common.AnalysisServices.DbQueryDesigner {
    public SQLiteQueryDesigner() : base("Devart.Data.SQLite")
    {
    }
  }
  #endregion QueryDesigner
}
