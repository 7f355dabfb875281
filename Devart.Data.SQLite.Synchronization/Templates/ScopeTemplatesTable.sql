CREATE TABLE {ObjectName} (
  template_name TEXT NOT NULL PRIMARY KEY,
  config_data TEXT NULL)
