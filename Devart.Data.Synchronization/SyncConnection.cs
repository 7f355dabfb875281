/*
 * Names, checks, creates and drops a scope's database objects and keeps scope records for one SQL
 * dialect, which subclasses supply through Quote, DefaultSchema, parameter creation and column
 * definitions. SetTable picks the table that GetName and GetFullName derive object names from and
 * whose TableTemplateParameters fill the SQL templates. CreateTableTemplateParameters builds those
 * values from columns that GetTableColumns reads. Every database call goes through BeginConnection
 * and EndConnection, a nesting counter that opens the connection only if it was closed and closes
 * it when the outermost call ends. Scope configuration is stored as XML in the config table and
 * linked from the scope info table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Microsoft.Synchronization.Data;

namespace Devart.Data.Synchronization
{
  /// <summary>
  /// A database connection seen through one SQL dialect. It names a scope's objects from the
  /// object prefix and schema, reads tables' columns and keys through the connection's schema
  /// collections, creates objects from the dialect's SQL templates and keeps the scopes'
  /// configuration in the store tables.
  /// </summary>
  public abstract class SyncConnection
  {
    /// <summary>
    /// Built once and shared by all instances; it turns the list of adapter configurations into the
    /// XML kept in config_data and back.
    /// </summary>
    private static readonly XmlSerializer configurationSerializer = new XmlSerializer(typeof(List<SyncProviderAdapterConfiguration>));
    /// <summary>
    /// Number of BeginConnection calls not yet matched by EndConnection; only the outermost pair
    /// opens and closes.
    /// </summary>
    private int connectionDepth;
    /// <summary>
    /// True only while the connection is open because BeginConnection opened it; a connection the
    /// caller opened is not closed by EndConnection.
    /// </summary>
    private bool openedHere;
    /// <summary>
    /// The current table as given to SetTable, possibly schema-qualified and quoted. GetName's
    /// default case and GetFullName(Table) parse it, so it must be set before naming a table's
    /// objects.
    /// </summary>
    private string tableName;

    protected SyncConnection(DbConnection dbConnection)
    {
      DbConnection = dbConnection;
    }

    public DbConnection DbConnection { get; private set; }

    /// <summary>The transaction the connection's commands run in, or null.</summary>
    public DbTransaction Transaction { get; set; }

    /// <summary>
    /// The prefix goes on every GetName result except the table itself; the schema is put before
    /// those names by GetFullName when it is not empty.
    /// </summary>
    public string ObjectPrefix { get; set; }
    public string ObjectSchema { get; set; }

    /// <summary>The template parameters of the table set by SetTable.</summary>
    public TableTemplateParameters TableParameters { get; private set; }

    /// <summary>
    /// Used both as the text put around names and, split into characters, as what ParseObjectName
    /// and GetFullName trim from name parts.
    /// </summary>
    public abstract string Quote { get; }
    /// <summary>
    /// The schema that ParseObjectName gives a name without a schema part, and so the schema in
    /// schema-collection restrictions for such names.
    /// </summary>
    public abstract string DefaultSchema { get; set; }
    public abstract DbParameter CreateParameter();
    /// <summary>
    /// SQL expression for a new database timestamp; NewTimestamp and the GetNewTimestamp template
    /// parameter pass it on.
    /// </summary>
    protected abstract string LocalCreatePeerTimestamp { get; }

    /// <summary>The SQL expression that gives a new timestamp of the database.</summary>
    internal string NewTimestamp
    {
      get { return LocalCreatePeerTimestamp; }
    }

    public abstract string PopulateTrackingTableNewFilterColumns(string tableName, string trackingTableName,
      IEnumerable<DbSyncColumnDescription> primaryKey, IEnumerable<DbSyncColumnDescription> filterColumns);

    protected abstract string GetColumnTypeDefinition(DbSyncColumnDescription column);
    protected abstract string GetColumnName(DbSyncColumnDescription column);

    /// <summary>The database's name in messages.</summary>
    public virtual string DisplayDatabaseName
    {
      get { return DbConnection.Database; }
    }

    /// <summary>
    /// GetName cuts its names to this many characters after adding the prefix.
    /// </summary>
    protected virtual int MaxNameLength
    {
      get { return 128; }
    }

    /// <summary>
    /// Matches column names against primary key names in GetTableColumns. It is ordinal by default,
    /// so matching is case-sensitive unless a dialect overrides it.
    /// </summary>
    public virtual IEqualityComparer<string> StringComparator()
    {
      return StringComparer.Ordinal;
    }

    /// <summary>
    /// Puts the GUID's default hyphenated form in single quotes as a SQL literal.
    /// </summary>
    public virtual string EscapeGuid(Guid guid)
    {
      return string.Format("'{0}'", guid);
    }

    #region connection and commands

    /// <summary>
    /// Increments the depth on every call, but only the first call (depth 0 to 1) opens the
    /// connection, and only if it was closed. Example: GetTableColumns calls this and then
    /// GetPrimaryKeys calls it again; the depth goes 0, 1, 2 and the connection is opened at most
    /// once.
    /// </summary>
    protected internal void BeginConnection()
    {
      if (connectionDepth++ == 0 && DbConnection.State != ConnectionState.Open)
      {
        DbConnection.Open();
        openedHere = true;
      }
    }

    /// <summary>
    /// Must pair with each BeginConnection, as the try/finally blocks here do. The connection
    /// closes when the depth returns to 0 and this class opened it.
    /// </summary>
    protected internal void EndConnection()
    {
      if (--connectionDepth == 0 && openedHere)
      {
        openedHere = false;
        DbConnection.Close();
      }
    }

    /// <summary>A command on the connection and its transaction; each property of the object becomes a parameter.</summary>
    public DbCommand CreateCommand(string commandText, object parameters)
    {
      DbCommand command = DbConnection.CreateCommand();
      command.CommandText = commandText;
      // Commands join the transaction in Transaction; when it is null they run outside one.
      command.Transaction = Transaction;
      foreach (KeyValuePair<string, object> value in Extensions.ExtHelper.Properties(parameters))
      {
        DbParameter parameter = CreateParameter();
        parameter.ParameterName = value.Key;
        // A null property value is sent as DBNull.Value so it reaches the database as SQL NULL. A
        // null parameters object adds no parameters.
        parameter.Value = value.Value ?? DBNull.Value;
        command.Parameters.Add(parameter);
      }
      return command;
    }

    public void ExecuteCommand(string commandText, object parameters = null)
    {
      // Opens the connection for this call if needed and closes it afterwards unless an outer
      // BeginConnection holds it. The command is disposed even when it throws.
      BeginConnection();
      try
      {
        using (DbCommand command = CreateCommand(commandText, parameters))
          command.ExecuteNonQuery();
      }
      finally
      {
        EndConnection();
      }
    }

    /// <summary>
    /// Reads only the first column of every row, in reader order; an empty result gives an empty
    /// list.
    /// </summary>
    private List<object> Query(string commandText, object parameters)
    {
      BeginConnection();
      try
      {
        List<object> values = new List<object>();
        using (DbCommand command = CreateCommand(commandText, parameters))
        using (DbDataReader reader = command.ExecuteReader())
          while (reader.Read())
            values.Add(reader.GetValue(0));
        return values;
      }
      finally
      {
        EndConnection();
      }
    }

    /// <summary>Hands a procedure command the parameters its procedure declares.</summary>
    protected virtual void DeriveParameters(IDbCommand command)
    {
      // Unless a subclass overrides this, deriving procedure parameters throws
      // NotSupportedException, which reaches DbSyncProviderBase.CreateProcedureCommand.
      throw new NotSupportedException(string.Format("{0} has no stored procedures.", GetType().Name));
    }

    /// <summary>
    /// Internal entry point for DbSyncProviderBase, since DeriveParameters is protected.
    /// </summary>
    internal void DeriveProcedureParameters(IDbCommand command)
    {
      DeriveParameters(command);
    }

    #endregion

    #region names

    /// <summary>Makes the named table the one whose objects GetName and GetFullName name.</summary>
    public void SetTable(string name, TableTemplateParameters parameters)
    {
      // TableParameters may be null, as DbSyncProviderBase.ConfigurateAdapter passes; templates
      // filled then keep their table placeholders.
      tableName = name;
      TableParameters = parameters;
    }

    /// <summary>Splits "schema.object" and removes the quotes; without a schema part the schema is DefaultSchema.</summary>
    protected void ParseObjectName(string name, out string schema, out string objectName)
    {
      // Each part is trimmed of spaces and of every character in Quote. Example with Quote ":
      // "dbo"."Orders" gives schema dbo and object Orders; Orders alone gives DefaultSchema and
      // Orders; for a.b.c only the last two parts are used.
      string[] parts = name.Split('.').Select(part => part.Trim().Trim(Quote.ToCharArray())).ToArray();
      objectName = parts[parts.Length - 1];
      schema = parts.Length > 1 ? parts[parts.Length - 2] : DefaultSchema;
    }

    /// <summary>The unquoted name of an object of the scope, or of the current table's object.</summary>
    public string GetName(SyncObjectType objectType)
    {
      string name;
      switch (objectType)
      {
        case SyncObjectType.ScopeInfoTable:
        case SyncObjectType.ScopeTable:
          name = "scope_info";
          break;
        case SyncObjectType.ScopeConfigTable:
          name = "scope_config";
          break;
        case SyncObjectType.SchemaInfoTable:
          name = "schema_info";
          break;
        case SyncObjectType.ScopeTemplatesTable:
          name = "scope_templates";
          break;
        case SyncObjectType.ScopeParametersTable:
          name = "scope_parameters";
          break;
        case SyncObjectType.AnchorSave:
          name = "anchor_save";
          break;
        case SyncObjectType.Timestamp:
          // Not "timestamp": an unqualified call of that name would reach MySQL's built-in TIMESTAMP().
          name = "sync_timestamp";
          break;
        // Any other type is an object of the current table: the table part of tableName plus a
        // suffix. Example: table dbo.Orders with prefix x_ gives x_Orders_tracking for
        // TrackingTable and x_Orders_insert for Insert, the enum name in lower case.
        default:
          string schema, table;
          ParseObjectName(tableName, out schema, out table);
          // The table itself returns early, so it gets neither the prefix nor the length limit.
          if (objectType == SyncObjectType.Table)
            return table;
          name = table + (objectType == SyncObjectType.TrackingTable ? "_tracking" : "_" + objectType.ToString().ToLowerInvariant());
          break;
      }
      // The prefix is added before the cut: with a limit of 128, a prefixed name of 130 characters
      // loses its last two characters.
      name = ObjectPrefix + name;
      return name.Length > MaxNameLength ? name.Substring(0, MaxNameLength) : name;
    }

    /// <summary>The quoted name, qualified with the object schema when one is set (the table keeps its own schema).</summary>
    public string GetFullName(SyncObjectType objectType)
    {
      // The table keeps the schema written in its own name and ignores ObjectSchema. Each
      // dot-separated part is re-quoted, so with Quote " both dbo.Orders and "dbo"."Orders" give
      // "dbo"."Orders".
      if (objectType == SyncObjectType.Table)
        return string.Join(".", tableName.Split('.').Select(part => Quote + part.Trim().Trim(Quote.ToCharArray()) + Quote));
      return GetFullName(GetName(objectType));
    }

    /// <summary>
    /// Example: ObjectSchema sync and name x_Orders_insert give "sync"."x_Orders_insert" with Quote
    /// "; without a schema only "x_Orders_insert".
    /// </summary>
    private string GetFullName(string name)
    {
      return (string.IsNullOrEmpty(ObjectSchema) ? string.Empty : Quote + ObjectSchema + Quote + ".") + Quote + name + Quote;
    }

    #endregion

    #region objects

    public string GetTemplate(string name)
    {
      // The template is a manifest resource named after the object type plus .sql, looked up in
      // the assembly that declares the concrete dialect class, so each dialect carries its own
      // templates. A missing resource throws InvalidOperationException.
      using (Stream stream = GetType().Assembly.GetManifestResourceStream(name + ".sql"))
      {
        if (stream == null)
          throw new InvalidOperationException(string.Format("{0} has no SQL template {1}.", GetType().Name, name));
        using (StreamReader reader = new StreamReader(stream))
          return reader.ReadToEnd();
      }
    }

    public void CreateObject(SyncObjectType objectType)
    {
      // Names the object from the current table through GetFullName, so SetTable must come first
      // for a table's objects.
      CreateObject(objectType, GetFullName(objectType), TableParameters);
    }

    /// <summary>
    /// Runs the object's template, filled from the parameters, then from the current table's
    /// template parameters, and {ObjectName} with the object's name.
    /// </summary>
    public virtual void CreateObject(SyncObjectType objectType, string objectName, object parameters)
    {
      // Order matters because Inject leaves unknown placeholders: a {Name} that parameters
      // supplies wins over the same name in TableParameters, and {ObjectName} is filled last. If
      // both objects are null, only {ObjectName} is replaced.
      string commandText = Extensions.ExtHelper.Inject(GetTemplate(objectType.ToString()), parameters);
      ExecuteCommand(Extensions.ExtHelper.Inject(Extensions.ExtHelper.Inject(commandText, TableParameters), new { ObjectName = objectName }));
    }

    /// <summary>The schema collection that lists objects of the type.</summary>
    private static string GetCollection(SyncObjectType objectType)
    {
      // Relies on the declaration order of SyncObjectType: Timestamp is a function, values from
      // InsertTrigger to DeleteTrigger are triggers, other values at or after SelectIncremental
      // are procedures, and the rest are tables.
      if (objectType == SyncObjectType.Timestamp)
        return "Functions";
      if (objectType >= SyncObjectType.InsertTrigger && objectType <= SyncObjectType.DeleteTrigger)
        return "Triggers";
      return objectType >= SyncObjectType.SelectIncremental ? "Procedures" : "Tables";
    }

    private bool Exists(string collection, string[] restrictions)
    {
      BeginConnection();
      try
      {
        // An object exists when the schema collection returns at least one row for the
        // restrictions.
        return DbConnection.GetSchema(collection, restrictions).Rows.Count > 0;
      }
      finally
      {
        EndConnection();
      }
    }

    public virtual bool ProcedureExists(string name)
    {
      // The name is parsed for a schema; names from GetName carry none, so the lookup uses
      // DefaultSchema.
      return Exists("Procedures", GetProcedureConstraints(name));
    }

    public bool ObjectExists(SyncObjectType objectType)
    {
      // Uses the unqualified, prefixed name from GetName rather than the quoted full name, since
      // the restrictions take bare names.
      string name = GetName(objectType);
      switch (GetCollection(objectType))
      {
        case "Functions":
          return Exists("Functions", GetFunctionConstraints(name));
        case "Triggers":
          return Exists("Triggers", GetTriggerContstraints(name));
        case "Procedures":
          return ProcedureExists(name);
        default:
          return Exists("Tables", GetTableConstraints(name));
      }
    }

    /// <summary>Drops the object if it exists: "DROP TABLE", "DROP TRIGGER" or "DROP PROCEDURE", and functions through DropFunction.</summary>
    public void DropObject(SyncObjectType objectType)
    {
      // Missing objects are skipped, so dropping twice does nothing the second time.
      if (!ObjectExists(objectType))
        return;
      string collection = GetCollection(objectType);
      // The keyword is the collection name without its trailing s: Tables gives DROP TABLE,
      // Triggers DROP TRIGGER, Procedures DROP PROCEDURE. Functions go to DropFunction, which
      // throws NotSupportedException unless a subclass overrides it.
      if (collection == "Functions")
        DropFunction(GetFullName(objectType));
      else
        ExecuteCommand(string.Format("DROP {0} {1}", collection.TrimEnd('s').ToUpperInvariant(), GetFullName(objectType)));
    }

    public void DropProcedure(string name)
    {
      // Checks the name as given, but drops it qualified with ObjectSchema.
      if (ProcedureExists(name))
        ExecuteCommand("DROP PROCEDURE " + GetFullName(name));
    }

    public virtual void DropFunction(string functionName)
    {
      throw new NotSupportedException(string.Format("{0} has no functions.", GetType().Name));
    }

    public virtual void CreateStoreObjects()
    {
      // Each store table is created with whatever TableParameters holds; Inject ignores a null
      // object, so this works before any SetTable.
      CreateObject(SyncObjectType.ScopeInfoTable);
      CreateObject(SyncObjectType.ScopeConfigTable);
      CreateObject(SyncObjectType.SchemaInfoTable);
      CreateObject(SyncObjectType.ScopeTemplatesTable);
      CreateObject(SyncObjectType.ScopeParametersTable);
    }

    /// <summary>Creates the store objects unless the store exists; the tables' objects rely on them.</summary>
    internal void CreateMissingStoreObjects()
    {
      // Only the scope info table is checked; its presence is taken to mean the whole store
      // exists.
      if (!ObjectExists(SyncObjectType.ScopeInfoTable))
        CreateStoreObjects();
    }

    public virtual void DropStoreObjects()
    {
      // DropObject skips tables that are not there, so a partly created store is removed too.
      DropObject(SyncObjectType.ScopeInfoTable);
      DropObject(SyncObjectType.ScopeConfigTable);
      DropObject(SyncObjectType.SchemaInfoTable);
      DropObject(SyncObjectType.ScopeTemplatesTable);
      DropObject(SyncObjectType.ScopeParametersTable);
    }

    #endregion

    #region scope store

    public List<string> GetScopeNames()
    {
      // A missing store means no scopes rather than an error.
      if (!ObjectExists(SyncObjectType.ScopeInfoTable))
        return new List<string>();
      // Each sync_scope_name value is cast to string.
      return Query(string.Format("SELECT sync_scope_name FROM {0}", GetFullName(SyncObjectType.ScopeInfoTable)), null).Cast<string>().ToList();
    }

    public bool ScopeExists(string scopeName)
    {
      // List.Contains compares with the default string equality, so the match is exact and
      // case-sensitive.
      return GetScopeNames().Contains(scopeName);
    }

    /// <summary>Records the scope and the configuration of its tables.</summary>
    public void WriteScope(string scopeName, List<SyncProviderAdapterConfiguration> configurations)
    {
      StringWriter data = new StringWriter();
      configurationSerializer.Serialize(data, configurations);
      // The configuration row is written first under a new GUID id, then the scope row points to
      // it through scope_config_id with a new scope_id and scope_timestamp 0. Both statements run
      // in Transaction when it is set, so a caller's transaction covers the pair.
      string configId = Guid.NewGuid().ToString();
      ExecuteCommand(string.Format("INSERT INTO {0} (config_id, config_data) VALUES (@config_id, @config_data)", GetFullName(SyncObjectType.ScopeConfigTable)),
        new { config_id = configId, config_data = data.ToString() });
      ExecuteCommand(string.Format("INSERT INTO {0} (scope_id, sync_scope_name, scope_config_id, scope_timestamp) VALUES (@scope_id, @sync_scope_name, @config_id, 0)",
        GetFullName(SyncObjectType.ScopeInfoTable)), new { scope_id = Guid.NewGuid().ToString(), sync_scope_name = scopeName, config_id = configId });
    }

    public List<SyncProviderAdapterConfiguration> ReadScopeConfiguration(string scopeName)
    {
      // A missing store table and a scope without rows both lead to the same
      // InvalidOperationException; when several rows match, only the first is deserialized.
      List<object> data = ObjectExists(SyncObjectType.ScopeInfoTable) ? Query(string.Format(
        "SELECT c.config_data FROM {0} s JOIN {1} c ON c.config_id = s.scope_config_id WHERE s.sync_scope_name = @sync_scope_name",
        GetFullName(SyncObjectType.ScopeInfoTable), GetFullName(SyncObjectType.ScopeConfigTable)), new { sync_scope_name = scopeName }) : new List<object>();
      if (data.Count == 0)
        throw new InvalidOperationException(string.Format("The scope '{0}' is not provisioned in {1}.", scopeName, DisplayDatabaseName));
      return (List<SyncProviderAdapterConfiguration>)configurationSerializer.Deserialize(new StringReader((string)data[0]));
    }

    public void DeleteScope(string scopeName)
    {
      // Configuration rows are deleted first because their subquery finds them through the scope
      // rows, which the second statement deletes.
      ExecuteCommand(string.Format("DELETE FROM {0} WHERE config_id IN (SELECT scope_config_id FROM {1} WHERE sync_scope_name = @sync_scope_name)",
        GetFullName(SyncObjectType.ScopeConfigTable), GetFullName(SyncObjectType.ScopeInfoTable)), new { sync_scope_name = scopeName });
      ExecuteCommand(string.Format("DELETE FROM {0} WHERE sync_scope_name = @sync_scope_name", GetFullName(SyncObjectType.ScopeInfoTable)),
        new { sync_scope_name = scopeName });
    }

    #endregion

    #region columns

    /// <summary>The table's columns in their order, with their types and whether they are in the primary key.</summary>
    public List<DbSyncColumnDescription> GetTableColumns(string tableName)
    {
      // Holds the connection across both schema reads so it is opened at most once.
      BeginConnection();
      try
      {
        // Primary keys are read first so that each column can be flagged as it is built.
        List<string> primaryKeys = GetPrimaryKeys(tableName);
        List<DbSyncColumnDescription> columns = new List<DbSyncColumnDescription>();
        foreach (DataRow row in DbConnection.GetSchema("Columns", GetTableColumnsConstraints(tableName)).Rows)
        {
          DbSyncColumnDescription column = new DbSyncColumnDescription();
          FillColumn(column, row, tableName);
          column.IsPrimaryKey = primaryKeys.Contains(column.UnquotedName, StringComparator());
          columns.Add(column);
        }
        // An empty Columns result is taken to mean that the table does not exist.
        if (columns.Count == 0)
          throw new InvalidOperationException(string.Format("The table '{0}' does not exist in {1}.", tableName, DisplayDatabaseName));
        return columns;
      }
      finally
      {
        EndConnection();
      }
    }

    protected virtual void FillColumn(DbSyncColumnDescription column, DataRow columnDesc, string tableName)
    {
      string type;
      int length, precision, scale;
      bool nullable;
      GetDataType(columnDesc, out type, out length, out precision, out scale, out nullable);
      column.UnquotedName = GetColumnName(columnDesc);
      column.Type = type;
      // A length of 0, which GetDataType gives for a null CharacterMaximumLength, becomes an empty
      // Size: a column of length 50 gets "50", an int column "".
      column.Size = length > 0 ? length.ToString() : string.Empty;
      column.Precision = precision;
      column.Scale = scale;
      column.IsNullable = nullable;
    }

    /// <summary>
    /// Reads the TypeName, CharacterMaximumLength, Precision, Scale and Nullable fields of a
    /// Columns row, with null numbers read as 0; a provider with other field names needs an
    /// override.
    /// </summary>
    protected virtual void GetDataType(DataRow columnDesc, out string type, out int length, out int precision, out int scale, out bool nullable)
    {
      type = (string)columnDesc["TypeName"];
      length = columnDesc.IsNull("CharacterMaximumLength") ? 0 : Convert.ToInt32(columnDesc["CharacterMaximumLength"]);
      precision = columnDesc.IsNull("Precision") ? 0 : Convert.ToInt32(columnDesc["Precision"]);
      scale = columnDesc.IsNull("Scale") ? 0 : Convert.ToInt32(columnDesc["Scale"]);
      nullable = Convert.ToBoolean(columnDesc["Nullable"]);
    }

    /// <summary>
    /// Also used for PrimaryKeys rows, so both collections need a Name field unless this is
    /// overridden.
    /// </summary>
    protected virtual string GetColumnName(DataRow columnDesc)
    {
      return (string)columnDesc["Name"];
    }

    protected virtual List<string> GetPrimaryKeys(string tableName)
    {
      BeginConnection();
      try
      {
        return DbConnection.GetSchema("PrimaryKeys", GetPrimaryKeysConstraints(tableName)).Rows.Cast<DataRow>().Select(GetColumnName).ToList();
      }
      finally
      {
        EndConnection();
      }
    }

    /// <summary>The restrictions for an object of the schema collections, schema first.</summary>
    private string[] GetObjectConstraints(string name)
    {
      // Example: dbo.Orders gives { dbo, Orders } and Orders gives { DefaultSchema, Orders }. The
      // position each restriction takes depends on the provider's schema collection, which is why
      // each collection's method below is virtual.
      string schema, objectName;
      ParseObjectName(name, out schema, out objectName);
      return new[] { schema, objectName };
    }

    protected virtual string[] GetTableColumnsConstraints(string name) { return GetObjectConstraints(name); }
    protected virtual string[] GetPrimaryKeysConstraints(string tableName) { return GetObjectConstraints(tableName); }
    protected virtual string[] GetTableConstraints(string name) { return GetObjectConstraints(name); }
    protected virtual string[] GetTriggerContstraints(string name) { return GetObjectConstraints(name); }
    protected virtual string[] GetProcedureConstraints(string name) { return GetObjectConstraints(name); }
    protected virtual string[] GetFunctionConstraints(string name) { return GetObjectConstraints(name); }

    #endregion

    #region template parameters

    /// <summary>Stored procedures declare a column's parameter as "p_" and the column's name.</summary>
    protected virtual string GetParameterNameFromColumn(DbSyncColumnDescription column)
    {
      // Example: column id gives p_id, the name used in every parameter list built below.
      return "p_" + column.UnquotedName;
    }

    /// <summary>
    /// Type text for procedure parameters; by default the plain type name without size.
    /// </summary>
    protected virtual string GetColumnTypeParameterDefinition(DbSyncColumnDescription column)
    {
      return column.Type;
    }

    protected virtual string GetFilterParameterDefinition(DbParameter filterParameter)
    {
      // The parameter name and its DbType enum name, e.g. region Int32.
      return string.Format("{0} {1}", filterParameter.ParameterName, filterParameter.DbType);
    }

    /// <summary>The columns, each prefixed with the alias when one is given; separatorAtEnd also ends a non-empty list with the separator.</summary>
    protected string GetColumnsList(string alias, IEnumerable<DbSyncColumnDescription> columns, string separator, bool separatorAtEnd)
    {
      // Example with alias m, columns named id and name, separator ", " and separatorAtEnd: "m.id,
      // m.name, ". No columns give an empty string, without a separator.
      string list = ConvertColumnsList(columns, column => (string.IsNullOrEmpty(alias) ? string.Empty : alias + ".") + GetColumnName(column), separator);
      return separatorAtEnd && list.Length > 0 ? list + separator : list;
    }

    protected string ConvertColumnsList(IEnumerable<DbSyncColumnDescription> columns, Func<DbSyncColumnDescription, string> convert, string separator)
    {
      return string.Join(separator, columns.Select(convert));
    }

    /// <summary>"column = parameter" for each column, such as t."id" = :id.</summary>
    protected string GetColumnEqualParametersList(string alias, IEnumerable<DbSyncColumnDescription> columns, string separator)
    {
      // Each column goes through GetColumnsList alone, so it gets the alias but no separator.
      // Example with alias t and key columns named id and ver joined by " AND ": t.id = p_id AND
      // t.ver = p_ver.
      return ConvertColumnsList(columns, column => GetColumnsList(alias, new[] { column }, string.Empty, false) + " = " + GetParameterNameFromColumn(column), separator);
    }

    protected string GetJoinCoindition(string tableAlias, string trackingTableAlias, IEnumerable<DbSyncColumnDescription> primaryKey)
    {
      // Example: m.id = t.id AND m.ver = t.ver for a two-column key; an empty key gives an empty
      // string.
      return ConvertColumnsList(primaryKey, column => string.Format("{0}.{2} = {1}.{2}", tableAlias, trackingTableAlias, GetColumnName(column)), " AND ");
    }

    /// <summary>" AND (clause)" with [side] standing for the tracking table's alias, or nothing without a clause.</summary>
    protected string GetFilterCondition(string filterClause, IEnumerable<DbSyncColumnDescription> filterColumns, IEnumerable<DbParameter> filterParameters, string trackingTableAlias)
    {
      // Example: the clause [side].region = 1 with alias t gives " AND (t.region = 1)".
      return string.IsNullOrEmpty(filterClause) ? string.Empty : " AND (" + filterClause.Replace("[side]", trackingTableAlias) + ")";
    }

    public virtual TableTemplateParameters CreateTableTemplateParameters(string tableName, string trackingTableName, string trackingTableNameShort,
      IEnumerable<DbSyncColumnDescription> columns, IEnumerable<DbSyncColumnDescription> filterColumns, IEnumerable<DbParameter> filterParameters, string filterClause)
    {
      // Fixed aliases m for the table and t for the tracking table, exposed as TableAlias and
      // TrackingTableAlias so templates can use the same ones as the lists built here.
      const string tableAlias = "m", trackingTableAlias = "t";
      // Key and other columns keep the order of columns. Example: id (key), name and price give
      // TablePkColumnsList m.id and TableNonPkColumnsList m.name, m.price with a count of 2.
      List<DbSyncColumnDescription> all = columns.ToList();
      List<DbSyncColumnDescription> primaryKey = all.Where(c => c.IsPrimaryKey).ToList();
      List<DbSyncColumnDescription> others = all.Where(c => !c.IsPrimaryKey).ToList();
      // Each property fills the {Property} placeholder of the same name when CreateObject injects
      // these parameters. NewPrimaryKeyCondition and OldPrimaryKeyCondition compare with a
      // trigger's NEW and OLD row, e.g. id = NEW.id. FilterParametersDefinition puts ", " before
      // each filter parameter so it can follow ProcedureParameters, and it is empty without filter
      // parameters.
      return new TableTemplateParameters
      {
        Table = tableName,
        TrackingTable = trackingTableName,
        TrackingTableNameShort = trackingTableNameShort,
        TableAlias = tableAlias,
        TrackingTableAlias = trackingTableAlias,
        TableNonPkColumnsList = GetColumnsList(tableAlias, others, ", ", false),
        TableNonPkColumnsListCount = others.Count,
        TablePkColumnsList = GetColumnsList(tableAlias, primaryKey, ", ", false),
        TrackingTablePkColumnsList = GetColumnsList(trackingTableAlias, primaryKey, ", ", false),
        TrackingTablePkColumnsListCount = primaryKey.Count,
        TrackingTablePkColumnsDefinition = ConvertColumnsList(primaryKey, c => GetColumnName(c) + " " + GetColumnTypeDefinition(c), ", "),
        TableInsertColumns = ConvertColumnsList(all, GetColumnName, ", "),
        TableInsertParameters = ConvertColumnsList(all, GetParameterNameFromColumn, ", "),
        InsertPrimaryKeyColumns = ConvertColumnsList(primaryKey, GetColumnName, ", "),
        InsertPrimaryKeyParameters = ConvertColumnsList(primaryKey, GetParameterNameFromColumn, ", "),
        TableUpdateColumns = GetColumnEqualParametersList(string.Empty, others, ", "),
        TrackingTablePrimaryKeyCondition = GetColumnEqualParametersList(trackingTableAlias, primaryKey, " AND "),
        TrackingTablePrimaryKeyConditionWithoutAlias = GetColumnEqualParametersList(string.Empty, primaryKey, " AND "),
        JoinCondition = GetJoinCoindition(tableAlias, trackingTableAlias, primaryKey),
        FilterCondition = GetFilterCondition(filterClause, filterColumns, filterParameters, trackingTableAlias),
        GetNewTimestamp = LocalCreatePeerTimestamp,
        NewPrimaryKeyValues = GetColumnsList("NEW", primaryKey, ", ", false),
        NewPrimaryKeyCondition = ConvertColumnsList(primaryKey, c => GetColumnName(c) + " = NEW." + GetColumnName(c), " AND "),
        OldPrimaryKeyCondition = ConvertColumnsList(primaryKey, c => GetColumnName(c) + " = OLD." + GetColumnName(c), " AND "),
        ProcedureParameters = ConvertColumnsList(all, c => GetParameterNameFromColumn(c) + " " + GetColumnTypeParameterDefinition(c), ", "),
        ProcedurePrimaryKeyParameters = ConvertColumnsList(primaryKey, c => GetParameterNameFromColumn(c) + " " + GetColumnTypeParameterDefinition(c), ", "),
        FilterParametersDefinition = string.Concat(filterParameters.Select(p => ", " + GetFilterParameterDefinition(p)))
      };
    }

    #endregion
  }
}
