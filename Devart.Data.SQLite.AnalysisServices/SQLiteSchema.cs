#if !ADONETCORE
using System;
using System.Data;
using System.Data.Common;
using System.Security.Permissions;
using Microsoft.DataWarehouse.Design;

namespace Devart.Data.SQLite.AnalysisServices
{
  public class SQLiteSchema : IDbSchema
  {
    private DbConnection dbConnection = null;
    
    private static string[] ConvertRestrictions(string collectionName, string[] restrictionValues) 
	{
	  if(restrictionValues == null || restrictionValues.Length == 0)
        return null;
      string[] ret = null;

	  try
      {
        switch (collectionName)
        {
          case "Tables":
              ret = new string[] { restrictionValues[0], restrictionValues[1], null};
		      break;
          case "Views":
              ret = new string[] { restrictionValues[0], restrictionValues[1] };
		      break;
          case "Columns":
              ret = new string[] { restrictionValues[0], restrictionValues[1], restrictionValues[2] };
              break;
          case "UniqueKeys":
        	  ret = new string[] { restrictionValues[0], restrictionValues[1], restrictionValues[2] };
        	  break;
          case "UniqueKeyColumns":
        	  ret = new string[] { restrictionValues[0], restrictionValues[1], restrictionValues[2] };
        	  break;
          case "ForeignKeys":
          case "ForeignKeyColumns":
        	  ret = restrictionValues;
        	  break;
        }
	  }
	  catch (Exception)
	  {
	    throw new Exception("The number of restrictions is not valid.");
	  }
      return ret;
    }

    #region IDbSchema Members

    [StrongNameIdentityPermission(SecurityAction.InheritanceDemand, PublicKey = "0024000004800000940000000602000000240000525341310004000001000100272736AD6E5F9586BAC2D531EABC3ACC666C2F8EC879FA94F8F7B0327D2FF2ED523448F83C3D5C5DD2DFC7BC99C5286B2C125117BF5CBE242B9D41750732B2BDFFE649C6EFB8E5526D526FDD130095ECDB7BF210809C6CDAD8824FAA9AC0310AC3CBA2AA0523567B2DFA7FE250B30FACBD62D4EC99B94AC47C7D3B28F1F6E4C8")]
    public void Dispose()
    {
      dbConnection = null;
    }

    [StrongNameIdentityPermission(SecurityAction.InheritanceDemand, PublicKey = "0024000004800000940000000602000000240000525341310004000001000100272736AD6E5F9586BAC2D531EABC3ACC666C2F8EC879FA94F8F7B0327D2FF2ED523448F83C3D5C5DD2DFC7BC99C5286B2C125117BF5CBE242B9D41750732B2BDFFE649C6EFB8E5526D526FDD130095ECDB7BF210809C6CDAD8824FAA9AC0310AC3CBA2AA0523567B2DFA7FE250B30FACBD62D4EC99B94AC47C7D3B28F1F6E4C8")]
    public DataTable GetSchema()
    {
      if (dbConnection == null)
        throw new InvalidOperationException("The DbConnection is not initialized.");
      
      return dbConnection.GetSchema();
    }

    [StrongNameIdentityPermission(SecurityAction.InheritanceDemand, PublicKey = "0024000004800000940000000602000000240000525341310004000001000100272736AD6E5F9586BAC2D531EABC3ACC666C2F8EC879FA94F8F7B0327D2FF2ED523448F83C3D5C5DD2DFC7BC99C5286B2C125117BF5CBE242B9D41750732B2BDFFE649C6EFB8E5526D526FDD130095ECDB7BF210809C6CDAD8824FAA9AC0310AC3CBA2AA0523567B2DFA7FE250B30FACBD62D4EC99B94AC47C7D3B28F1F6E4C8")]
    public DataTable GetSchema(string collectionName)
    {
	    return GetSchema(collectionName, null);
    }

    [StrongNameIdentityPermission(SecurityAction.InheritanceDemand, PublicKey = "0024000004800000940000000602000000240000525341310004000001000100272736AD6E5F9586BAC2D531EABC3ACC666C2F8EC879FA94F8F7B0327D2FF2ED523448F83C3D5C5DD2DFC7BC99C5286B2C125117BF5CBE242B9D41750732B2BDFFE649C6EFB8E5526D526FDD130095ECDB7BF210809C6CDAD8824FAA9AC0310AC3CBA2AA0523567B2DFA7FE250B30FACBD62D4EC99B94AC47C7D3B28F1F6E4C8")]
    public DataTable GetSchema(string collectionName, string[] restrictionValues)
    {
      if (dbConnection == null)
        throw new InvalidOperationException("The DbConnection is not initialized.");

      DataTable table = null;
	  restrictionValues = ConvertRestrictions(collectionName, restrictionValues);

      switch (collectionName.ToString())
	  {

		case "Tables":
		  table = dbConnection.GetSchema("ssistables", (restrictionValues == null)? new string[]{} : restrictionValues);
		  table.Columns["Catalog"].ColumnName = "SchemaName";
          table.Columns["Name"].ColumnName = "TableName";
		  table.Columns["Type"].ColumnName = "TableType";
		  foreach (DataRow row in table.Rows)
          {
			if (!String.Equals(row["TableType"] as String, "View", StringComparison.InvariantCultureIgnoreCase))
			  row["TableType"] = "TABLE";
            else
			  row["TableType"] = "VIEW";
   		  }
		  break;

		case "Columns":
		  table = dbConnection.GetSchema(collectionName, restrictionValues);
          table.Columns["Catalog"].ColumnName = "SchemaName";
		  table.Columns["Table"].ColumnName = "TableName";
		  table.Columns["Name"].ColumnName = "ColumnName";
		  table.Columns["TypeName"].ColumnName = "NativeDataType";
		  table.Columns["Position"].ColumnName = "Ordinal";
		  table.Columns["CharacterMaximumLength"].ColumnName = "DataSize";
		  break;

    	case "UniqueKeys":
    	  table = dbConnection.GetSchema("Indexes", restrictionValues);
    	  table.Columns["Catalog"].ColumnName = "SchemaName";
    	  break;

    	case "UniqueKeyColumns":
    	  table = dbConnection.GetSchema("IndexColumns", restrictionValues);
    	  table.Columns["TableCatalog"].ColumnName = "SchemaName";
    	  table.Columns["Name"].ColumnName = "ColumnName";
    	  table.Columns["Position"].ColumnName = "Ordinal";
		  break;

		case "ForeignKeys":
		  table = dbConnection.GetSchema(collectionName, restrictionValues);
		  table.Columns["Name"].ColumnName = "ForeignKeyName";
          table.Columns["Catalog"].ColumnName = "SchemaName";
		  table.Columns["Table"].ColumnName = "TableName";
		  table.Columns["ReferencedTable"].ColumnName = "ReferencedTableName";
		  table.Columns["ReferencedKey"].ColumnName = "ReferencedColumnName";
		  break;

		case "ForeignKeyColumns":
          table = dbConnection.GetSchema(collectionName, restrictionValues);
		  table.Columns["ForeignKey"].ColumnName = "ForeignKeyName";
		  table.Columns["Catalog"].ColumnName = "SchemaName";
		  table.Columns["Table"].ColumnName = "TableName";
		  table.Columns["Name"].ColumnName = "ColumnName";
		  table.Columns["ReferencedTable"].ColumnName = "ReferencedTableName";
		  table.Columns["ReferencedColumn"].ColumnName = "ReferencedColumnName";
		  break;
      }
      return table;
    }

    public DbConnection DbConnection
    {
      get { return dbConnection; }
      set { dbConnection = value; }
    }

    #endregion
  }
}
#endif
