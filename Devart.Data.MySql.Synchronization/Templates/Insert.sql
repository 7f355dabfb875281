CREATE PROCEDURE {ObjectName}({ProcedureParameters}, OUT p_sync_row_count INT)
BEGIN
  SET p_sync_row_count = 0;
  IF NOT EXISTS (SELECT 1 FROM {TrackingTable} WHERE {TrackingTablePrimaryKeyConditionWithoutAlias}) THEN
    INSERT INTO {Table} ({TableInsertColumns}) VALUES ({TableInsertParameters});
    SET p_sync_row_count = ROW_COUNT();
  END IF;
END
