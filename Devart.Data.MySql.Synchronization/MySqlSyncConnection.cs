/*
 * Adapts the generic synchronization connection to MySQL. It supplies backtick quoting, the
 * connected database as the schema, a 64-character name limit, MySQL parameters, and the SQL
 * fragments used to build store objects, tracking tables and function parameters. GetDataType
 * stores charset and collation as bracketed suffixes on the type name. ParseColumnCharset later
 * strips those suffixes and turns them into CHARACTER SET and COLLATE clauses. Metadata lookups
 * are scoped to the current database, and a schema parsed from an object name is discarded.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;
using Devart.Data.Synchronization;
using Devart.Data.Synchronization.Extensions;
using Microsoft.Synchronization.Data;

namespace Devart.Data.MySql.Synchronization
{
    internal class MySqlSyncConnection : SyncConnection
    {
        /// <summary>
        /// These prefixes match the literal suffixes GetDataType appends, and ParseColumnCharset
        /// searches for them.
        /// </summary>
        private const string CharsetPerfix = "[charset=";
        private const string CollatePerfix = "[collate=";

        public MySqlSyncConnection(DbConnection dbConnection)
            : base(dbConnection) {
        }

        #region base members overriding
        public override string Quote
        {
            get { return "`"; }
        }

        public override string DefaultSchema
        {
            get { return DbConnection.Database; }
            // Assignments are ignored, so the schema always follows the database the connection is
            // using.
            set { }
        }

        protected override int MaxNameLength {
            get { return 64; }
        }

        /// <summary>
        /// AnchorSave must exist before Timestamp, because creating Timestamp passes it the
        /// AnchorSave full name.
        /// </summary>
        public override void CreateStoreObjects()
        {
            base.CreateObject(SyncObjectType.AnchorSave);
            base.CreateObject(SyncObjectType.Timestamp);
            base.CreateStoreObjects();
        }

        public override void DropStoreObjects()
        {
            // Base objects are dropped first, then AnchorSave and then Timestamp.
            base.DropStoreObjects();
            DropObject(SyncObjectType.AnchorSave);
            DropObject(SyncObjectType.Timestamp);
        }

        public override void DropFunction(string functionName)
        {
            ExecuteCommand(string.Format("DROP FUNCTION {0}", functionName));
        }

        /// <summary>
        /// For three object types the caller's parameters are replaced by a related object's full
        /// name. A delete trigger gets the Table name, Timestamp gets the AnchorSave name, and an
        /// update trigger gets the Timestamp name. Every other type passes its parameters through
        /// unchanged.
        /// </summary>
        public override void CreateObject(SyncObjectType objectType, string objectName, object parameters) {
            switch (objectType)
            {
                case SyncObjectType.DeleteTrigger:
                    base.CreateObject(objectType, objectName, new { tableName = GetFullName(SyncObjectType.Table) });
                    break;
                case SyncObjectType.Timestamp:
                    base.CreateObject(objectType, objectName, new { timestamp_name = GetFullName(SyncObjectType.AnchorSave) });
                    break;
                case SyncObjectType.UpdateTrigger:
                    base.CreateObject(objectType, objectName, new { trackingTableName = GetFullName(SyncObjectType.Timestamp) });
                    break;
                default:
                    base.CreateObject(objectType, objectName, parameters);
                    break;
            }
        }

        /// <summary>
        /// Builds a multi-table UPDATE that copies filter values from the base table (m) into the
        /// tracking table (t), joined on every primary key column. With key id and filter column
        /// region, the result is "UPDATE tracking t, base m SET t.`region` = m.`region` WHERE
        /// m.`id` = t.`id`".
        /// </summary>
        public override string PopulateTrackingTableNewFilterColumns(string tableName, string trackingTableName,
            IEnumerable<DbSyncColumnDescription> primaryKey, IEnumerable<DbSyncColumnDescription> filterColumns)
        {
            StringBuilder updateClause = new StringBuilder();
            StringBuilder whereClause = new StringBuilder();

            bool firstColumn = true;
            // map primary key
            foreach (DbSyncColumnDescription column in primaryKey)
            {
                if (!firstColumn)
                {
                    whereClause.Append(" AND ");
                }
                whereClause.Append(string.Format(
                    "m.{0} = t.{0}",
                    GetColumnName(column)
                    ));
                firstColumn = false;
            }

            // map filter columns.  
            firstColumn = true;
            foreach (DbSyncColumnDescription column in filterColumns)
            {
                // Filter columns that the comparer matches to a key column are skipped, since they
                // are already equal through the join.
                if (!primaryKey.Contains(column, new TrakingTableColumnComparer()))
                {
                    if (!firstColumn)
                    {
                        updateClause.Append(", ");
                    }
                    updateClause.Append(string.Format(
                        "t.{0} = m.{0}",
                        GetColumnName(column)
                    ));
                    firstColumn = false;
                }
            }

            string statement =
                "UPDATE {0} t, {1} m\r\nSET {2} \r\nWHERE {3}";
            return string.Format(statement, trackingTableName, tableName, updateClause, whereClause);
        }

        public override DbParameter CreateParameter()
        {
            return new MySqlParameter();
        }

        /// <summary>
        /// The connection is opened if needed, because deriving parameters queries the server. It
        /// is left open afterwards.
        /// </summary>
        protected override void DeriveParameters(IDbCommand command)
        {
            if (command.Connection.State != ConnectionState.Open)
            {
                command.Connection.Open();                
            }
            
            MySqlCommandBuilder.DeriveParameters((MySqlCommand)command);

            foreach (DbParameter parameter in command.Parameters)
            {
                // Names are lowercased and a leading "p_" is dropped. For example, "P_Id" becomes
                // "p_id" and then "id".
                parameter.ParameterName = parameter.ParameterName.ToLower();
                if (parameter.ParameterName.StartsWith("p_"))
                    parameter.ParameterName = parameter.ParameterName.Substring(2);
            }
        }

        /// <summary>
        /// Produces a call expression, the Timestamp object's full name followed by "()".
        /// </summary>
        protected override string LocalCreatePeerTimestamp {
            get { return string.Format("{0}()", GetFullName(SyncObjectType.Timestamp)); }
        }

        /// <summary>
        /// Charset and collation are folded into the type. For example, "varchar", "utf8" and
        /// "utf8_bin" give "varchar[charset=utf8][collate=utf8_bin]".
        /// </summary>
        protected override void GetDataType(System.Data.DataRow columnDesc, out string type, out int length, out int precision, out int scale, out bool nullable) {
            string collate = (string)columnDesc["Collate"];
            string charSet = (string)columnDesc["CharacterSet"];

            type = (string)columnDesc["DataType"];

            if (!string.IsNullOrEmpty(charSet))
                type += string.Format("[charset={0}]", charSet);
            if (!string.IsNullOrEmpty(collate))
                type += string.Format("[collate={0}]", collate);

            // A null Length, Precision or Scale becomes 0. A column counts as non-nullable only
            // when Nullable reads "NO", ignoring case.
            length = (columnDesc.IsNull("Length")) ? 0 : Convert.ToInt32(columnDesc["Length"]);
            precision = (columnDesc.IsNull("Precision")) ? 0 : Convert.ToInt32(columnDesc["Precision"]);
            scale = (columnDesc.IsNull("Scale")) ? 0 : Convert.ToInt32(columnDesc["Scale"]);
            nullable = (!columnDesc["Nullable"].ToString().Equals("NO", StringComparison.InvariantCultureIgnoreCase));
        }

        protected override string[] GetFunctionConstraints(string name) {
            string schema, functionName;
            ParseObjectName(name, out schema, out functionName);
            // The schema output is not used. The lookup is restricted to the current database and
            // the bare object name.
            return new string[2] { DbConnection.Database, functionName };
        }

        protected override string[] GetTableConstraints(string name) {
            string schema, tableName;
            ParseObjectName(name, out schema, out tableName);
            return new string[2] { DbConnection.Database, tableName };
        }

        protected override string[] GetProcedureConstraints(string name) {
            string schema, procName;
            ParseObjectName(name, out schema, out procName);
            return new string[2] { DbConnection.Database, procName };
        }

        protected override string[] GetTableColumnsConstraints(string name) {
            return new string[4] { DbConnection.Database, name, "%", "sync" };
        }

        protected override string[] GetPrimaryKeysConstraints(string tableName) {
            return new string[2] { DbConnection.Database, tableName };
        }

        protected override string[] GetTriggerContstraints(string name) {
            string schema, triggerName;
            ParseObjectName(name, out schema, out triggerName);
            return new string[2] { DbConnection.Database, triggerName };
        }

        /// <summary>
        /// String and binary types carry their size. A VarChar parameter "p" of size 50 gives "p
        /// VarChar(50)". Other types give only the name and the enum name of the type.
        /// </summary>
        protected override string GetFilterParameterDefinition(DbParameter filterParameter) {
            MySqlParameter parameterMySql = (MySqlParameter)filterParameter;

            if (parameterMySql.MySqlType == MySqlType.VarChar
                || parameterMySql.MySqlType == MySqlType.Char
                || parameterMySql.MySqlType == MySqlType.VarBinary
                || parameterMySql.MySqlType == MySqlType.Binary)
                return string.Format("{0} {1}({2})", filterParameter.ParameterName, parameterMySql.MySqlType.ToString(), parameterMySql.Size);

            return string.Format("{0} {1}", parameterMySql.ParameterName, parameterMySql.MySqlType.ToString());
        }

        /// <summary>
        /// Function parameters keep the charset but clear the collation. For example,
        /// "varchar[charset=utf8][collate=utf8_bin]" with size 50 gives "varchar(50) CHARACTER SET
        /// utf8 " with trailing blanks.
        /// </summary>
        protected override string GetColumnTypeParameterDefinition(DbSyncColumnDescription column) {
            string collate = null;
            string charset = null;
            string type = ParseColumnCharset(column.Type, out charset, out collate);

            //for function parameters - do not set collate
            collate = "";
            string attributeString = FormatColumnTypeDefinitionAttribute(column);

            return string.Format("{0}{1} {2} {3}", type, attributeString, charset, collate);
        }

        /// <summary>
        /// The output is like the parameter form, with the collation kept and nullability added. An
        /// example is "varchar(50) CHARACTER SET utf8 COLLATE utf8_bin  NOT NULL".
        /// </summary>
        protected override string GetColumnTypeDefinition(DbSyncColumnDescription column) {
            string nullString = (column.IsNullable) ? " NULL" : " NOT NULL";

            string collate = null;
            string charset = null;
            string type = ParseColumnCharset(column.Type, out charset, out collate);

            string attributeString = FormatColumnTypeDefinitionAttribute(column);

            return string.Format("{0}{1} {2} {3} {4}", type, attributeString, charset, collate, nullString);
        }

        protected override string GetColumnName(DbSyncColumnDescription column) {
            return string.Format("{1}{0}{1}", column.UnquotedName, this.Quote);
        }
        #endregion

        #region private methods
        /// <summary>
        /// Each suffix is found only at an index above 0. The type is cut at the earliest suffix
        /// found. For "varchar[charset=utf8]", next is 7 and ']' is at 20, so charset is "CHARACTER
        /// SET utf8" and the type becomes "varchar".
        /// </summary>
        private string ParseColumnCharset(string type, out string charset, out string collate) {
            charset = "";
            collate = "";
            int pos = -1;
            int charPos = -1;

            int next = type.IndexOf(CharsetPerfix);
            if (next > 0) {
                pos = type.IndexOf(']', next);
                if (pos > 0) {
                    charset = @"CHARACTER SET " + type.Substring(next + CharsetPerfix.Length, pos - (next + CharsetPerfix.Length));
                    charPos = next;
                }
            }

            next = type.IndexOf(CollatePerfix);
            if (next > 0) {
                pos = type.IndexOf(']', next);
                if (pos > 0) {
                    collate = "COLLATE " + type.Substring(next + CollatePerfix.Length, pos - (next + CollatePerfix.Length));
                    charPos = charPos > -1 ? Math.Min(charPos, next) : next;
                }
            }

            if (charPos > -1)
                type = type.Substring(0, charPos);

            return type;
        }

        /// <summary>
        /// Size takes priority over precision. Size "50" gives "(50)". With no size, precision 10
        /// and scale 2 give "(10,2)". With neither, the result is empty. A non-numeric Size makes
        /// Convert.ToInt32 throw.
        /// </summary>
        private string FormatColumnTypeDefinitionAttribute(DbSyncColumnDescription column) {
            string attributeString = "";
            if ((!string.IsNullOrEmpty(column.Size)) && Convert.ToInt32(column.Size) > 0) {
                attributeString = column.Size;
            }
            else if (column.Precision > 0) {
                attributeString = column.Precision.ToString();
                if (column.Scale > 0) {
                    attributeString += "," + column.Scale.ToString();
                }
            }

            if (attributeString != string.Empty) {
                attributeString = "(" + attributeString + ")";
            }

            return attributeString;
        }

        #endregion
    }
}
