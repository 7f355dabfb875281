/*
 * Drives MySqlSyncProvider against a MySQL test server, reusing MySqlSyncTests.Open and Provision
 * for fresh databases holding the item table. The first test syncs a source into a target through
 * SyncHost, checking that inserts, updates and deletes arrive and that a two-sided edit is
 * reported as a conflict. The second calls an adapter's generated commands directly, checking
 * timestamp filtering and the refuse-unless-forced rule for writes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Devart.Data.MySql;
using Devart.Data.MySql.Synchronization;
using Examples;
using Microsoft.Synchronization.Data;
using Xunit;

namespace Tests
{
	public class MySqlSyncProviderTests
	{
		private static int Run(IDbCommand command, params object[] namesAndValues)
		{
			// namesAndValues alternates parameter names and their values. The tests below compare
			// the result with 0 and 1.
			return SQLiteSyncProviderTests.Run(command, namesAndValues);
		}

		[Fact]
		public void InsertsUpdatesAndDeletesReachTheTargetAndAConflictIsReported()
		{
			MySqlConnection source = MySqlSyncTests.Open("m4source"), target = MySqlSyncTests.Open("m4target");
			// Emptying the target before it is provisioned leaves it with nothing tracked, so the
			// first sync must bring both source rows across.
			Db.Execute(target, "DELETE FROM item");
			MySqlSyncTests.Provision(source, "shop", null);
			MySqlSyncTests.Provision(target, "shop", null);
			// Each sync builds new providers, so no session state carries from one call to the
			// next. The returned list is empty when no conflicts occur.
			Func<List<string>> sync = () => SyncHost.Synchronize(new MySqlSyncProvider("shop", source), new MySqlSyncProvider("shop", target));
			Func<List<string>> rows = () => Db.Column(target, "SELECT CONCAT(code, ':', name, ':', price) FROM item ORDER BY Shop, code");

			Assert.Empty(sync());
			Assert.Equal(new[] { "a:tea:3.50", "b:cake:12.00" }, rows());
			// One insert, one update and one delete in a single batch. Price 4 reads back as 4.00
			// because the column is DECIMAL(10,2).
			Db.Execute(source, "INSERT INTO item VALUES (2, 'c', 'jam', 2); UPDATE item SET price = 4 WHERE code = 'a'; DELETE FROM item WHERE code = 'b'");
			Assert.Empty(sync());
			Assert.Equal(new[] { "a:tea:4.00", "c:jam:2.00" }, rows());

			// Both sides edit row a after the last sync, so the next sync must report it.
			Db.Execute(source, "UPDATE item SET name = 'green tea' WHERE code = 'a'");
			Db.Execute(target, "UPDATE item SET name = 'black tea' WHERE code = 'a'");
			// The conflict is named by table and key values (Shop 1, code a). The target keeps its
			// own "black tea", so the source's edit is not applied.
			Assert.Equal(new[] { "item: 1, a" }, sync());
			Assert.Equal(new[] { "a:black tea:4.00", "c:jam:2.00" }, rows());
		}

		[Fact]
		public void ProceduresHonourTheMinimumTimestampAndRefuseChangesUnlessForced()
		{
			MySqlConnection connection = MySqlSyncTests.Open("m4rules");
			MySqlSyncTests.Provision(connection, "shop", null);
			MySqlSyncProvider provider = new MySqlSyncProvider("shop", connection);
			provider.BeginSession();
			DbSyncAdapter adapter = provider.SyncAdapters.Single();

			// With timestamp 0 both seeded rows come back. Passing the first change's own
			// sync_row_timestamp leaves just one.
			List<Dictionary<string, object>> changes = SyncHost.ReadChanges(adapter.SelectIncrementalChangesCommand,
				new Dictionary<string, object> { { "sync_scope_timestamp", 0L }, { "sync_scope_local_id", 1 } });
			Assert.Equal(new[] { "a", "b" }, changes.Select(change => change["code"]));
			Assert.Single(SyncHost.ReadChanges(adapter.SelectIncrementalChangesCommand,
				new Dictionary<string, object> { { "sync_scope_timestamp", changes[0]["sync_row_timestamp"] }, { "sync_scope_local_id", 1 } }));

			// Name/value pairs for shop 1, code a. The insert returns 0 because that key already
			// exists. The unforced update and delete with sync_min_timestamp 0 also return 0, and
			// the later query shows "tea" untouched.
			object[] row = { "shop", 1, "code", "a", "name", "milk", "price", 1 };
			Assert.Equal(0, Run(adapter.InsertCommand, row));
			Assert.Equal(0, Run(adapter.UpdateCommand, row.Concat(new object[] { "sync_min_timestamp", 0L, "sync_force_write", 0 }).ToArray()));
			Assert.Equal(0, Run(adapter.DeleteCommand, "shop", 1, "code", "a", "sync_min_timestamp", 0L, "sync_force_write", 0));
			Assert.Equal("tea", Db.Column(connection, "SELECT name FROM item WHERE code = 'a'").Single());

			// Only sync_force_write is passed here, yet "milk" lands on row a. The other
			// parameters keep the values set on the same command by the earlier call.
			Assert.Equal(1, Run(adapter.UpdateCommand, "sync_force_write", 1));
			Assert.Equal("milk", Db.Column(connection, "SELECT name FROM item WHERE code = 'a'").Single());
			Assert.Equal(1, Run(adapter.DeleteCommand, "sync_force_write", 1));
			// The insert row is built as the first pair (shop 1), then code "z", then the
			// remaining name and price pairs. Together with the forced delete of a, this leaves b
			// and z.
			Assert.Equal(1, Run(adapter.InsertCommand, row.Take(2).Concat(new object[] { "code", "z" }).Concat(row.Skip(4)).ToArray()));
			Assert.Equal(new[] { "b", "z" }, Db.Column(connection, "SELECT code FROM item ORDER BY code"));
		}
	}
}
