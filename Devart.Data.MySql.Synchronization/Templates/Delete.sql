CREATE PROCEDURE {ObjectName}({ProcedurePrimaryKeyParameters}, IN p_sync_min_timestamp BIGINT, IN p_sync_force_write INT, OUT p_sync_row_count INT)
BEGIN
  SET p_sync_row_count = 0;
  IF EXISTS (SELECT 1 FROM {TrackingTable} WHERE {TrackingTablePrimaryKeyConditionWithoutAlias}
      AND (local_update_peer_timestamp <= p_sync_min_timestamp OR p_sync_force_write = 1)) THEN
    DELETE FROM {Table} WHERE {TrackingTablePrimaryKeyConditionWithoutAlias};
    SET p_sync_row_count = ROW_COUNT();
  END IF;
END
