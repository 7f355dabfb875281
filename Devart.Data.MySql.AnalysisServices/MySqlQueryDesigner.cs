/*
 * A DbQueryDesigner whose only customization is passing "Devart.Data.MySql" to its base
 * constructor.
 */
using Devart.Common.AnalysisServices;

namespace Devart.Data.MySql.AnalysisServices
{
  internal class MySqlQueryDesigner : DbQueryDesigner
  {
    public MySqlQueryDesigner()
      : base("Devart.Data.MySql")
    {
    }
  }
}
