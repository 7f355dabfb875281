UPDATE {TrackingTable} SET
  update_scope_local_id = :sync_scope_local_id, scope_update_peer_key = :sync_update_peer_key, scope_update_peer_timestamp = :sync_update_peer_timestamp,
  local_update_peer_key = 0
WHERE {TrackingTablePrimaryKeyConditionWithoutAlias} AND (:sync_check_concurrency = 0 OR local_update_peer_timestamp = :sync_row_timestamp)
