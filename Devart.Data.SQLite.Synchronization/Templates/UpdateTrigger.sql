CREATE TRIGGER {ObjectName} AFTER UPDATE ON {Table} FOR EACH ROW
BEGIN
  UPDATE {TrackingTable} SET update_scope_local_id = NULL, local_update_peer_key = 0, local_update_peer_timestamp = {GetNewTimestamp}
  WHERE {NewPrimaryKeyCondition};
END
