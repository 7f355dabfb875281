/*
 * Tests the analysis-services pieces in three ways. Query designers created from
 * assembly-qualified type names must report their provider's invariant name. SQLiteSchema must map
 * the schema collections of a small database built by Schema(). It must also refuse calls that
 * have no connection or too few restrictions. Each Schema() call opens a new in-memory database,
 * so no test sees another's tables.
 */
using System;
using System.Data;
using System.Linq;
using Devart.Common.AnalysisServices;
using Devart.Data.SQLite;
using Devart.Data.SQLite.AnalysisServices;
using Xunit;

namespace Tests
{
	public class AnalysisTests
	{
		[Theory]
		[InlineData("Devart.Data.MySql.AnalysisServices.MySqlQueryDesigner, Devart.Data.MySql.AnalysisServices", "Devart.Data.MySql")]
		[InlineData("Devart.Data.SQLite.AnalysisServices.SQLiteQueryDesigner, Devart.Data.SQLite.AnalysisServices", "Devart.Data.SQLite")]
		public void QueryDesignersAreBoundToTheirProviders(string typeName, string provider)
		{
			// Type.GetType with throwOnError true makes a missing assembly fail the test at once.
			// The extra true lets Activator use a non-public parameterless constructor.
			DbQueryDesigner designer = (DbQueryDesigner)Activator.CreateInstance(Type.GetType(typeName, true), true);
			Assert.Equal(provider, designer.ProviderInvariantName);
		}

		private static SQLiteSchema Schema()
		{
			// An in-memory SQLite database lasts only while this connection stays open. The
			// connection is therefore left open and handed to the schema object rather than
			// disposed.
			SQLiteConnection connection = new SQLiteConnection("Data Source=:memory:");
			connection.Open();
			// The script gives every asserted collection at least one row: an inline primary key,
			// a unique index, a table-level primary key with a foreign key, and a view.
			Db.Execute(connection, "CREATE TABLE dept (id INTEGER PRIMARY KEY, code VARCHAR(8) NOT NULL);" +
				"CREATE UNIQUE INDEX ux_dept_code ON dept (code);" +
				"CREATE TABLE emp (id INTEGER, dept_id INTEGER REFERENCES dept (id), salary DECIMAL(10,2), PRIMARY KEY (id));" +
				"CREATE VIEW rich AS SELECT * FROM emp WHERE salary > 1000");
			return new SQLiteSchema { DbConnection = connection };
		}

		private static string[] Column(DataTable table, string name)
		{
			// Convert.ToString turns each cell into text, so numeric cells such as Ordinal compare
			// as "1", "2", "3" and DBNull becomes an empty string.
			return table.Rows.Cast<DataRow>().Select(row => Convert.ToString(row[name])).ToArray();
		}

		[Fact]
		public void SchemaMapsTheCollectionsOfARealDatabase()
		{
			SQLiteSchema schema = Schema();
			DataTable tables = schema.GetSchema("Tables");
			// Views come back in the Tables collection too, with TableType telling them apart. The
			// asserted order means the collection's row order matters.
			Assert.Equal(new[] { "dept", "emp", "rich" }, Column(tables, "TableName"));
			Assert.Equal(new[] { "TABLE", "TABLE", "VIEW" }, Column(tables, "TableType"));

			// The restrictions are schema, table and column, and null leaves a position
			// unrestricted. "main" is SQLite's name for the primary database.
			DataTable columns = schema.GetSchema("Columns", new[] { "main", "emp", null });
			Assert.Equal(new[] { "id", "dept_id", "salary" }, Column(columns, "ColumnName"));
			Assert.Equal(new[] { "1", "2", "3" }, Column(columns, "Ordinal"));
			// NativeDataType drops the size, so DECIMAL(10,2) gives DECIMAL. The size of
			// VARCHAR(8) shows up separately as DataSize "8".
			Assert.Equal(new[] { "INTEGER", "INTEGER", "DECIMAL" }, Column(columns, "NativeDataType"));
			Assert.Equal("8", Column(schema.GetSchema("Columns", new[] { null, "dept", "code" }), "DataSize").Single());

			// Contains rather than Equal lets other unique keys of dept appear alongside the named
			// index.
			Assert.Contains("ux_dept_code", Column(schema.GetSchema("UniqueKeys", new[] { "main", "dept", null }), "Name"));
			DataTable keyColumns = schema.GetSchema("UniqueKeyColumns", new[] { "main", "dept", "ux_dept_code" });
			Assert.Equal("code", Column(keyColumns, "ColumnName").Single());
			Assert.Equal("main", Column(keyColumns, "SchemaName").Single());

			// The schema has exactly one foreign key, emp.dept_id to dept.id. Its generated
			// ForeignKeyName is read back and used as the third restriction for ForeignKeyColumns.
			DataRow foreignKey = schema.GetSchema("ForeignKeys").Rows.Cast<DataRow>().Single();
			Assert.Equal(new object[] { "main", "emp", "dept", "id" }, new[] { foreignKey["SchemaName"], foreignKey["TableName"], foreignKey["ReferencedTableName"], foreignKey["ReferencedColumnName"] });
			// dept declares no foreign keys, so restricting ForeignKeyColumns to dept must give an
			// empty table.
			DataRow foreignKeyColumn = schema.GetSchema("ForeignKeyColumns", new[] { "main", "emp", (string)foreignKey["ForeignKeyName"] }).Rows.Cast<DataRow>().Single();
			Assert.Equal("dept_id", foreignKeyColumn["ColumnName"]);
			Assert.Empty(schema.GetSchema("ForeignKeyColumns", new[] { "main", "dept", null }).Rows);
		}

		[Fact]
		public void SchemaRefusesWithoutAConnectionOrWithTooFewRestrictions()
		{
			// With no DbConnection set, both GetSchema overloads throw InvalidOperationException.
			// With a connection, Columns given only two restrictions must throw.
			Assert.Throws<InvalidOperationException>(() => new SQLiteSchema().GetSchema());
			Assert.Throws<InvalidOperationException>(() => new SQLiteSchema().GetSchema("Tables"));
			// Assert.Throws<Exception> passes only for exactly System.Exception, not a subclass,
			// so the error's type is checked as well as its message.
			Exception error = Assert.Throws<Exception>(() => Schema().GetSchema("Columns", new[] { "main", "emp" }));
			Assert.Equal("The number of restrictions is not valid.", error.Message);
		}
	}
}
