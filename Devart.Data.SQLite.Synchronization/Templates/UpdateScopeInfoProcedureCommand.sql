UPDATE {0} SET scope_sync_knowledge = :sync_scope_knowledge, scope_tombstone_cleanup_knowledge = :sync_scope_cleanup_knowledge,
  scope_timestamp = :sync_scope_timestamp WHERE sync_scope_name = :sync_scope_name
