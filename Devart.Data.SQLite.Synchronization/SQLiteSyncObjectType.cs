/*
 * Enumerates seven SQLite-specific sync object kinds for checking, inserting, updating and
 * deleting tracking and tombstone records.
 */
namespace Devart.Data.SQLite.Synchronization
{
    internal enum SQLiteSyncObjectType
    {
        CheckTrackingRecordForInsert,
        CheckTrackingRecordForUpdateDelete,
        UpdateTrackingRecord,
        InsertTrackingRecord,
        CheckIsTomstoneRecord,
        UpdateTombstoneTrackingRecord,
        DeleteTrackingRecord
    }
}
