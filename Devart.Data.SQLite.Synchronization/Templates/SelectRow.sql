SELECT {TrackingTablePkColumnsList},
    {TableNonPkColumnsList},
    t.sync_row_is_tombstone,
    t.local_update_peer_timestamp AS sync_row_timestamp,
    CASE WHEN t.update_scope_local_id IS NULL OR t.update_scope_local_id <> :sync_scope_local_id THEN t.local_update_peer_timestamp ELSE t.scope_update_peer_timestamp END AS sync_update_peer_timestamp,
    CASE WHEN t.update_scope_local_id IS NULL OR t.update_scope_local_id <> :sync_scope_local_id THEN t.local_update_peer_key ELSE t.scope_update_peer_key END AS sync_update_peer_key,
    CASE WHEN t.create_scope_local_id IS NULL OR t.create_scope_local_id <> :sync_scope_local_id THEN t.local_create_peer_timestamp ELSE t.scope_create_peer_timestamp END AS sync_create_peer_timestamp,
    CASE WHEN t.create_scope_local_id IS NULL OR t.create_scope_local_id <> :sync_scope_local_id THEN t.local_create_peer_key ELSE t.scope_create_peer_key END AS sync_create_peer_key
FROM {TrackingTable} t LEFT JOIN {Table} m ON {JoinCondition}
WHERE {TrackingTablePrimaryKeyCondition}
