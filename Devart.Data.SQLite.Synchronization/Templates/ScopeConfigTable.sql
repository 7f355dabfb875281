CREATE TABLE {ObjectName} (
  config_id TEXT NOT NULL PRIMARY KEY,
  config_data TEXT NOT NULL)
