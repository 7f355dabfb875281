/*
 * Checks that the SQLite query designer picks its editing control from the type of the command it
 * is given. A Text command gets a text box and a TableDirect command gets a combo box. A missing
 * command, or one of another type, makes initialisation return false and adds no control.
 */
using System.Linq;
using System.Windows.Forms;
using Devart.Data.SQLite.ReportingServices.Design;
using Microsoft.ReportingServices.DataProcessing;
using Xunit;

namespace Tests
{
	public class ReportDesignerTests
	{
		private class Command : IDbCommand
		{
			public string CommandText { get; set; }
			public CommandType CommandType { get; set; }
		}

		/// <summary>
		/// A null type leaves the designer without a command; any other value gives it a stub
		/// command of that type with placeholder text.
		/// </summary>
		private static SQLiteQueryDesigner Designer(CommandType? type)
		{
			return new SQLiteQueryDesigner { Command = type == null ? null : new Command { CommandType = type.Value, CommandText = "q" } };
		}

		[Fact]
		public void TextOpensTheTextDesignerAndTableDirectTheStoredProcedureDesigner()
		{
			SQLiteQueryDesigner text = Designer(CommandType.Text);
			Assert.True(text.InitializeQueryDesigner());
			Assert.IsType<TextBox>(Assert.Single(text.Controls.Cast<Control>()));

			SQLiteQueryDesigner tableDirect = Designer(CommandType.TableDirect);
			Assert.True(tableDirect.InitializeQueryDesigner());
			Assert.IsType<ComboBox>(Assert.Single(tableDirect.Controls.Cast<Control>()));
			Assert.Equal(new[] { CommandType.Text, CommandType.TableDirect }, tableDirect.SupportedCommandTypes);
		}

		[Fact]
		public void NoCommandOrAnUnsupportedTypeFails()
		{
			// StoredProcedure is not in SupportedCommandTypes, so it fails in the same way as
			// having no command at all.
			foreach (SQLiteQueryDesigner designer in new[] { Designer(null), Designer(CommandType.StoredProcedure) })
			{
				Assert.False(designer.InitializeQueryDesigner());
				Assert.Empty(designer.Controls);
			}
		}
	}
}
