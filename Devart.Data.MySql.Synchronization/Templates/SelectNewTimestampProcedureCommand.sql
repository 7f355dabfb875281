SET @sync_new_timestamp = {Timestamp}
