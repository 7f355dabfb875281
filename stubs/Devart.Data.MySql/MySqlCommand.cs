// Replacement for the MySQL data provider's command and command builder (Devart.Data.MySql),
// handing the work on to MySqlConnector. A command joins the transaction open on its connection.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Devart.Common;
using Connector = MySqlConnector;

namespace Devart.Data.MySql
{
  public class MySqlCommand : DbCommandBase
  {
    private readonly MySqlParameterCollection parameters;

    public MySqlCommand()
      : this(null, null)
    {
    }

    public MySqlCommand(string commandText, MySqlConnection connection)
      : base(new Connector.MySqlCommand())
    {
      parameters = new MySqlParameterCollection(this);
      CommandText = commandText;
      Connection = connection;
    }

    public new MySqlConnection Connection { get; set; }
    public new MySqlParameterCollection Parameters { get { return parameters; } }
    public new MySqlTransaction Transaction { get; set; }

    /// <summary>The names the procedure declares its parameters with, in order, once derived.</summary>
    internal List<string> DeclaredNames { get; set; }

    protected override DbConnection DbConnection { get { return Connection; } set { Connection = (MySqlConnection)value; } }
    protected override DbParameterCollection DbParameterCollection { get { return parameters; } }
    protected override DbTransaction DbTransaction { get { return Transaction; } set { Transaction = (MySqlTransaction)value; } }

    protected override DbParameter CreateDbParameter()
    {
      return new MySqlParameter();
    }

    private IEnumerable<MySqlParameter> Outputs
    {
      get { return parameters.Cast<MySqlParameter>().Where(parameter => parameter.Direction != ParameterDirection.Input); }
    }

    /// <summary>
    /// A procedure call binds the parameters by position to the names the procedure declares. In
    /// SQL an output parameter is the user variable of its name, read back after the command.
    /// </summary>
    protected override void Bind()
    {
      Connector.MySqlCommand inner = (Connector.MySqlCommand)Inner;
      inner.Connection = Connection.Inner;
      inner.Transaction = Connection.InnerTransaction;
      inner.Parameters.Clear();
      bool procedure = CommandType == CommandType.StoredProcedure;
      for (int i = 0; i < parameters.Count; i++)
      {
        MySqlParameter parameter = (MySqlParameter)parameters[i];
        if (procedure || parameter.Direction == ParameterDirection.Input)
          inner.Parameters.Add(new Connector.MySqlParameter(procedure && DeclaredNames != null ? DeclaredNames[i] : parameter.ParameterName, parameter.Value ?? DBNull.Value)
            { Direction = parameter.Direction });
      }
    }

    protected override void ReadBack()
    {
      if (CommandType == CommandType.StoredProcedure)
      {
        foreach (MySqlParameter parameter in Outputs)
          parameter.Value = Inner.Parameters[parameters.IndexOf(parameter)].Value;
        return;
      }
      List<MySqlParameter> outputs = Outputs.ToList();
      if (outputs.Count == 0)
        return;
      using (Connector.MySqlCommand read = Connection.CreateInnerCommand("SELECT " + string.Join(", ", outputs.Select(parameter => "@" + parameter.ParameterName))))
      using (DbDataReader reader = read.ExecuteReader())
      {
        reader.Read();
        for (int i = 0; i < outputs.Count; i++)
          outputs[i].Value = reader.GetValue(i);
      }
    }
  }

  /// <summary>
  /// Unlike the provider's command builder, which can be created and can generate a data adapter's
  /// update commands, this stub is a static class that keeps only DeriveParameters.
  /// </summary>
  public static class MySqlCommandBuilder
  {
    /// <summary>Gives the procedure command the parameters the procedure declares, by their declared names.</summary>
    public static void DeriveParameters(MySqlCommand command)
    {
      string[] name = command.CommandText.Split('.').Select(part => part.Trim().Trim('`')).ToArray();
      command.Parameters.Clear();
      command.DeclaredNames = new List<string>();
      using (Connector.MySqlCommand read = command.Connection.CreateInnerCommand(
        "SELECT PARAMETER_NAME, PARAMETER_MODE, DATA_TYPE, CHARACTER_MAXIMUM_LENGTH FROM information_schema.PARAMETERS " +
        "WHERE SPECIFIC_SCHEMA = @schema AND SPECIFIC_NAME = @name AND ROUTINE_TYPE = 'PROCEDURE' ORDER BY ORDINAL_POSITION"))
      {
        read.Parameters.AddWithValue("schema", name.Length > 1 ? name[0] : command.Connection.Database);
        read.Parameters.AddWithValue("name", name[name.Length - 1]);
        using (DbDataReader reader = read.ExecuteReader())
          while (reader.Read())
          {
            MySqlType type;
            Enum.TryParse(reader.GetString(2), true, out type);
            string mode = reader.GetString(1);
            command.DeclaredNames.Add(reader.GetString(0));
            command.Parameters.Add(new MySqlParameter
            {
              ParameterName = reader.GetString(0),
              MySqlType = type,
              Size = reader.IsDBNull(3) ? 0 : (int)Math.Min(int.MaxValue, Convert.ToInt64(reader.GetValue(3))),
              Direction = mode == "OUT" ? ParameterDirection.Output : mode == "INOUT" ? ParameterDirection.InputOutput : ParameterDirection.Input
            });
          }
      }
    }
  }
}
