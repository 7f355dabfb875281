/*
 * Helpers the tests use to run SQL on any open DbConnection. Execute runs a command for its
 * effect, and Column collects the first column of each row as text. Both dispose the command and
 * reader they create; the connection stays open and belongs to the caller.
 */
using System.Collections.Generic;
using System.Data.Common;

namespace Tests
{
	internal static class Db
	{
		public static void Execute(DbConnection connection, string commandText)
		{
			using (DbCommand command = connection.CreateCommand())
			{
				command.CommandText = commandText;
				command.ExecuteNonQuery();
			}
		}

		/// <summary>The first column of every row, as text.</summary>
		public static List<string> Column(DbConnection connection, string commandText)
		{
			List<string> values = new List<string>();
			using (DbCommand command = connection.CreateCommand())
			{
				command.CommandText = commandText;
				// A DB null becomes null in the list. Any other value goes through its own
				// ToString under the current culture, so a MySQL DECIMAL(10,2) value reads like
				// "3.50".
				using (DbDataReader reader = command.ExecuteReader())
					while (reader.Read())
						values.Add(reader.IsDBNull(0) ? null : reader.GetValue(0).ToString());
			}
			return values;
		}
	}
}
