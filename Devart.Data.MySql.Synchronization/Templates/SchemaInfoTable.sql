CREATE TABLE {ObjectName} (
  schema_major_version INT NOT NULL,
  schema_minor_version INT NOT NULL,
  schema_extended_info TEXT NULL)
