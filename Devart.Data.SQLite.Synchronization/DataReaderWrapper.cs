/*
 * Passes every IDataReader, IDataRecord and IDisposable call straight through to a wrapped reader,
 * so a subclass can replace just the members it needs. All members are explicit interface
 * implementations, and they are reached only through an interface reference. A derived class that
 * lists IDataReader again re-implements the interface, so its own public methods with matching
 * signatures take the place of these forwards. The table template parameters are stored beside the
 * reader for derived classes.
 */
using System;
using System.Text;
using System.Data;
using Microsoft.Synchronization.Data;
using Devart.Data.Synchronization;

namespace Devart.Data.SQLite.Synchronization
{
    /// <summary>
    /// Returns exactly what the source reader returns for every member, with no buffering,
    /// conversion or checks of its own.
    /// </summary>
    internal class DataReaderWrapper : IDataReader
    {
        /// <summary>
        /// This reader is owned by the wrapper: Close and Dispose are forwarded to it, so disposing
        /// the wrapper also ends the underlying reader.
        /// </summary>
        protected IDataReader sourceReader;
        protected TableTemplateParameters tableTempateParameters;

        /// <summary>
        /// Neither argument is checked, so a null sourceReader only fails later, on the first
        /// forwarded call.
        /// </summary>
        public DataReaderWrapper(IDataReader sourceReader, TableTemplateParameters tableTempateParameters)
        {
            this.sourceReader = sourceReader;
            this.tableTempateParameters = tableTempateParameters;
        }

        #region IDataReader Members

        void IDataReader.Close()
        {
            sourceReader.Close();
        }

        int IDataReader.Depth
        {
            get { return sourceReader.Depth; }
        }

        DataTable IDataReader.GetSchemaTable()
        {
            return sourceReader.GetSchemaTable();
        }

        bool IDataReader.IsClosed
        {
            get { return sourceReader.IsClosed; }
        }

        bool IDataReader.NextResult()
        {
            return sourceReader.NextResult();
        }

        bool IDataReader.Read()
        {
            return sourceReader.Read();
        }

        int IDataReader.RecordsAffected
        {
            get { return sourceReader.RecordsAffected; }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Disposes the source reader directly rather than closing it first.
        /// </summary>
        void IDisposable.Dispose()
        {
            this.sourceReader.Dispose();
        }

        #endregion

        #region IDataRecord Members

        int IDataRecord.FieldCount
        {
            get { return sourceReader.FieldCount; }
        }

        bool IDataRecord.GetBoolean(int i)
        {
            return sourceReader.GetBoolean(i);
        }

        byte IDataRecord.GetByte(int i)
        {
            return sourceReader.GetByte(i);
        }

        long IDataRecord.GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length)
        {
            return sourceReader.GetBytes(i, fieldOffset, buffer, bufferoffset, length);
        }

        char IDataRecord.GetChar(int i)
        {
            return sourceReader.GetChar(i);
        }

        long IDataRecord.GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length)
        {
            return sourceReader.GetChars(i, fieldoffset, buffer, bufferoffset, length);
        }

        /// <summary>
        /// The nested reader comes back unwrapped, so any subclass overrides do not apply to it.
        /// </summary>
        IDataReader IDataRecord.GetData(int i)
        {
            return sourceReader.GetData(i);
        }

        string IDataRecord.GetDataTypeName(int i)
        {
            return sourceReader.GetDataTypeName(i);
        }

        DateTime IDataRecord.GetDateTime(int i)
        {
            return sourceReader.GetDateTime(i);
        }

        decimal IDataRecord.GetDecimal(int i)
        {
            return sourceReader.GetDecimal(i);
        }

        double IDataRecord.GetDouble(int i)
        {
            return sourceReader.GetDouble(i);
        }

        Type IDataRecord.GetFieldType(int i)
        {
            return sourceReader.GetFieldType(i);
        }

        float IDataRecord.GetFloat(int i)
        {
            return sourceReader.GetFloat(i);
        }

        Guid IDataRecord.GetGuid(int i)
        {
            return sourceReader.GetGuid(i);
        }

        short IDataRecord.GetInt16(int i)
        {
            return sourceReader.GetInt16(i);
        }

        int IDataRecord.GetInt32(int i)
        {
            return sourceReader.GetInt32(i);
        }

        long IDataRecord.GetInt64(int i)
        {
            return sourceReader.GetInt64(i);
        }

        string IDataRecord.GetName(int i)
        {
            return sourceReader.GetName(i);
        }

        int IDataRecord.GetOrdinal(string name)
        {
            return sourceReader.GetOrdinal(name);
        }

        string IDataRecord.GetString(int i)
        {
            return sourceReader.GetString(i);
        }

        object IDataRecord.GetValue(int i)
        {
            return sourceReader.GetValue(i);
        }

        /// <summary>
        /// Values are copied from the source as-is, so derived overrides of GetValue are not
        /// applied to this bulk read.
        /// </summary>
        int IDataRecord.GetValues(object[] values)
        {
            return sourceReader.GetValues(values);
        }

        bool IDataRecord.IsDBNull(int i)
        {
            return sourceReader.IsDBNull(i);
        }

        /// <summary>
        /// Name lookup goes straight to the source and skips any per-column overrides in derived
        /// classes.
        /// </summary>
        object IDataRecord.this[string name]
        {
            get { return sourceReader[name]; }
        }

        object IDataRecord.this[int i]
        {
            get { return sourceReader[i]; }
        }

        #endregion
    }
}
