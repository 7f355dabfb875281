SELECT COUNT(*) FROM {TrackingTable} WHERE {TrackingTablePrimaryKeyConditionWithoutAlias}
