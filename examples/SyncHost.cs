using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Microsoft.Synchronization.Data;

namespace Examples
{
	/// <summary>
	/// Does the sync framework's part for the sync providers (its orchestrator is not rebuilt): moves
	/// one provider's changes to another through the adapters' commands, one way, and keeps in each
	/// scope's info the timestamp it was last synchronized at.
	/// </summary>
	public static class SyncHost
	{
		/// <summary>Returns the changes the target refused with sync_row_count 0, as "table: key values".</summary>
		public static List<string> Synchronize(DbSyncProvider source, DbSyncProvider target)
		{
			List<string> conflicts = new List<string>();
			source.BeginSession();
			target.BeginSession();
			try
			{
				Dictionary<string, object> sourceScope = ReadScopeInfo(source), targetScope = ReadScopeInfo(target);
				long sourceTimestamp = NewTimestamp(source);
				using (IDbTransaction enumeration = source.BeginEnumerationTransaction())
				using (IDbTransaction application = target.BeginApplicationTransaction())
				{
					foreach (DbSyncAdapter adapter in source.SyncAdapters)
					{
						DbSyncAdapter targetAdapter = target.SyncAdapters.Single(a => a.RemoteTableName == adapter.RemoteTableName);
						foreach (Dictionary<string, object> change in ReadChanges(adapter.SelectIncrementalChangesCommand, sourceScope))
							if (!Apply(targetAdapter, change, targetScope))
								conflicts.Add(adapter.TableName + ": " + string.Join(", ", adapter.RowIdColumns.Select(column => change[column])));
					}
					application.Commit();
					enumeration.Commit();
				}
				UpdateScopeInfo(source, sourceTimestamp);
				UpdateScopeInfo(target, NewTimestamp(target));
			}
			finally
			{
				source.EndSession();
				target.EndSession();
			}
			return conflicts;
		}

		/// <summary>Gives each input parameter the value of its name, whatever its case, or NULL.</summary>
		private static void Bind(IDbCommand command, IDictionary<string, object> values)
		{
			foreach (IDataParameter parameter in command.Parameters)
				if (parameter.Direction != ParameterDirection.Output)
				{
					object value;
					values.TryGetValue(parameter.ParameterName, out value);
					parameter.Value = value ?? DBNull.Value;
				}
		}

		private static List<Dictionary<string, object>> Read(IDbCommand command, IDictionary<string, object> values)
		{
			Bind(command, values);
			List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
			using (IDataReader reader = command.ExecuteReader())
				while (reader.Read())
					rows.Add(Enumerable.Range(0, reader.FieldCount).ToDictionary(reader.GetName, reader.GetValue, StringComparer.OrdinalIgnoreCase));
			return rows;
		}

		private static object Execute(IDbCommand command, IDictionary<string, object> values, string output)
		{
			Bind(command, values);
			command.ExecuteNonQuery();
			return ((IDataParameter)command.Parameters[output]).Value;
		}

		private static long NewTimestamp(DbSyncProvider provider)
		{
			return Convert.ToInt64(Execute(provider.SelectNewTimestampCommand, new Dictionary<string, object>(), "sync_new_timestamp"));
		}

		private static Dictionary<string, object> ReadScopeInfo(DbSyncProvider provider)
		{
			return Read(provider.SelectScopeInfoCommand, new Dictionary<string, object> { { "sync_scope_name", provider.ScopeName } }).Single();
		}

		private static void UpdateScopeInfo(DbSyncProvider provider, long timestamp)
		{
			Execute(provider.UpdateScopeInfoCommand, new Dictionary<string, object> { { "sync_scope_name", provider.ScopeName },
				{ "sync_scope_knowledge", new byte[0] }, { "sync_scope_cleanup_knowledge", new byte[0] }, { "sync_check_concurrency", 0 },
				{ "sync_scope_timestamp", timestamp } }, "sync_row_count");
		}

		/// <summary>Changes since the scope was last synchronized.</summary>
		public static List<Dictionary<string, object>> ReadChanges(IDbCommand command, Dictionary<string, object> scope)
		{
			return Read(command, new Dictionary<string, object> { { "sync_min_timestamp", scope["sync_scope_timestamp"] },
				{ "sync_scope_local_id", Convert.ToInt32(scope["sync_scope_local_id"]) }, { "sync_metadata_only", 0 }, { "sync_initialize", 0 } });
		}

		/// <summary>
		/// Deletes, updates or inserts the changed row as the target knows it, then records the change's
		/// metadata. False when the target refused it: its row changed since it was last synchronized.
		/// </summary>
		private static bool Apply(DbSyncAdapter adapter, Dictionary<string, object> change, Dictionary<string, object> scope)
		{
			Dictionary<string, object> values = new Dictionary<string, object>(change, StringComparer.OrdinalIgnoreCase);
			values["sync_min_timestamp"] = scope["sync_scope_timestamp"];
			values["sync_scope_local_id"] = Convert.ToInt32(scope["sync_scope_local_id"]);
			values["sync_force_write"] = 0;
			values["sync_check_concurrency"] = 0;
			values["sync_row_is_tombstone"] = Convert.ToInt32(change["sync_row_is_tombstone"]);
			Dictionary<string, object> current = Read(adapter.SelectRowCommand, values).SingleOrDefault();
			bool live = current != null && Convert.ToInt32(current["sync_row_is_tombstone"]) == 0;
			IDbCommand apply = live ? adapter.UpdateCommand : adapter.InsertCommand, metadata = live ? adapter.UpdateMetadataCommand : adapter.InsertMetadataCommand;
			if ((int)values["sync_row_is_tombstone"] == 1)
			{
				if (current == null)
					return true;
				apply = adapter.DeleteCommand;
				metadata = adapter.UpdateMetadataCommand;
			}
			if (Convert.ToInt32(Execute(apply, values, "sync_row_count")) == 0)
				return false;
			Execute(metadata, values, "sync_row_count");
			return true;
		}
	}
}
