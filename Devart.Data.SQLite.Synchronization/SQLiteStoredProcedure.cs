/*
 * Acts as an IDbCommand that runs no SQL by itself. Its creator assigns delegates for
 * ExecuteReader, ExecuteNonQuery and ExecuteScalar, and the interface methods call those
 * delegates. Parameters are declared in a private collection. A delegate can turn them into a real
 * SQLiteCommand through CreateInnerCommand, which copies only the input-direction ones. Any output
 * values must be written back into this collection by the delegate itself.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Devart.Common;
using Devart.Data;
using Devart.Data.Synchronization.Extensions;

namespace Devart.Data.SQLite.Synchronization
{
    internal class SQLiteStoredProcedure : IDbCommand
    {
     
          public SQLiteStoredProcedure()
        {
            this.Parameters = new SQLiteStoredProcedureParameterCollection();
        }

        public SQLiteConnection Connection { get; set; }

        public SQLiteStoredProcedureParameterCollection Parameters { get; private set; }

        /// <summary>
        /// The inner command uses this procedure's Connection, which must already be set. Output
        /// parameters are not copied, so results meant for them have to be assigned afterwards.
        /// </summary>
        public SQLiteCommand CreateInnerCommand(string commandText)
        {
            SQLiteCommand innerCommand = new SQLiteCommand(commandText, this.Connection);
            Parameters.CopyTo(innerCommand.Parameters);
            return innerCommand;
        }

        public Func<IDataReader> ExecuteReaderFunction { get; set; }
        public Func<int> ExecuteNonQueryFunction { get; set; }
        public Func<int> ExecuteScalarFunction { get; set; }

        #region IDbCommand Members

        string IDbCommand.CommandText { get; set; }
        int IDbCommand.CommandTimeout { get; set; }
        /// <summary>
        /// The command type is fixed. Setting anything other than StoredProcedure throws
        /// InvalidOperationException, and setting StoredProcedure does nothing.
        /// </summary>
        CommandType IDbCommand.CommandType
        {
            get { return CommandType.StoredProcedure; }
            set
            {
                if (value != CommandType.StoredProcedure)
                    throw new InvalidOperationException();

            }
        }
        IDbConnection IDbCommand.Connection
        {
            get
            {
                return this.Connection;
            }
            set
            {
                // A connection that is not a SQLiteConnection throws InvalidCastException here,
                // while null is accepted.
                this.Connection = (SQLiteConnection)value;
            }
        }
        IDbTransaction IDbCommand.Transaction { get; set; }
        UpdateRowSource IDbCommand.UpdatedRowSource { get; set; }

        IDbDataParameter IDbCommand.CreateParameter()
        {
            return new SQLiteStoredProcedureParamater();
        }

        int IDbCommand.ExecuteNonQuery()
        {
            if (ExecuteNonQueryFunction != null)
                return ExecuteNonQueryFunction();
            
            throw new ArgumentNullException("ExecuteNonQueryFunction");
        }

        /// <summary>
        /// The behavior argument is ignored, and the call takes the same delegate path as the
        /// overload without arguments.
        /// </summary>
        IDataReader IDbCommand.ExecuteReader(CommandBehavior behavior)
        {
            return (this as IDbCommand).ExecuteReader();
        }

        IDataReader IDbCommand.ExecuteReader()
        {
            // When the delegate has not been assigned, the call throws ArgumentNullException
            // naming the missing property.
            if (ExecuteReaderFunction != null)
                return ExecuteReaderFunction();

            throw new ArgumentNullException("ExecuteReaderFunction");
        }

        object IDbCommand.ExecuteScalar()
        {
            if (ExecuteScalarFunction != null)
                return ExecuteScalarFunction();

            throw new ArgumentNullException("ExecuteScalarFunction");
        }

        IDataParameterCollection IDbCommand.Parameters
        {
            get { return this.Parameters; }
        }

        void IDbCommand.Prepare()
        {
        }

        void IDbCommand.Cancel()
        {
        }

        #endregion

        #region IDisposable Members

        void IDisposable.Dispose()
        {
        }

        #endregion
    }
}
