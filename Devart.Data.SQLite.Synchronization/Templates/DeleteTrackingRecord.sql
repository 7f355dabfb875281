DELETE FROM {TrackingTable} WHERE {TrackingTablePrimaryKeyConditionWithoutAlias} AND (:sync_check_concurrency = 0 OR local_update_peer_timestamp = :sync_row_timestamp)
