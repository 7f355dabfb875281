CREATE PROCEDURE {ObjectName}({ProcedurePrimaryKeyParameters}, IN p_sync_scope_local_id INT, IN p_sync_row_is_tombstone INT,
  IN p_sync_create_peer_key INT, IN p_sync_create_peer_timestamp BIGINT, IN p_sync_update_peer_key INT, IN p_sync_update_peer_timestamp BIGINT,
  IN p_sync_check_concurrency INT, IN p_sync_row_timestamp BIGINT, OUT p_sync_row_count INT)
BEGIN
  IF p_sync_row_is_tombstone = 1 AND EXISTS (SELECT 1 FROM {TrackingTable} WHERE {TrackingTablePrimaryKeyConditionWithoutAlias} AND sync_row_is_tombstone = 1) THEN
    UPDATE {TrackingTable} SET
      update_scope_local_id = p_sync_scope_local_id, scope_update_peer_key = p_sync_update_peer_key, scope_update_peer_timestamp = p_sync_update_peer_timestamp,
      local_update_peer_key = 0
    WHERE {TrackingTablePrimaryKeyConditionWithoutAlias} AND (p_sync_check_concurrency = 0 OR local_update_peer_timestamp = p_sync_row_timestamp);
  ELSE
    UPDATE {TrackingTable} SET
      create_scope_local_id = p_sync_scope_local_id, scope_create_peer_key = p_sync_create_peer_key, scope_create_peer_timestamp = p_sync_create_peer_timestamp,
      update_scope_local_id = p_sync_scope_local_id, scope_update_peer_key = p_sync_update_peer_key, scope_update_peer_timestamp = p_sync_update_peer_timestamp,
      local_update_peer_key = 0, sync_row_is_tombstone = p_sync_row_is_tombstone
    WHERE {TrackingTablePrimaryKeyConditionWithoutAlias} AND (p_sync_check_concurrency = 0 OR local_update_peer_timestamp = p_sync_row_timestamp);
  END IF;
  SET p_sync_row_count = ROW_COUNT();
END
