SELECT COUNT(*) FROM {TrackingTable} WHERE {TrackingTablePrimaryKeyConditionWithoutAlias} AND sync_row_is_tombstone = 1
