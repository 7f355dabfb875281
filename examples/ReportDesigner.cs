/*
 * Opens the SQLite query designer for four host commands: a text query, a table-direct command, no
 * command and a stored procedure. For each it prints whether the designer initialized and which
 * control it placed first. Designers that initialized are then shown on a form, and the visibility
 * and text of that control are printed.
 */
using System;
using System.Windows.Forms;
using Devart.Data.SQLite.ReportingServices.Design;
using Microsoft.ReportingServices.DataProcessing;

namespace Examples
{
	/// <summary>Does the report designer's part for its SQLite query designer.</summary>
	internal static class ReportDesigner
	{
		private class HostCommand : IDbCommand
		{
			public string CommandText { get; set; }
			public CommandType CommandType { get; set; }
		}

		public static void Run()
		{
			Show(new HostCommand { CommandType = CommandType.Text, CommandText = "SELECT * FROM dept" });
			Show(new HostCommand { CommandType = CommandType.TableDirect, CommandText = "dept" });
			Show(null);
			Show(new HostCommand { CommandType = CommandType.StoredProcedure, CommandText = "get_dept" });
		}

		private static void Show(IDbCommand command)
		{
			using (Form form = new Form { Text = "Query designer" })
			{
				SQLiteQueryDesigner designer = new SQLiteQueryDesigner { Command = command };
				bool initialized = designer.InitializeQueryDesigner();
				// The editor is read before anything is shown, so a designer that added no
				// controls reports "none".
				string editor = designer.Controls.Count == 0 ? "none" : designer.Controls[0].GetType().Name + " " + designer.Controls[0].Name;
				Console.WriteLine("{0,-15} -> {1,-5} editor: {2}", command == null ? "no command" : command.CommandType.ToString(), initialized, editor);
				// Designers that refused to initialize are never added to the form, though the
				// using block still disposes the form.
				if (!initialized)
					return;
				form.Controls.Add(designer);
				form.Show();
				// DoEvents lets the freshly shown form handle its pending messages before the
				// editor's Visible is read.
				Application.DoEvents();
				Console.WriteLine("                   shown: {0} \"{1}\"", designer.Controls[0].Visible, designer.Controls[0].Text);
			}
		}
	}
}
