// Stand-in for the report designer's data-processing interfaces (host: the report designer):
// only the command members its query designers read.
namespace Microsoft.ReportingServices.DataProcessing
{
	public enum CommandType
	{
		Text = 1,
		StoredProcedure = 4,
		TableDirect = 512
	}

	/// <summary>The command the report designer hands to a query designer.</summary>
	public interface IDbCommand
	{
		string CommandText { get; set; }
		CommandType CommandType { get; set; }
	}
}
