/*
 * Presents the SQLite rows of a select-changes query with two metadata columns reported as Int32
 * instead of their native SQLite type. Because the class lists IDataReader again, its public
 * GetFieldType and GetValue re-implement the interface and override the base wrapper's forwarding
 * versions. All other members still pass straight through.
 */
using System;
using System.Data;
using Devart.Data.Synchronization;
using Devart.Data.Synchronization.Extensions;

namespace Devart.Data.SQLite.Synchronization.DataWrappers
{
    internal class SelectChangesDataReaderWrapper : DataReaderWrapper, IDataReader
    {
        private SQLiteDataReader reader;
        private int syncRowTimestampPosition;

        public SelectChangesDataReaderWrapper(SQLiteDataReader reader, TableTemplateParameters tableTempateParameters)
            : base(reader, tableTempateParameters)
        {
            // The anchor sits one past the tracked primary key and non-key columns. For example, 2
            // key columns and 3 non-key columns give 6, so columns 8 and 10 are the ones forced to
            // int.
            syncRowTimestampPosition = (tableTempateParameters.TrackingTablePkColumnsListCount
                                      + tableTempateParameters.TableNonPkColumnsListCount + 1);
        }

        #region IDataRecord Members
        public Type GetFieldType(int i)
        {
            if (i == syncRowTimestampPosition + 2 || i == syncRowTimestampPosition + 4)
                return typeof(int);

            return sourceReader.GetFieldType(i);
        }

        public object GetValue(int i)
        {
            // The value is read through GetInt32 and boxed, so callers see an Int32 even when the
            // source stores a 64-bit value.
            if (i == syncRowTimestampPosition + 2 || i == syncRowTimestampPosition + 4)
                return sourceReader.GetInt32(i);

            return sourceReader.GetValue(i);
        }
        #endregion
    }
}
