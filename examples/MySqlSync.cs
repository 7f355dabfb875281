/*
 * Example runs against a MySQL-compatible server. The one-database Run snapshots the existing
 * objects and describes the first table. It then provisions a scope of that table and lists the
 * objects created, updates one row and prints the newest tracking row. Last, it deprovisions the
 * scope and the store and counts the objects that were not there before. The two-database Run
 * chooses the table, provisions each side that has no scope_info table, synchronizes source to
 * target, and prints the conflicts and the target rows.
 */
using System;
using System.Data;
using System.Linq;
using Devart.Data.MySql;
using Devart.Data.MySql.Synchronization;
using Microsoft.Synchronization.Data;

namespace Examples
{
	/// <summary>Describes, provisions and deprovisions a scope on a MariaDB database.</summary>
	public static class MySqlSync
	{
		private const string Scope = "example";
		/// <summary>
		/// These schema collections are compared before and after, so that objects left behind by
		/// provisioning are counted.
		/// </summary>
		private static readonly string[] ObjectCollections = { "Tables", "Functions", "Triggers", "Procedures" };

		/// <summary>The server comes from MYSQL_HOST, MYSQL_PORT, MYSQL_USER and MYSQL_PASSWORD, by default the local test server.</summary>
		public static string ConnectionString(string database)
		{
			// Only an unset variable falls back; one that is set to an empty string is used as it
			// is.
			Func<string, string, string> setting = (name, fallback) => Environment.GetEnvironmentVariable(name) ?? fallback;
			return string.Format("Host={0};Port={1};User Id={2};Password={3};Database={4}", setting("MYSQL_HOST", "127.0.0.1"),
				setting("MYSQL_PORT", "3310"), setting("MYSQL_USER", "sync"), setting("MYSQL_PASSWORD", "sync"), database);
		}

		public static void Run(string database)
		{
			using (MySqlConnection connection = new MySqlConnection(ConnectionString(database)))
			{
				connection.Open();
				// The first row of the Tables collection names the table used throughout; a
				// database with no tables makes Rows[0] throw.
				string table = (string)connection.GetSchema("Tables", new[] { database }).Rows[0]["Name"];
				// Snapshot taken before provisioning.
				string[] before = Objects(connection, database);

				DbSyncTableDescription description = MySqlSyncDescriptionBuilder.GetDescriptionForTable(table, connection);
				Console.WriteLine("== description of " + table);
				foreach (DbSyncColumnDescription column in description.Columns)
					Console.WriteLine("  {0} {1} size={2} precision={3} scale={4} nullable={5} key={6}", column.UnquotedName, column.Type, column.Size, column.Precision, column.Scale, column.IsNullable, column.IsPrimaryKey);

				DbSyncScopeDescription scope = new DbSyncScopeDescription(Scope);
				scope.Tables.Add(description);
				new MySqlSyncScopeProvisioning(connection, scope).Apply();
				Console.WriteLine("== provisioned scope '{0}'; tables, function, triggers and procedures:", Scope);
				foreach (string collection in ObjectCollections)
					Console.WriteLine("  {0}: {1}", collection, string.Join(", ", Names(connection, collection, database)));

				// The name is quoted with backticks, and the statement assigns the first column
				// its own value, so no row data changes; LIMIT 1 touches a single row.
				string firstColumn = "`" + description.Columns[0].UnquotedName + "`";
				Program.Execute(connection, "UPDATE `" + table + "` SET " + firstColumn + " = " + firstColumn + " LIMIT 1");
				Console.WriteLine("== tracking row of the first row, updated to its own values");
				// The tracking table is named after the user table with _tracking appended, and
				// sorting on local_update_peer_timestamp descending picks the most recently
				// stamped row.
				Program.Print(Program.Query(connection, "SELECT * FROM `" + table + "_tracking` ORDER BY local_update_peer_timestamp DESC LIMIT 1"));

				MySqlSyncScopeDeprovisioning deprovisioning = new MySqlSyncScopeDeprovisioning(connection);
				deprovisioning.DeprovisionScope(Scope);
				// The scope goes first, and the store removal then finds no scopes left to drop
				// before it drops the store objects.
				deprovisioning.DeprovisionStore();
				// Except is a set difference: it counts distinct names present now that were
				// absent in the snapshot.
				Console.WriteLine("== deprovisioned; objects left over: {0}", Objects(connection, database).Except(before).Count());
			}
		}

		/// <summary>Provisions the scope on both databases where it is missing and moves the source's changes to the target.</summary>
		public static void Run(string sourceDatabase, string targetDatabase)
		{
			using (MySqlConnection source = new MySqlConnection(ConnectionString(sourceDatabase)))
			using (MySqlConnection target = new MySqlConnection(ConnectionString(targetDatabase)))
			{
				source.Open();
				target.Open();
				// With no scope_info table in the source, the first table is used; otherwise the
				// table comes from the stored "example" scope, so repeated runs keep the same
				// table.
				string table = source.GetSchema("Tables", new[] { sourceDatabase, "scope_info" }).Rows.Count == 0
					? (string)source.GetSchema("Tables", new[] { sourceDatabase }).Rows[0]["Name"]
					: MySqlSyncDescriptionBuilder.GetDescriptionForScope(Scope, source).Tables[0].LocalName;
				// Each side is checked on its own, and its description is read from its own table,
				// so an already provisioned side is left unchanged.
				foreach (MySqlConnection connection in new[] { source, target })
					if (connection.GetSchema("Tables", new[] { connection.Database, "scope_info" }).Rows.Count == 0)
					{
						DbSyncScopeDescription scope = new DbSyncScopeDescription(Scope);
						scope.Tables.Add(MySqlSyncDescriptionBuilder.GetDescriptionForTable(table, connection));
						new MySqlSyncScopeProvisioning(connection, scope).Apply();
					}
				// Each string yielded is printed as a conflict.
				foreach (string conflict in SyncHost.Synchronize(new MySqlSyncProvider(Scope, source), new MySqlSyncProvider(Scope, target)))
					Console.WriteLine("conflict, the target changed the row too: " + conflict);
				Console.WriteLine("== " + table + " in the target");
				Program.Print(Program.Query(target, "SELECT * FROM `" + table + "`"));
			}
		}

		private static string[] Names(MySqlConnection connection, string collection, string database)
		{
			// The "Name" column of every row returned for the collection, restricted to this
			// database.
			return connection.GetSchema(collection, new[] { database }).Rows.Cast<DataRow>().Select(row => (string)row["Name"]).ToArray();
		}

		private static string[] Objects(MySqlConnection connection, string database)
		{
			return ObjectCollections.SelectMany(collection => Names(connection, collection, database)).ToArray();
		}
	}
}
