CREATE TABLE {ObjectName} (
  scope_local_id INTEGER PRIMARY KEY AUTOINCREMENT,
  scope_id TEXT NOT NULL,
  sync_scope_name TEXT NOT NULL UNIQUE,
  scope_sync_knowledge BLOB NULL,
  scope_tombstone_cleanup_knowledge BLOB NULL,
  scope_timestamp INTEGER NULL,
  scope_config_id TEXT NULL)
