/*
 * Query designer that accepts text and table-direct commands and chooses which base initialization
 * to run from the current command's type, returning false when no command is set.
 */
using Microsoft.ReportingServices.QueryDesigners;
using System.Windows.Forms;
using Microsoft.ReportingServices.DataProcessing;

namespace Devart.Data.SQLite.ReportingServices.Design
{
	public class SQLiteQueryDesigner : VDTQueryDesigner
	{
		public SQLiteQueryDesigner()
			: base()
		{
			SupportedCommandTypes = new CommandType[] { CommandType.Text, CommandType.TableDirect };
		}

		public override bool InitializeQueryDesigner()
		{
			if (m_command == null)
				return false;

			switch(m_command.CommandType)
			{
				case CommandType.Text:
					return InitQueryDesigner();
				case CommandType.TableDirect:
					return InitializeStoredProcQueryDesigner();
			}
			// Command types other than Text and TableDirect fall through to here and report
			// failure.
			return false;
		}
	}
}
