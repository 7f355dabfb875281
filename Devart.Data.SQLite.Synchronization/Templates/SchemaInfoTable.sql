CREATE TABLE {ObjectName} (
  schema_major_version INTEGER NOT NULL,
  schema_minor_version INTEGER NOT NULL,
  schema_extended_info TEXT NULL)
