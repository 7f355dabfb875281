UPDATE {TrackingTable} SET
  create_scope_local_id = :sync_scope_local_id, scope_create_peer_key = :sync_create_peer_key, scope_create_peer_timestamp = :sync_create_peer_timestamp,
  update_scope_local_id = :sync_scope_local_id, scope_update_peer_key = :sync_update_peer_key, scope_update_peer_timestamp = :sync_update_peer_timestamp,
  local_update_peer_key = 0, sync_row_is_tombstone = :sync_row_is_tombstone
WHERE {TrackingTablePrimaryKeyConditionWithoutAlias} AND (:sync_check_concurrency = 0 OR local_update_peer_timestamp = :sync_row_timestamp)
