/*
 * Builds in-memory SQLite databases and checks how sync scopes are described, provisioned and
 * deprovisioned. Open and Provision are shared with SQLiteSyncProviderTests. Objects lists the
 * schema objects, so each test can show which tables and triggers provisioning adds and removes.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Devart.Data.SQLite;
using Devart.Data.SQLite.Synchronization;
using Microsoft.Synchronization.Data;
using Xunit;

namespace Tests
{
	public class SQLiteSyncTests
	{
		internal static SQLiteConnection Open()
		{
			// Each ":memory:" connection has its own database, which lives only as long as that
			// connection.
			SQLiteConnection connection = new SQLiteConnection("Data Source=:memory:");
			connection.Open();
			// The key is composite (shop, code), and both seed rows belong to shop 1.
			Db.Execute(connection, "CREATE TABLE item (shop INTEGER NOT NULL, code VARCHAR(10) NOT NULL, name VARCHAR(40), price DECIMAL(10,2), PRIMARY KEY (shop, code));" +
				"INSERT INTO item VALUES (1, 'a', 'tea', 3.5), (1, 'b', 'cake', 12)");
			return connection;
		}

		internal static void Provision(SQLiteConnection connection, string scopeName, params string[] tables)
		{
			DbSyncScopeDescription scope = new DbSyncScopeDescription(scopeName);
			// Each table is described from the live schema before Apply creates the sync objects.
			foreach (string table in tables)
				scope.Tables.Add(SQLiteSyncDescriptionBuilder.GetDescriptionForTable(table, connection));
			new SQLiteSyncScopeProvisioning(connection, scope).Apply();
		}

		private static string[] Objects(SQLiteConnection connection)
		{
			// Names starting with "sqlite" are left out so SQLite's own objects do not appear;
			// sorting by type and then name keeps the expected arrays stable.
			return Db.Column(connection, "SELECT type || ' ' || name FROM sqlite_master WHERE name NOT LIKE 'sqlite%' ORDER BY type, name").ToArray();
		}

		[Fact]
		public void DescribesAllColumnsOrTheListedOnesWithACompositeKey()
		{
			SQLiteConnection connection = Open();
			DbSyncTableDescription table = SQLiteSyncDescriptionBuilder.GetDescriptionForTable("item", connection);
			Assert.Equal(new[] { "shop", "code", "name", "price" }, table.Columns.Select(c => c.UnquotedName));
			Assert.Equal(new[] { true, true, false, false }, table.Columns.Select(c => c.IsPrimaryKey));
			Assert.Equal(new[] { false, false, true, true }, table.Columns.Select(c => c.IsNullable));
			DbSyncColumnDescription code = table.Columns[1], price = table.Columns[3];
			// Size comes back as the string "10", while Precision and Scale come back as numbers.
			Assert.Equal(new object[] { "VARCHAR", "10", "DECIMAL", 10, 2 }, new object[] { code.Type, code.Size, price.Type, price.Precision, price.Scale });

			// The listed names match without regard to case ("PRICE"), and the result follows the
			// table's column order, not the order of the list.
			DbSyncTableDescription subset = SQLiteSyncDescriptionBuilder.GetDescriptionForTable("item", new Collection<string> { "PRICE", "shop", "code" }, connection);
			Assert.Equal(new[] { "shop", "code", "price" }, subset.Columns.Select(c => c.UnquotedName));
		}

		[Fact]
		public void ProvisionsTheScopeAndTracksRowsAlreadyThereAndEveryChange()
		{
			SQLiteConnection connection = Open();
			Provision(connection, "shop", "item");
			// Provisioning adds a tracking table and three triggers for item, plus the scope store
			// tables.
			Assert.Equal(new[] { "table item", "table item_tracking", "table schema_info", "table scope_config", "table scope_info", "table scope_parameters",
				"table scope_templates", "trigger item_deletetrigger", "trigger item_inserttrigger", "trigger item_updatetrigger" }, Objects(connection));
			Assert.Equal("item", SQLiteSyncDescriptionBuilder.GetDescriptionForScope("shop", connection).Tables.Single().GlobalName);
			// Rows that existed before provisioning get tracking entries straight away.
			Assert.Equal(new[] { "a", "b" }, Db.Column(connection, "SELECT code FROM item_tracking ORDER BY code"));

			Db.Execute(connection, "INSERT INTO item VALUES (2, 'a', 'jam', 4)");
			string inserted = Db.Column(connection, "SELECT local_update_peer_timestamp FROM item_tracking WHERE shop = 2").Single();
			Db.Execute(connection, "UPDATE item SET price = 5 WHERE shop = 2");
			// The check also accepts equal values, so it only proves that the update trigger does
			// not move the timestamp back.
			Assert.True(long.Parse(Db.Column(connection, "SELECT local_update_peer_timestamp FROM item_tracking WHERE shop = 2").Single()) >= long.Parse(inserted));
			Db.Execute(connection, "DELETE FROM item WHERE shop = 2");
			// A delete keeps the tracking row and marks it as a tombstone, while the other shop's
			// rows stay live.
			Assert.Equal("1", Db.Column(connection, "SELECT sync_row_is_tombstone FROM item_tracking WHERE shop = 2").Single());
			Assert.Equal(new[] { "0", "0" }, Db.Column(connection, "SELECT sync_row_is_tombstone FROM item_tracking WHERE shop = 1"));
		}

		[Fact]
		public void ProvisionsOneTableInsideTheCallersTransaction()
		{
			SQLiteConnection connection = Open();
			using (SQLiteTransaction transaction = (SQLiteTransaction)connection.BeginTransaction())
			{
				// Provisioning a single table also creates the scope store, as the scope_info
				// check shows.
				new SQLiteSyncTableProvisioning(connection, SQLiteSyncDescriptionBuilder.GetDescriptionForTable("item", connection)).Apply(transaction);
				Assert.Equal(2, Db.Column(connection, "SELECT code FROM item_tracking").Count);
				Assert.Contains("table scope_info", Objects(connection));
				transaction.Rollback();
			}
			// The rollback removes everything provisioning created, including the store tables.
			Assert.Equal(new[] { "table item" }, Objects(connection));
		}

		[Fact]
		public void DeprovisionsAScopeAndTheStoreButLeavesUserTables()
		{
			SQLiteConnection connection = Open();
			Db.Execute(connection, "CREATE TABLE note (id INTEGER PRIMARY KEY, text TEXT)");
			Provision(connection, "items", "item");
			Provision(connection, "all", "item", "note");
			SQLiteSyncScopeDeprovisioning deprovisioning = new SQLiteSyncScopeDeprovisioning(connection);

			// Dropping scope "all" removes note_tracking but keeps item_tracking, because scope
			// "items" still covers item.
			deprovisioning.DeprovisionScope("all");
			Assert.DoesNotContain("table note_tracking", Objects(connection));
			Assert.Contains("table item_tracking", Objects(connection));
			Assert.Equal(new[] { "items" }, Db.Column(connection, "SELECT sync_scope_name FROM scope_info"));

			// Deprovisioning the store drops every sync object, but the user tables and their rows
			// stay.
			deprovisioning.DeprovisionStore();
			Assert.Equal(new[] { "table item", "table note" }, Objects(connection));
			Assert.Equal(2, Db.Column(connection, "SELECT code FROM item").Count);
		}
	}
}
