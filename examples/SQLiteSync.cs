/*
 * Runs two walk-throughs of SQLite sync provisioning. With one file, it describes the first table
 * and provisions a scope over it. It then prints the created objects and tracking rows, touches
 * one row to show its tracking update, and deprovisions, counting leftovers against a snapshot of
 * sqlite_master taken at the start. With two files, it provisions the scope on each file that
 * lacks scope_info and lets SyncHost push the source's changes one way into the target. It then
 * prints the target table.
 */
using System;
using System.Data;
using System.Linq;
using Devart.Data.SQLite;
using Devart.Data.SQLite.Synchronization;
using Microsoft.Synchronization.Data;

namespace Examples
{
	/// <summary>Describes, provisions and deprovisions a scope on a SQLite file.</summary>
	internal static class SQLiteSync
	{
		/// <summary>
		/// One name is used throughout to provision, describe, synchronize and deprovision, so both
		/// runs address the same scope.
		/// </summary>
		private const string Scope = "example";

		public static void Run(string file)
		{
			using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + file))
			{
				connection.Open();
				// Takes the first row of the Tables schema, so on a file with several tables the
				// choice follows that schema's order.
				string table = (string)connection.GetSchema("Tables").Rows[0]["Name"];
				// This snapshot lets the later Except calls list only the objects added after this
				// point.
				string[] before = Objects(connection);

				DbSyncTableDescription description = SQLiteSyncDescriptionBuilder.GetDescriptionForTable(table, connection);
				Console.WriteLine("== description of " + table);
				foreach (DbSyncColumnDescription column in description.Columns)
					Console.WriteLine("  {0} {1} size={2} precision={3} scale={4} nullable={5} key={6}", column.UnquotedName, column.Type, column.Size, column.Precision, column.Scale, column.IsNullable, column.IsPrimaryKey);

				DbSyncScopeDescription scope = new DbSyncScopeDescription(Scope);
				scope.Tables.Add(description);
				new SQLiteSyncScopeProvisioning(connection, scope).Apply();
				Console.WriteLine("== provisioned scope '{0}' with {1} table(s); created:", Scope,
					SQLiteSyncDescriptionBuilder.GetDescriptionForScope(Scope, connection).Tables.Count);
				foreach (string created in Objects(connection).Except(before))
					Console.WriteLine("  " + created);
				Console.WriteLine("== tracking rows for the rows already there");
				// The query relies on the tracking table being named after the base table plus
				// _tracking.
				Program.Print(Program.Query(connection, "SELECT * FROM \"" + table + "_tracking\""));

				string firstColumn = "\"" + description.Columns[0].UnquotedName + "\"";
				string keys = string.Join(", ", description.Columns.Where(column => column.IsPrimaryKey).Select(column => "\"" + column.UnquotedName + "\""));
				// Sets the first column to itself on the row whose key matches the first row
				// returned, using a row-value comparison. For example, keys "a" and "b" give WHERE
				// ("a", "b") = (SELECT "a", "b" FROM ... LIMIT 1). No data changes, yet the next
				// query finds the row by its update timestamp having passed its create timestamp.
				Program.Execute(connection, "UPDATE \"" + table + "\" SET " + firstColumn + " = " + firstColumn + " WHERE (" + keys + ") = (SELECT " + keys + " FROM \"" + table + "\" LIMIT 1)");
				Console.WriteLine("== tracking row of the first row, updated to its own values");
				Program.Print(Program.Query(connection, "SELECT * FROM \"" + table + "_tracking\" WHERE local_update_peer_timestamp > local_create_peer_timestamp"));

				SQLiteSyncScopeDeprovisioning deprovisioning = new SQLiteSyncScopeDeprovisioning(connection);
				deprovisioning.DeprovisionScope(Scope);
				// The scope is removed before the store-wide objects. The count that follows
				// compares against the snapshot, so zero means nothing added is left.
				deprovisioning.DeprovisionStore();
				Console.WriteLine("== deprovisioned; objects left over: {0}", Objects(connection).Except(before).Count());
			}
		}

		/// <summary>Provisions the scope on both files where it is missing and moves the source's changes to the target.</summary>
		public static void Run(string sourceFile, string targetFile)
		{
			using (SQLiteConnection source = new SQLiteConnection("Data Source=" + sourceFile))
			using (SQLiteConnection target = new SQLiteConnection("Data Source=" + targetFile))
			{
				source.Open();
				target.Open();
				// The restriction {null, "scope_info"} looks for a table named scope_info. Without
				// one the source was never provisioned, so its first table is used. Otherwise the
				// table its existing scope already describes is used.
				string table = source.GetSchema("Tables", new[] { null, "scope_info" }).Rows.Count == 0
					? (string)source.GetSchema("Tables").Rows[0]["Name"]
					: SQLiteSyncDescriptionBuilder.GetDescriptionForScope(Scope, source).Tables[0].LocalName;
				// Each unprovisioned file gets the scope built from its own copy of that table, so
				// the target must already hold a table of that name.
				foreach (SQLiteConnection connection in new[] { source, target })
					if (connection.GetSchema("Tables", new[] { null, "scope_info" }).Rows.Count == 0)
					{
						DbSyncScopeDescription scope = new DbSyncScopeDescription(Scope);
						scope.Tables.Add(SQLiteSyncDescriptionBuilder.GetDescriptionForTable(table, connection));
						new SQLiteSyncScopeProvisioning(connection, scope).Apply();
					}
				// Conflicts are rows the target refused. They are only printed, never retried.
				foreach (string conflict in SyncHost.Synchronize(new SQLiteSyncProvider(Scope, source), new SQLiteSyncProvider(Scope, target)))
					Console.WriteLine("conflict, the target changed the row too: " + conflict);
				Console.WriteLine("== " + table + " in the target");
				Program.Print(Program.Query(target, "SELECT * FROM \"" + table + "\""));
			}
		}

		private static string[] Objects(SQLiteConnection connection)
		{
			// Lists each object as "type name", for example "table dept", leaving out names that
			// start with sqlite.
			return Program.Query(connection, "SELECT type || ' ' || name FROM sqlite_master WHERE name NOT LIKE 'sqlite%'").Rows.Cast<DataRow>().Select(row => (string)row[0]).ToArray();
		}
	}
}
