DELETE FROM {Table} WHERE {TrackingTablePrimaryKeyConditionWithoutAlias}
