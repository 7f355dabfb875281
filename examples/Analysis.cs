using System;
using Devart.Common.AnalysisServices;
using Devart.Data.SQLite;
using Devart.Data.SQLite.AnalysisServices;

namespace Examples
{
	/// <summary>Does the BI designer's part with the schema reader and the query designers.</summary>
	internal static class Analysis
	{
		public static void Run(string file)
		{
			using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + file))
			using (SQLiteSchema schema = new SQLiteSchema())
			{
				connection.Open();
				schema.DbConnection = connection;
				foreach (string collection in new[] { "Tables", "Columns", "UniqueKeys", "UniqueKeyColumns", "ForeignKeys", "ForeignKeyColumns" })
				{
					Console.WriteLine("== " + collection);
					Program.Print(schema.GetSchema(collection));
				}
			}

			// The designer loads the query designers by type name; they are internal to their assemblies.
			foreach (string typeName in new[] { "Devart.Data.MySql.AnalysisServices.MySqlQueryDesigner, Devart.Data.MySql.AnalysisServices",
				"Devart.Data.SQLite.AnalysisServices.SQLiteQueryDesigner, Devart.Data.SQLite.AnalysisServices" })
			{
				DbQueryDesigner designer = (DbQueryDesigner)Activator.CreateInstance(Type.GetType(typeName, true), true);
				Console.WriteLine("{0} is bound to {1}", designer.GetType().Name, designer.ProviderInvariantName);
			}
		}
	}
}
