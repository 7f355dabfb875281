CREATE TRIGGER {ObjectName} AFTER DELETE ON {Table} FOR EACH ROW
BEGIN
  UPDATE {TrackingTable} SET sync_row_is_tombstone = 1, update_scope_local_id = NULL, local_update_peer_key = 0, local_update_peer_timestamp = {GetNewTimestamp}
  WHERE {OldPrimaryKeyCondition};
END
