SELECT COUNT(*) FROM {TrackingTable} WHERE {TrackingTablePrimaryKeyConditionWithoutAlias}
  AND (local_update_peer_timestamp <= :sync_min_timestamp OR :sync_force_write = 1)
