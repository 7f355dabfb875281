CREATE FUNCTION {ObjectName}() RETURNS BIGINT NOT DETERMINISTIC MODIFIES SQL DATA
BEGIN
  UPDATE {timestamp_name} SET last_timestamp = last_timestamp + 1;
  RETURN (SELECT last_timestamp FROM {timestamp_name});
END
