CREATE TRIGGER {ObjectName} AFTER DELETE ON {tableName} FOR EACH ROW
  UPDATE {TrackingTable} SET sync_row_is_tombstone = 1, update_scope_local_id = NULL, local_update_peer_key = 0, local_update_peer_timestamp = {GetNewTimestamp}
  WHERE {OldPrimaryKeyCondition}
