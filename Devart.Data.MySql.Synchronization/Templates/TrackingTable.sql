CREATE TABLE {ObjectName} (
  {TrackingTablePkColumnsDefinition},
  update_scope_local_id INT NULL,
  scope_update_peer_key INT NULL,
  scope_update_peer_timestamp BIGINT NULL,
  local_update_peer_key INT NOT NULL DEFAULT 0,
  local_update_peer_timestamp BIGINT NOT NULL,
  create_scope_local_id INT NULL,
  scope_create_peer_key INT NULL,
  scope_create_peer_timestamp BIGINT NULL,
  local_create_peer_key INT NOT NULL DEFAULT 0,
  local_create_peer_timestamp BIGINT NOT NULL,
  sync_row_is_tombstone INT NOT NULL DEFAULT 0,
  PRIMARY KEY ({InsertPrimaryKeyColumns}))
