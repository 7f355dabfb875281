/*
 * Runs one example chosen by the first argument and returns 0, or prints the usage and returns 2
 * when the argument is missing or unknown. It also holds the query, command and printing helpers
 * that the database examples share.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;

namespace Examples
{
	/// <summary>One example a part: Examples.exe &lt;part&gt; [arguments].</summary>
	internal static class Program
	{
		[STAThread]
		private static int Main(string[] args)
		{
			// With no arguments the empty string matches no case, so control falls to the usage
			// line.
			switch (args.Length == 0 ? string.Empty : args[0])
			{
				case "report-designer":
					ReportDesigner.Run();
					return 0;
				case "analysis":
					Analysis.Run(args[1]);
					return 0;
				case "sqlite-sync":
					// A second argument selects the overload that synchronizes into a target file.
					// With only one, the single-file walk-through runs.
					if (args.Length > 2)
						SQLiteSync.Run(args[1], args[2]);
					else
						SQLiteSync.Run(args[1]);
					return 0;
				case "mysql-sync":
					// As for SQLite, a target argument selects the two-argument Run.
					if (args.Length > 2)
						MySqlSync.Run(args[1], args[2]);
					else
						MySqlSync.Run(args[1]);
					return 0;
				case "ribbon":
					XtraBars.Ribbon();
					return 0;
				case "alert":
					XtraBars.Alert();
					return 0;
				default:
					Console.Error.WriteLine("usage: Examples.exe report-designer | analysis <sqlite file> | sqlite-sync <file> [<target file>] | mysql-sync <database> [<target database>] | ribbon | alert");
					return 2;
			}
		}

		public static void Print(DataTable table)
		{
			// Prints a header of column names, then each row's values, all joined by " | " and
			// indented two spaces.
			Console.WriteLine("  " + string.Join(" | ", table.Columns.Cast<DataColumn>().Select(column => column.ColumnName)));
			foreach (DataRow row in table.Rows)
				Console.WriteLine("  " + string.Join(" | ", row.ItemArray.Select(Format)));
		}

		public static DataTable Query(DbConnection connection, string commandText)
		{
			DataTable table = new DataTable();
			using (DbCommand command = connection.CreateCommand())
			{
				command.CommandText = commandText;
				// DataTable.Load consumes the whole reader, so the reader and the command can be
				// disposed before the table is returned.
				using (DbDataReader reader = command.ExecuteReader())
					table.Load(reader);
			}
			return table;
		}

		public static void Execute(DbConnection connection, string commandText)
		{
			using (DbCommand command = connection.CreateCommand())
			{
				command.CommandText = commandText;
				command.ExecuteNonQuery();
			}
		}

		/// <summary>Dates with their fractions of a second, bytes in hex.</summary>
		private static string Format(object value)
		{
			// FFFFFF drops trailing zero digits, so half a second prints as .5, and a whole second
			// prints with no fraction and no dot.
			if (value is DateTime)
				return ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss.FFFFFF", CultureInfo.InvariantCulture);
			byte[] bytes = value as byte[];
			// BitConverter writes hyphen-separated hex pairs, so bytes 1 and 255 print as 01-FF.
			// Other values use the invariant culture, so decimals keep a dot.
			return bytes != null ? BitConverter.ToString(bytes) : Convert.ToString(value, CultureInfo.InvariantCulture);
		}
	}
}
