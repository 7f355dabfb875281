// Replacement for the provider library's DbCommandBase (Devart.Common): a command that hands its
// work on to a served provider's command; each provider binds its connection, transaction and
// parameters to it.
using System.Data;
using System.Data.Common;

namespace Devart.Common
{
  public abstract class DbCommandBase : DbCommand
  {
    protected DbCommandBase(DbCommand inner)
    {
      Inner = inner;
    }

    /// <summary>The served provider's command that runs the statement.</summary>
    protected DbCommand Inner { get; private set; }

    public override string CommandText { get { return Inner.CommandText; } set { Inner.CommandText = value; } }
    public override int CommandTimeout { get { return Inner.CommandTimeout; } set { Inner.CommandTimeout = value; } }
    public override CommandType CommandType { get { return Inner.CommandType; } set { Inner.CommandType = value; } }
    public override bool DesignTimeVisible { get; set; }
    public override UpdateRowSource UpdatedRowSource { get; set; }

    public override void Cancel() { Inner.Cancel(); }
    public override void Prepare() { }

    /// <summary>Hands the connection, the transaction and the parameter values on to the inner command.</summary>
    protected abstract void Bind();

    /// <summary>Takes the output values back after the inner command ran.</summary>
    protected virtual void ReadBack() { }

    public override int ExecuteNonQuery()
    {
      Bind();
      int result = Inner.ExecuteNonQuery();
      ReadBack();
      return result;
    }

    public override object ExecuteScalar()
    {
      Bind();
      object result = Inner.ExecuteScalar();
      ReadBack();
      return result;
    }

    protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
    {
      Bind();
      return Inner.ExecuteReader(behavior);
    }
  }
}
