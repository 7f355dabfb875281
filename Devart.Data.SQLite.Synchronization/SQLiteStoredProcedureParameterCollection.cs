/*
 * Holds the declared parameters of a SQLiteStoredProcedure and copies the input ones into a real
 * SQLiteParameterCollection for execution. Each Add links the parameter back to this collection.
 * Output and other non-input parameters stay here, where execution delegates can set their Value.
 */
using System;
using System.Data;
using System.Data.Common;
using Devart.Common;
using Devart.Data;
using Devart.Data.Synchronization.Extensions;

namespace Devart.Data.SQLite.Synchronization
{
    internal class SQLiteStoredProcedureParameterCollection : DbParameterBaseCollection
    {   
        public SQLiteStoredProcedureParamater Add(string parameterName, SQLiteType type)
        {
            // Direction is left at the parameter's default, so callers change it on the returned
            // object for output parameters.
            SQLiteStoredProcedureParamater parameter = new SQLiteStoredProcedureParamater() { ParameterName = parameterName, SQLiteType = type };
            return Add(parameter);
        }

        public SQLiteStoredProcedureParamater Add(SQLiteStoredProcedureParamater value)
        {
            base.Add(value);
            // Parent is set only after the base Add succeeds, so a rejected parameter is never
            // linked to this collection.
            value.Parent = this;
            return value;
        }

        public void CopyTo(SQLiteParameterCollection parameters)
        {
            // Each matching parameter becomes a new SQLiteParameter that carries only the name,
            // type and value.
            foreach (var param in ExtHelper.Where<SQLiteStoredProcedureParamater>(ExtHelper.OfType<SQLiteStoredProcedureParamater>(this),
                                  p => p.Direction == ParameterDirection.Input))
            {
                parameters.Add(new SQLiteParameter() { ParameterName = param.ParameterName, SQLiteType = param.SQLiteType, Value = param.Value });
            }
        }

        protected override Type ItemType
        {
            get { return typeof(SQLiteStoredProcedureParamater); }
        }

        protected override DbCommandBase Parent
        {
            // The collection has no owning DbCommandBase.
            get { return null; }
        }
    }
}
