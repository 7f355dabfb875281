INSERT INTO {TrackingTable} ({InsertPrimaryKeyColumns},
  create_scope_local_id, scope_create_peer_key, scope_create_peer_timestamp, local_create_peer_timestamp,
  update_scope_local_id, scope_update_peer_key, scope_update_peer_timestamp, local_update_peer_timestamp, sync_row_is_tombstone)
VALUES ({InsertPrimaryKeyParameters},
  :sync_scope_local_id, :sync_create_peer_key, :sync_create_peer_timestamp, {GetNewTimestamp},
  :sync_scope_local_id, :sync_update_peer_key, :sync_update_peer_timestamp, {GetNewTimestamp}, :sync_row_is_tombstone)
