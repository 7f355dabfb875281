UPDATE {Table} SET {TableUpdateColumns} WHERE {TrackingTablePrimaryKeyConditionWithoutAlias}
