INSERT INTO {Table} ({TableInsertColumns}) VALUES ({TableInsertParameters})
