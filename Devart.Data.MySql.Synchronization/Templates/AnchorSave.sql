CREATE TABLE {ObjectName} (last_timestamp BIGINT NOT NULL);
INSERT INTO {ObjectName} (last_timestamp) VALUES (0)
