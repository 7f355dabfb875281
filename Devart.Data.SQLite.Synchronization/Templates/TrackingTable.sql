CREATE TABLE {ObjectName} (
  {TrackingTablePkColumnsDefinition},
  update_scope_local_id INTEGER NULL,
  scope_update_peer_key INTEGER NULL,
  scope_update_peer_timestamp INTEGER NULL,
  local_update_peer_key INTEGER NOT NULL DEFAULT 0,
  local_update_peer_timestamp INTEGER NOT NULL,
  create_scope_local_id INTEGER NULL,
  scope_create_peer_key INTEGER NULL,
  scope_create_peer_timestamp INTEGER NULL,
  local_create_peer_key INTEGER NOT NULL DEFAULT 0,
  local_create_peer_timestamp INTEGER NOT NULL,
  sync_row_is_tombstone INTEGER NOT NULL DEFAULT 0,
  PRIMARY KEY ({InsertPrimaryKeyColumns}))
