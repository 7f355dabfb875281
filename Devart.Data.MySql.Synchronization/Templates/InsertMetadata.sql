CREATE PROCEDURE {ObjectName}({ProcedurePrimaryKeyParameters}, IN p_sync_scope_local_id INT, IN p_sync_row_is_tombstone INT,
  IN p_sync_create_peer_key INT, IN p_sync_create_peer_timestamp BIGINT, IN p_sync_update_peer_key INT, IN p_sync_update_peer_timestamp BIGINT,
  IN p_sync_check_concurrency INT, IN p_sync_row_timestamp BIGINT, OUT p_sync_row_count INT)
BEGIN
  UPDATE {TrackingTable} SET
    create_scope_local_id = p_sync_scope_local_id, scope_create_peer_key = p_sync_create_peer_key, scope_create_peer_timestamp = p_sync_create_peer_timestamp,
    update_scope_local_id = p_sync_scope_local_id, scope_update_peer_key = p_sync_update_peer_key, scope_update_peer_timestamp = p_sync_update_peer_timestamp,
    local_update_peer_key = 0, sync_row_is_tombstone = p_sync_row_is_tombstone
  WHERE {TrackingTablePrimaryKeyConditionWithoutAlias} AND (p_sync_check_concurrency = 0 OR local_update_peer_timestamp = p_sync_row_timestamp);
  SET p_sync_row_count = ROW_COUNT();
  IF p_sync_row_count = 0 THEN
    INSERT INTO {TrackingTable} ({InsertPrimaryKeyColumns},
      create_scope_local_id, scope_create_peer_key, scope_create_peer_timestamp, local_create_peer_timestamp,
      update_scope_local_id, scope_update_peer_key, scope_update_peer_timestamp, local_update_peer_timestamp, sync_row_is_tombstone)
    VALUES ({InsertPrimaryKeyParameters},
      p_sync_scope_local_id, p_sync_create_peer_key, p_sync_create_peer_timestamp, {GetNewTimestamp},
      p_sync_scope_local_id, p_sync_update_peer_key, p_sync_update_peer_timestamp, {GetNewTimestamp}, p_sync_row_is_tombstone);
    SET p_sync_row_count = ROW_COUNT();
  END IF;
END
