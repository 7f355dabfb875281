// Replacement for the provider library's DbParameterBase (Devart.Common): a parameter that keeps
// its settings; each provider adds its own type.
using System.Data;
using System.Data.Common;

namespace Devart.Common
{
  public abstract class DbParameterBase : DbParameter
  {
    private string parameterName = string.Empty;
    private ParameterDirection direction = ParameterDirection.Input;

    public override ParameterDirection Direction { get { return direction; } set { direction = value; } }
    public override bool IsNullable { get; set; }
    public override string ParameterName { get { return parameterName; } set { parameterName = value ?? string.Empty; } }
    public override int Size { get; set; }
    public override string SourceColumn { get; set; }
    public override bool SourceColumnNullMapping { get; set; }
    public override object Value { get; set; }
  }
}
