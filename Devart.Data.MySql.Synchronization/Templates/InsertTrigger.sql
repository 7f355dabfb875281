CREATE TRIGGER {ObjectName} AFTER INSERT ON {Table} FOR EACH ROW
  REPLACE INTO {TrackingTable} ({InsertPrimaryKeyColumns}, local_update_peer_timestamp, local_create_peer_timestamp)
  VALUES ({NewPrimaryKeyValues}, {GetNewTimestamp}, {GetNewTimestamp})
