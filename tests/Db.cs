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
	}
}
