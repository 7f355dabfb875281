/*
 * Tests MySQL table description, scope and table provisioning, deprovisioning and procedure
 * parameter derivation. Each test creates its own database through Open, so tests share no state.
 * Provision wraps one table description (or one read live from item) in a scope and applies it.
 * Names lists the objects of a schema collection for the connection's current database. Several
 * tests check that a column's charset and collation travel folded into its type string, as in
 * varchar[charset=utf8mb4][collate=utf8mb4_bin], and how they come back out.
 */
using System.Data;
using System.Linq;
using Devart.Data.MySql;
using Devart.Data.MySql.Synchronization;
using Examples;
using Microsoft.Synchronization.Data;
using Xunit;

namespace Tests
{
	public class MySqlSyncTests
	{
		/// <summary>A new database on the test server with the table item holding two rows.</summary>
		internal static MySqlConnection Open(string database)
		{
			// An empty database name gives a connection to the server itself, from which the named
			// database can be dropped and recreated.
			using (MySqlConnection server = new MySqlConnection(MySqlSync.ConnectionString(string.Empty)))
			{
				server.Open();
				// The name goes into the SQL unquoted, so it must be a plain identifier.
				Db.Execute(server, string.Format("DROP DATABASE IF EXISTS {0}; CREATE DATABASE {0}", database));
			}
			MySqlConnection connection = new MySqlConnection(MySqlSync.ConnectionString(database));
			connection.Open();
			// item has a composite key (Shop, code). code carries an explicit charset and binary
			// collation and name a latin1 charset, so tests can see both fold into types.
			Db.Execute(connection, "CREATE TABLE item (Shop INT NOT NULL, code VARCHAR(10) CHARACTER SET utf8mb4 COLLATE utf8mb4_bin NOT NULL, " +
				"name VARCHAR(40) CHARACTER SET latin1 NULL, price DECIMAL(10,2) NULL, PRIMARY KEY (Shop, code));" +
				"INSERT INTO item VALUES (1, 'a', 'tea', 3.5), (1, 'b', 'cake', 12)");
			return connection;
		}

		internal static void Provision(MySqlConnection connection, string scopeName, DbSyncTableDescription table)
		{
			DbSyncScopeDescription scope = new DbSyncScopeDescription(scopeName);
			// A null table means item is described from the live database.
			scope.Tables.Add(table ?? MySqlSyncDescriptionBuilder.GetDescriptionForTable("item", connection));
			new MySqlSyncScopeProvisioning(connection, scope).Apply();
		}

		private static string[] Names(MySqlConnection connection, string collection)
		{
			// Only the first restriction, the database, is given; each row's Name column is
			// returned.
			return connection.GetSchema(collection, new[] { connection.Database }).Rows.Cast<DataRow>().Select(row => (string)row["Name"]).ToArray();
		}

		[Fact]
		public void DescribesAndProvisionsColumnsAsDeclaredWithCharsetAndCollationFoldedIntoTheType()
		{
			MySqlConnection connection = Open("m1");
			// Adds one column of each further declared type, to check that the description keeps
			// each as declared.
			Db.Execute(connection, "ALTER TABLE item ADD body TEXT, ADD note TINYTEXT, ADD extra MEDIUMTEXT, ADD meta JSON, ADD pic MEDIUMBLOB, " +
				"ADD rate DOUBLE, ADD kind ENUM('a','b'), ADD tags SET('x','y'), ADD at DATETIME(6) NULL");
			DbSyncTableDescription table = MySqlSyncDescriptionBuilder.GetDescriptionForTable("item", connection);
			// name declares only a charset, yet its type also carries latin1_swedish_ci, the
			// collation the server reports for it. decimal gets no bracketed suffix.
			Assert.Equal(new[] { "int", "varchar[charset=utf8mb4][collate=utf8mb4_bin]", "varchar[charset=latin1][collate=latin1_swedish_ci]", "decimal" },
				table.Columns.Take(4).Select(c => c.Type));
			Assert.Equal(new[] { true, true, false, false }, table.Columns.Take(4).Select(c => c.IsPrimaryKey));
			Assert.Equal(new[] { false, false, true, true }, table.Columns.Take(4).Select(c => c.IsNullable));
			// Size is a string ("10", "40") while Precision and Scale are integers (10 and 2 for
			// price).
			Assert.Equal(new object[] { "10", "40", 10, 2 }, new object[] { table.Columns[1].Size, table.Columns[2].Size, table.Columns[3].Precision, table.Columns[3].Scale });
			// JSON is asserted to come back as longtext. The bracket suffix is cut off before
			// comparing.
			string[] declared = { "text", "tinytext", "mediumtext", "longtext", "mediumblob", "double", "enum('a','b')", "set('x','y')", "datetime" };
			Assert.Equal(declared, table.Columns.Skip(4).Select(c => c.Type.Split('[')[0]));
			// Format is Size(Precision,Scale). The added columns have no size, and DATETIME(6)
			// keeps its 6 fractional digits in Precision, not in the type.
			Assert.Equal(Enumerable.Repeat("(0,0)", 8).Concat(new[] { "(6,0)" }), table.Columns.Skip(4).Select(c => string.Format("{0}({1},{2})", c.Size, c.Precision, c.Scale)));

			// After provisioning, parameters 5 to 13 of item_insert are the nine added columns in
			// order. Only datetime regains its (6), rebuilt from Precision.
			Provision(connection, "shop", table);
			Assert.Equal(declared.Take(8).Concat(new[] { "datetime(6)" }), Db.Column(connection, "SELECT DTD_IDENTIFIER FROM information_schema.PARAMETERS " +
				"WHERE SPECIFIC_SCHEMA = 'm1' AND SPECIFIC_NAME = 'item_insert' AND ORDINAL_POSITION BETWEEN 5 AND 13 ORDER BY ORDINAL_POSITION"));
		}

		[Fact]
		public void ProvisionsTheScopeTracksRowsAndDeprovisionsLeavingTheTable()
		{
			MySqlConnection connection = Open("m2");
			Provision(connection, "shop", null);
			// Provisioning adds the store tables and item_tracking next to item, listed here in
			// name order.
			Assert.Equal(new[] { "anchor_save", "item", "item_tracking", "schema_info", "scope_config", "scope_info", "scope_parameters", "scope_templates" }, Names(connection, "Tables"));
			Assert.Equal(new[] { "sync_timestamp" }, Names(connection, "Functions"));
			// Three triggers on item and eight procedures; only their counts are checked.
			Assert.Equal(3, Names(connection, "Triggers").Length);
			Assert.Equal(8, Names(connection, "Procedures").Length);
			// Tracking gets a row for each existing item row. Its code column takes item.code's
			// collation utf8mb4_bin.
			Assert.Equal(new[] { "a", "b" }, Db.Column(connection, "SELECT code FROM item_tracking ORDER BY code"));
			Assert.Equal("utf8mb4_bin", Db.Column(connection, "SELECT COLLATION_NAME FROM information_schema.COLUMNS WHERE TABLE_SCHEMA = 'm2' AND TABLE_NAME = 'item_tracking' AND COLUMN_NAME = 'code'").Single());
			Db.Execute(connection, "INSERT INTO item VALUES (2, 'c', 'jam', 2); DELETE FROM item WHERE code = 'a'");
			// The triggers keep tracking current: after inserting c and deleting a, a stays in
			// tracking as a tombstone (1) while b and c are live (0).
			Assert.Equal(new[] { "1", "0", "0" }, Db.Column(connection, "SELECT sync_row_is_tombstone FROM item_tracking ORDER BY code"));

			MySqlSyncScopeDeprovisioning deprovisioning = new MySqlSyncScopeDeprovisioning(connection);
			// DeprovisionScope removes every procedure and trigger. DeprovisionStore then removes
			// the remaining sync tables and the function, leaving item with its two rows.
			deprovisioning.DeprovisionScope("shop");
			Assert.Empty(Names(connection, "Procedures").Concat(Names(connection, "Triggers")));
			deprovisioning.DeprovisionStore();
			Assert.Equal(new[] { "item" }, Names(connection, "Tables"));
			Assert.Empty(Names(connection, "Functions"));
			Assert.Equal(2, Db.Column(connection, "SELECT code FROM item").Count);
		}

		[Fact]
		public void ProvisionsOneTableInsideTheCallersTransaction()
		{
			MySqlConnection connection = Open("m2t");
			// Apply(transaction) provisions a single table inside the caller's transaction. After
			// commit, the tracking table and all eight procedures exist.
			using (MySqlTransaction transaction = (MySqlTransaction)connection.BeginTransaction())
			{
				new MySqlSyncTableProvisioning(connection, MySqlSyncDescriptionBuilder.GetDescriptionForTable("item", connection)).Apply(transaction);
				transaction.Commit();
			}
			Assert.Contains("item_tracking", Names(connection, "Tables"));
			Assert.Equal(8, Names(connection, "Procedures").Length);
		}

		[Fact]
		public void ProcedureParametersAreDerivedLowerCasedWithoutTheirPrefix()
		{
			MySqlConnection connection = Open("m2derive");
			Provision(connection, "shop", null);
			MySqlSyncProvider provider = new MySqlSyncProvider("shop", connection);
			provider.BeginSession();
			IDbCommand insert = provider.SyncAdapters.Single().InsertCommand;
			// Parameters derived from item_insert are the key and data columns, lower-cased
			// without their p_ prefix (Shop becomes shop), followed by sync_row_count as an
			// output.
			Assert.Equal(new[] { "shop", "code", "name", "price", "sync_row_count" }, insert.Parameters.Cast<IDataParameter>().Select(p => p.ParameterName));
			Assert.Equal(ParameterDirection.Output, ((IDataParameter)insert.Parameters["sync_row_count"]).Direction);
		}

		[Fact]
		public void TypesComeBackFromTheirFoldedFormWithSizeBeforePrecision()
		{
			MySqlConnection connection = Open("m2types");
			// A hand-built description tests the way back from a folded type. code has both Size
			// 12 and Precision 3, brackets come in either order, and price has only a collation.
			DbSyncTableDescription table = new DbSyncTableDescription("item");
			foreach (DbSyncColumnDescription column in new[] {
				new DbSyncColumnDescription { UnquotedName = "Shop", Type = "decimal", Precision = 6, Scale = 2 },
				new DbSyncColumnDescription { UnquotedName = "code", Type = "varchar[collate=utf8mb4_unicode_ci][charset=utf8mb4]", Size = "12", Precision = 3 },
				new DbSyncColumnDescription { UnquotedName = "name", Type = "varchar[charset=latin1]", Size = "20" },
				new DbSyncColumnDescription { UnquotedName = "price", Type = "char[collate=utf8mb4_bin]", Size = "6" } })
			{
				// Every column but name is part of the key.
				column.IsPrimaryKey = column.UnquotedName != "name";
				table.Columns.Add(column);
			}
			Provision(connection, "types", table);
			// Tracking holds the key columns Shop, code and price. decimal(6,2) has no charset or
			// collation, hence the trailing spaces. code becomes varchar(12), so Size wins over
			// Precision. price gets the charset utf8mb4 from its collation alone.
			Assert.Equal(new[] { "decimal(6,2)  ", "varchar(12) utf8mb4 utf8mb4_unicode_ci", "char(6) utf8mb4 utf8mb4_bin" },
				Db.Column(connection, "SELECT CONCAT(COLUMN_TYPE, ' ', IFNULL(CHARACTER_SET_NAME, ''), ' ', IFNULL(COLLATION_NAME, '')) FROM information_schema.COLUMNS " +
					"WHERE TABLE_SCHEMA = 'm2types' AND TABLE_NAME = 'item_tracking' AND ORDINAL_POSITION <= 3 ORDER BY ORDINAL_POSITION"));
			// Procedure parameters keep the charset but not the collation.
			Assert.Equal(new[] { "varchar(12) utf8mb4 utf8mb4_general_ci", "varchar(20) latin1 latin1_swedish_ci" },
				Db.Column(connection, "SELECT CONCAT(DTD_IDENTIFIER, ' ', CHARACTER_SET_NAME, ' ', COLLATION_NAME) FROM information_schema.PARAMETERS " +
					"WHERE SPECIFIC_SCHEMA = 'm2types' AND SPECIFIC_NAME = 'item_insert' AND PARAMETER_NAME IN ('p_code', 'p_name') ORDER BY ORDINAL_POSITION"));
		}
	}
}
