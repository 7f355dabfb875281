CREATE TABLE {ObjectName} (
  sync_scope_name VARCHAR(100) NOT NULL,
  parameter_name VARCHAR(100) NOT NULL,
  parameter_value TEXT NULL,
  PRIMARY KEY (sync_scope_name, parameter_name))
