CREATE TABLE {ObjectName} (
  template_name VARCHAR(100) NOT NULL PRIMARY KEY,
  config_data LONGTEXT NULL)
