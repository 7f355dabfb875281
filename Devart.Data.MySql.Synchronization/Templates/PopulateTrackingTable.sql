INSERT INTO {TrackingTable} ({InsertPrimaryKeyColumns}, local_update_peer_timestamp, local_create_peer_timestamp)
SELECT {TablePkColumnsList}, {GetNewTimestamp}, {GetNewTimestamp} FROM {Table} {TableAlias}
