/*
 * Adapts the generic sync connection to SQLite. It supplies double-quote identifier quoting, the
 * fixed schema main, colon-prefixed parameter names, GUID blob literals and SQLite schema
 * restrictions for reading columns and primary keys. It also builds the TableTemplateParameters
 * that the adapter command builder uses. GenerateFromTemplate turns a template name plus those
 * values into SQL. Adapter command kinds are skipped when store objects are created, because their
 * SQL is generated from templates when they run.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Collections.Generic;
using Microsoft.Synchronization.Data;
using Devart.Data.Synchronization;
using Devart.Data.Synchronization.Extensions;
using System.Text;

namespace Devart.Data.SQLite.Synchronization
{
  internal class SQLiteSyncConnection : SyncConnection
  {
    public SQLiteSyncConnection(DbConnection dbConnection)
      : base(dbConnection)
    { }

    public override string Quote
    {
      get { return "\""; }
    }

    public override string DisplayDatabaseName
    {
      get
      {
        SQLiteConnectionStringBuilder builder = new SQLiteConnectionStringBuilder(DbConnection.ConnectionString);
        return builder["Data Source"] as string;
      }
    }

    /// <summary>
    /// The schema is always main, and assignments are ignored.
    /// </summary>
    public override string DefaultSchema
    {
      get
      {
        return "main";
      }
      set
      {
      }
    }

    public override DbParameter CreateParameter()
    {
      return new SQLiteParameter();
    }

    public override void CreateStoreObjects()
    {
      CreateObject(SyncObjectType.ScopeInfoTable);
      CreateObject(SyncObjectType.ScopeConfigTable);
      CreateObject(SyncObjectType.SchemaInfoTable);
      CreateObject(SyncObjectType.ScopeTemplatesTable);
      CreateObject(SyncObjectType.ScopeParametersTable);
    }

    public override void DropStoreObjects()
    {
      DropObject(SyncObjectType.ScopeInfoTable);
      DropObject(SyncObjectType.ScopeConfigTable);
      DropObject(SyncObjectType.SchemaInfoTable);
      DropObject(SyncObjectType.ScopeTemplatesTable);
      DropObject(SyncObjectType.ScopeParametersTable);
    }

    /// <summary>
    /// No name is ever reported as an existing procedure, in line with CreateObject skipping the
    /// adapter command kinds.
    /// </summary>
    public override bool ProcedureExists(string name)
    {
      return false;
    }

    public override void CreateObject(SyncObjectType objectType, string objectName, object parameters)
    {
      switch (objectType)
      {
        // These eight command kinds are not created as database objects, because
        // SQLiteSyncAdapterCommandBuilder generates their SQL from templates at execution time.
        // Every other kind goes to the base implementation.
        case SyncObjectType.Insert:
        case SyncObjectType.Update:
        case SyncObjectType.Delete:
        case SyncObjectType.InsertMetadata:
        case SyncObjectType.UpdateMetadata:
        case SyncObjectType.DeleteMetadata:
        case SyncObjectType.SelectIncremental:
        case SyncObjectType.SelectRow:
          break;
        default:
          base.CreateObject(objectType, objectName, parameters);
          break;
      }
    }

    public override string EscapeGuid(Guid guid)
    {
      // Builds a SQLite blob literal from the bytes in Guid.ToByteArray order. BitConverter yields
      // pairs such as 01-AB-..., the dashes are removed, and the hex is wrapped as X'01AB...'.
      return string.Format("X'{0}'", BitConverter.ToString(guid.ToByteArray()).Replace("-", ""));
    }

    /// <summary>
    /// Builds an UPDATE that copies each non-key filter column from the base table into the
    /// tracking table, matching rows on every primary key column. For key id and filter column
    /// region on Orders and Orders_tracking it yields UPDATE Orders_tracking SET  "region" = (
    /// SELECT Orders."region" FROM Orders WHERE Orders_tracking."id" = Orders."id" ).
    /// </summary>
    public override string PopulateTrackingTableNewFilterColumns(string tableName, string trackingTableName, IEnumerable<DbSyncColumnDescription> primaryKey, IEnumerable<DbSyncColumnDescription> filterColumns)
    {
      StringBuilder condition = new StringBuilder();
      bool firstPrimaryKeyColumn = true;
      foreach (DbSyncColumnDescription description in primaryKey)
      {
        if (!firstPrimaryKeyColumn)
          condition.Append(" AND ");
        condition.Append(string.Format("{1}.{0} = {2}.{0}", GetColumnName(description), trackingTableName, tableName));

        firstPrimaryKeyColumn = false;
      }

      StringBuilder sb = new StringBuilder();

      sb.Append(string.Format("UPDATE {0} SET  ", trackingTableName));

      bool firstUpdatingColumn = true;
      foreach (DbSyncColumnDescription description in filterColumns)
      {
        // Filter columns that are also in the primary key, as judged by
        // TrakingTableColumnComparer, get no assignment.
        if (!primaryKey.Contains(description, new TrakingTableColumnComparer()))
        {
          if (!firstUpdatingColumn)
            sb.Append(", ");
          sb.Append(string.Format("{0} = ( SELECT {1}.{0} FROM {1} WHERE {2} )", GetColumnName(description), tableName, condition));

          firstUpdatingColumn = false;
        }
      }

      return sb.ToString();

    }

    /// <summary>
    /// A SyncObjectType value is named through its own enum, and any other value through
    /// SQLiteSyncObjectType. The template with that name then receives the parameter object's
    /// values through Inject.
    /// </summary>
    public string GenerateFromTemplate(object objectType, object parameters)
    {
      string typeName = objectType is SyncObjectType ? Enum.GetName(typeof(SyncObjectType), objectType) : Enum.GetName(typeof(SQLiteSyncObjectType), objectType);

      return GetTemplate(typeName).Inject(parameters);
    }

    public TableTemplateParameters CreateProcedureParameters(SyncProviderAdapterConfiguration configuration)
    {
      // Short aliases name the base table and tracking table inside the templates' join and
      // condition fragments.
      string tableAlias = "m";
      string trackingTableAlias = "t";

      // Columns come from the table schema, not from configuration.Columns.
      List<DbSyncColumnDescription> columns = GetTableColumns(configuration.TableName);
      string filterClause = configuration.FilterClause;

      IEnumerable<DbSyncColumnDescription> pkColumns = columns.Where(c => c.IsPrimaryKey);

      TableTemplateParameters parameters = new TableTemplateParameters();
      parameters.Table = configuration.TableName;
      parameters.TrackingTable = configuration.TrackingTableName;
      parameters.TrackingTableNameShort = configuration.TrackingTableNameShort;
      parameters.TableAlias = tableAlias;
      parameters.TrackingTableAlias = trackingTableAlias;

      // The templates splice in several lists. Column lists for non-key and key columns are joined
      // with a newline. Insert column and parameter lists follow table order. Column-to-parameter
      // equality lists feed SET clauses and key conditions, joined by commas or AND.
      parameters.TableNonPkColumnsList = GetColumnsList(tableAlias, columns.Where(c => !c.IsPrimaryKey), ",\n    ", false);
      parameters.TableNonPkColumnsListCount = columns.Where(c => !c.IsPrimaryKey).Count();
      parameters.TrackingTablePkColumnsList = GetColumnsList(trackingTableAlias, pkColumns, ",\n    ", false);
      parameters.TrackingTablePkColumnsListCount = pkColumns.Count();
      parameters.TableInsertColumns = ConvertColumnsList(columns, GetColumnName, ", ");
      parameters.TableInsertParameters = ConvertColumnsList(columns, GetParameterNameFromColumn, ", ");
      parameters.InsertPrimaryKeyColumns = ConvertColumnsList(pkColumns, GetColumnName, ",\n      ");
      parameters.InsertPrimaryKeyParameters = ConvertColumnsList(pkColumns, GetParameterNameFromColumn, ",\n      ");
      parameters.TableUpdateColumns = GetColumnEqualParametersList(string.Empty, columns.Except(pkColumns), ", ");
      parameters.TrackingTablePrimaryKeyCondition = GetColumnEqualParametersList(trackingTableAlias, pkColumns, " AND ");
      parameters.TrackingTablePrimaryKeyConditionWithoutAlias = GetColumnEqualParametersList(string.Empty, pkColumns, " AND ");
      parameters.JoinCondition = GetJoinCoindition(tableAlias, parameters.TrackingTableAlias, pkColumns);
      parameters.FilterCondition = GetFilterCondition(filterClause, configuration.FilterColumns, configuration.FilterParameters, trackingTableAlias);
      // Current UTC time as .NET ticks. Subtracting the Julian day of the Unix epoch gives days
      // since that epoch, and multiplying by 86400 gives seconds. Adding 62135596800 moves the
      // origin to the start of the .NET calendar, and multiplying by 10000000 gives 100-nanosecond
      // ticks, the unit of DateTime.Ticks.
      parameters.GetNewTimestamp = "CAST((((JulianDay('now', 'utc') - 2440587.5)*86400.0) + 62135596800) * 10000000 AS BIGINT)";

      return parameters;
    }

    /// <summary>
    /// Name comparisons are case-insensitive under the invariant culture.
    /// </summary>
    public override IEqualityComparer<string> StringComparator()
    {
      return StringComparer.Create(CultureInfo.InvariantCulture, true);
    }

    /// <summary>
    /// Same tick formula as GetNewTimestamp, padded with spaces for splicing into SQL.
    /// </summary>
    protected override string LocalCreatePeerTimestamp
    {
      get { return " CAST((((JulianDay('now', 'utc') - 2440587.5)*86400.0) + 62135596800) * 10000000 AS BIGINT)  "; }
    }

    protected override void FillColumn(DbSyncColumnDescription column, DataRow columnDesc, string tableName)
    {
      base.FillColumn(column, columnDesc, tableName);
    }

    /// <summary>
    /// Lists the quoted key columns by reading the Columns schema for the table and keeping the
    /// rows whose PrimaryKey flag is true. EndConnection sits in finally, so it runs even when the
    /// schema call throws.
    /// </summary>
    protected override List<string> GetPrimaryKeys(string tableName)
    {
      BeginConnection();
      try
      {
        List<string> primaryKeys = new List<string>();
        DataTable columns = DbConnection.GetSchema("Columns", GetTableColumnsConstraints(tableName));
        foreach (DataRow column in columns.Rows)
        {
          if ((bool)column["PrimaryKey"])
            primaryKeys.Add(GetColumnName(column));
        }

        return primaryKeys;
      }
      finally
      {
        EndConnection();
      }

    }

    /// <summary>
    /// Parameters use SQLite's colon prefix with the unquoted name, so Price becomes :Price.
    /// </summary>
    protected override string GetParameterNameFromColumn(DbSyncColumnDescription column)
    {
      return string.Format(":{0}", column.UnquotedName);
    }

    protected override string[] GetTableColumnsConstraints(string name)
    {
      string tableName;
      string schemaName;
      ParseObjectName(name, out schemaName, out tableName);

      // The Columns restriction order is schema, table, column; null leaves the column
      // unrestricted.
      return new string[] { schemaName, tableName, null };
    }

    protected override string[] GetTriggerContstraints(string name)
    {
      string triggerName;
      string schemaName;
      ParseObjectName(name, out schemaName, out triggerName);

      // In the trigger restrictions the trigger's name comes third, after its table, which is
      // left unrestricted.
      return new string[] { schemaName, null, triggerName };
    }

    protected override string GetColumnTypeDefinition(DbSyncColumnDescription column)
    {
      // nullability already starts with a space, so the result has two spaces before it, as in
      // INTEGER  NOT NULL without a size or VARCHAR(50)  NULL with one.
      string nullability = column.IsNullable ? " NULL" : " NOT NULL";

      if (string.IsNullOrEmpty(column.Size))
        return string.Format("{0} {1}", column.Type, nullability);
      return string.Format("{0}({1}) {2}", column.Type, column.Size, nullability);
    }

    public override TableTemplateParameters CreateTableTemplateParameters(string tableName, string trackingTableName, string trackingTableNameShort, IEnumerable<DbSyncColumnDescription> columns, IEnumerable<DbSyncColumnDescription> filterColumns, IEnumerable<DbParameter> filterParameters, string filterClause)
    {
      TableTemplateParameters parameters = base.CreateTableTemplateParameters(tableName, trackingTableName, trackingTableNameShort, columns, filterColumns, filterParameters, filterClause);
      // Keeps the base values but replaces the timestamp expression with the SQLite tick formula.
      parameters.GetNewTimestamp = "CAST((((JulianDay('now', 'utc') - 2440587.5)*86400.0) + 62135596800) * 10000000 AS BIGINT)";
      return parameters;
    }

    protected override string GetColumnName(DbSyncColumnDescription column)
    {
      // Wraps the unquoted name in the Quote string, so Price becomes "Price".
      return string.Format("{1}{0}{1}", column.UnquotedName, Quote);
    }
  }
}
