/*
 * Exercises the commands the SQLite sync provider builds for a provisioned table. It covers a full
 * source-to-target sync through SyncHost, the incremental-change query, the insert, update and
 * delete commands with their refusal rules, and the metadata commands on the tracking table. Each
 * test starts from the two-row item table made by SQLiteSyncTests.Open, provisioned as scope
 * "shop". Run binds parameters by name and reads back sync_row_count, which is how each command
 * reports the number of rows it touched.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using Devart.Data.SQLite;
using Devart.Data.SQLite.Synchronization;
using Examples;
using Microsoft.Synchronization.Data;
using Xunit;

namespace Tests
{
	public class SQLiteSyncProviderTests
	{
		/// <summary>Sets the named parameters, runs the command and returns its sync_row_count.</summary>
		internal static int Run(IDbCommand command, params object[] namesAndValues)
		{
			// The arguments alternate between parameter name and value, so an odd count throws on
			// the missing last value. Parameters that are not named keep whatever a previous Run
			// on the same command set, and the forced calls further down depend on that.
			for (int i = 0; i < namesAndValues.Length; i += 2)
				((IDataParameter)command.Parameters[(string)namesAndValues[i]]).Value = namesAndValues[i + 1];
			command.ExecuteNonQuery();
			// The count is read only after execution, because the command itself fills it in.
			return Convert.ToInt32(((IDataParameter)command.Parameters["sync_row_count"]).Value);
		}

		private static DbSyncAdapter Adapter(SQLiteConnection connection)
		{
			// SyncAdapters is read only after BeginSession; with a one-table scope, Single expects
			// exactly one adapter.
			SQLiteSyncProvider provider = new SQLiteSyncProvider("shop", connection);
			provider.BeginSession();
			return provider.SyncAdapters.Single();
		}

		private static Dictionary<string, object> Scope(long timestamp)
		{
			// sync_scope_timestamp is the lower bound for the changes to select, so 0 returns
			// every tracked row.
			return new Dictionary<string, object> { { "sync_scope_timestamp", timestamp }, { "sync_scope_local_id", 1 } };
		}

		[Fact]
		public void InsertsUpdatesAndDeletesReachTheTargetAndAConflictIsReported()
		{
			SQLiteConnection source = SQLiteSyncTests.Open(), target = SQLiteSyncTests.Open();
			// The target is emptied before provisioning, so it tracks nothing and the first sync
			// has to insert both source rows.
			Db.Execute(target, "DELETE FROM item");
			SQLiteSyncTests.Provision(source, "shop", "item");
			SQLiteSyncTests.Provision(target, "shop", "item");
			Func<List<string>> sync = () => SyncHost.Synchronize(new SQLiteSyncProvider("shop", source), new SQLiteSyncProvider("shop", target));
			Func<List<string>> rows = () => Db.Column(target, "SELECT code || ':' || name || ':' || price FROM item ORDER BY shop, code");

			// sync returns the conflict descriptions, so an empty list means the run had no
			// conflicts.
			Assert.Empty(sync());
			Assert.Equal(new[] { "a:tea:3.5", "b:cake:12" }, rows());
			Db.Execute(source, "INSERT INTO item VALUES (2, 'c', 'jam', 2); UPDATE item SET price = 4 WHERE code = 'a'; DELETE FROM item WHERE code = 'b'");
			Assert.Empty(sync());
			Assert.Equal(new[] { "a:tea:4", "c:jam:2" }, rows());

			Thread.Sleep(20);
			Db.Execute(source, "UPDATE item SET name = 'green tea' WHERE code = 'a'");
			Db.Execute(target, "UPDATE item SET name = 'black tea' WHERE code = 'a'");
			// Both sides edited row (1, a) since the last sync, so one conflict is reported, named
			// by table and key values. The target keeps its own name "black tea" and the price 4
			// it already had.
			Assert.Equal(new[] { "item: 1, a" }, sync());
			Assert.Equal(new[] { "a:black tea:4", "c:jam:2" }, rows());
		}

		[Fact]
		public void SelectChangesHonoursTheMinimumTimestampAndGivesPeerKeysAsInt32()
		{
			SQLiteConnection connection = SQLiteSyncTests.Open();
			SQLiteSyncTests.Provision(connection, "shop", "item");
			IDbCommand select = Adapter(connection).SelectIncrementalChangesCommand;
			List<Dictionary<string, object>> changes = SyncHost.ReadChanges(select, Scope(0));
			Assert.Equal(2, changes.Count);
			Assert.IsType<int>(changes[0]["sync_update_peer_key"]);
			Assert.IsType<int>(changes[0]["sync_create_peer_key"]);
			Assert.IsType<long>(changes[0]["sync_update_peer_timestamp"]);
			Assert.Equal("tea", changes[0]["name"]);
			// Using the first row's sync_row_timestamp as the new minimum returns nothing, so no
			// tracked row is newer than that value.
			Assert.Empty(SyncHost.ReadChanges(select, Scope((long)changes[0]["sync_row_timestamp"])));
		}

		[Fact]
		public void ChangesAreRefusedWhereTheTargetKnowsTheRowOrChangedItUnlessForced()
		{
			SQLiteConnection connection = SQLiteSyncTests.Open();
			SQLiteSyncTests.Provision(connection, "shop", "item");
			DbSyncAdapter adapter = Adapter(connection);
			// Row (shop 1, code a) already exists, so these values name a known key with new
			// non-key values.
			object[] key = { "shop", 1L, "code", "a", "name", "milk", "price", 1 };

			// The insert is refused because the target already knows the key. The update and
			// delete with minimum timestamp 0 and no forcing are refused too, and the row keeps
			// "tea".
			Assert.Equal(0, Run(adapter.InsertCommand, key));
			Assert.Equal(0, Run(adapter.UpdateCommand, key.Concat(new object[] { "sync_min_timestamp", 0L, "sync_force_write", 0 }).ToArray()));
			Assert.Equal(0, Run(adapter.DeleteCommand, "shop", 1L, "code", "a", "sync_min_timestamp", 0L, "sync_force_write", 0));
			Assert.Equal("tea", Db.Column(connection, "SELECT name FROM item WHERE code = 'a'").Single());

			// Only sync_force_write is rebound; every other parameter still holds the values from
			// the earlier update call, so the forced write puts "milk" into row (1, a).
			Assert.Equal(1, Run(adapter.UpdateCommand, "sync_force_write", 1));
			Assert.Equal("milk", Db.Column(connection, "SELECT name FROM item WHERE code = 'a'").Single());
			// The forced delete reuses shop 1 and code a from the earlier delete call and removes
			// that row.
			Assert.Equal(1, Run(adapter.DeleteCommand, "sync_force_write", 1));
			// Takes shop 1 from the key array and adds code z, a key the table does not have, so
			// this insert succeeds.
			Assert.Equal(1, Run(adapter.InsertCommand, key.Take(4).Concat(new object[] { "code", "z" }).ToArray()));
			Assert.Equal(new[] { "b", "z" }, Db.Column(connection, "SELECT code FROM item ORDER BY code"));
		}

		[Fact]
		public void MetadataOfATombstoneKeepsItsCreation()
		{
			SQLiteConnection connection = SQLiteSyncTests.Open();
			SQLiteSyncTests.Provision(connection, "shop", "item");
			DbSyncAdapter adapter = Adapter(connection);
			Db.Execute(connection, "DELETE FROM item WHERE code = 'a'");
			// The values come in name-value pairs: scope 7, creation peer 3 at time 30, update
			// peer 4 at time 40, and tombstone 1, which marks the row as deleted.
			object[] metadata = { "sync_scope_local_id", 7, "sync_create_peer_key", 3, "sync_create_peer_timestamp", 30L, "sync_update_peer_key", 4,
				"sync_update_peer_timestamp", 40L, "sync_check_concurrency", 0, "sync_row_timestamp", 0L, "sync_row_is_tombstone", 1 };

			Assert.Equal(1, Run(adapter.UpdateMetadataCommand, new object[] { "shop", 1L, "code", "a" }.Concat(metadata).ToArray()));
			// On the deleted row a, the update columns take scope 7, peer key 4 and time 40, but
			// create_scope_local_id stays NULL (shown as empty by IFNULL).
			Assert.Equal(new[] { "7|4|40||1" }, Db.Column(connection, "SELECT update_scope_local_id || '|' || scope_update_peer_key || '|' || scope_update_peer_timestamp || '|' || IFNULL(create_scope_local_id, '') || '|' || sync_row_is_tombstone FROM item_tracking WHERE code = 'a'"));

			// The other metadata values still hold from the earlier call, so live row b records
			// scope 7 and peer key 3 as its creation.
			Assert.Equal(1, Run(adapter.UpdateMetadataCommand, "code", "b", "sync_row_is_tombstone", 0));
			Assert.Equal(new[] { "7|3|0" }, Db.Column(connection, "SELECT create_scope_local_id || '|' || scope_create_peer_key || '|' || sync_row_is_tombstone FROM item_tracking WHERE code = 'b'"));
			// DeleteMetadata removes row b's tracking entry while the user row itself remains.
			Assert.Equal(1, Run(adapter.DeleteMetadataCommand, "shop", 1L, "code", "b", "sync_check_concurrency", 0, "sync_row_timestamp", 0L));
			Assert.Empty(Db.Column(connection, "SELECT code FROM item_tracking WHERE code = 'b'"));
		}
	}
}
