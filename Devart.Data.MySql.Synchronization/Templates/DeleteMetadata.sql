CREATE PROCEDURE {ObjectName}({ProcedurePrimaryKeyParameters}, IN p_sync_check_concurrency INT, IN p_sync_row_timestamp BIGINT, OUT p_sync_row_count INT)
BEGIN
  DELETE FROM {TrackingTable} WHERE {TrackingTablePrimaryKeyConditionWithoutAlias} AND (p_sync_check_concurrency = 0 OR local_update_peer_timestamp = p_sync_row_timestamp);
  SET p_sync_row_count = ROW_COUNT();
END
