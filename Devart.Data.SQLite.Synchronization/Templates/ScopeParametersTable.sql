CREATE TABLE {ObjectName} (
  sync_scope_name TEXT NOT NULL,
  parameter_name TEXT NOT NULL,
  parameter_value TEXT NULL,
  PRIMARY KEY (sync_scope_name, parameter_name))
