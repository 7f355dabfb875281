CREATE TABLE {ObjectName} (
  scope_local_id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  scope_id VARCHAR(36) NOT NULL,
  sync_scope_name VARCHAR(100) NOT NULL UNIQUE,
  scope_sync_knowledge LONGBLOB NULL,
  scope_tombstone_cleanup_knowledge LONGBLOB NULL,
  scope_timestamp BIGINT NULL,
  scope_config_id VARCHAR(36) NULL)
