// Stand-in for the report designer's VDTQueryDesigner (host: the report designer). It sets up a
// plain visible editor for the command instead of the designer's own query editors.
using System.Windows.Forms;
using Microsoft.ReportingServices.DataProcessing;

namespace Microsoft.ReportingServices.QueryDesigners
{
	public abstract class VDTQueryDesigner : UserControl
	{
		protected IDbCommand m_command;

		public CommandType[] SupportedCommandTypes { get; protected set; }

		/// <summary>The host hands the designer the command of the data set being edited.</summary>
		public IDbCommand Command
		{
			get { return m_command; }
			set { m_command = value; }
		}

		/// <summary>Chooses and sets up the editor for the current command.</summary>
		public abstract bool InitializeQueryDesigner();

		/// <summary>Sets up the text editor, which shows the command text.</summary>
		protected bool InitQueryDesigner()
		{
			return ShowEditor(new TextBox { Name = "TextQueryDesigner", Multiline = true });
		}

		/// <summary>Sets up the stored procedure editor, which picks the procedure by name.</summary>
		protected bool InitializeStoredProcQueryDesigner()
		{
			return ShowEditor(new ComboBox { Name = "StoredProcQueryDesigner" });
		}

		private bool ShowEditor(Control editor)
		{
			editor.Text = m_command.CommandText;
			editor.Dock = DockStyle.Fill;
			Controls.Clear();
			Controls.Add(editor);
			return Controls.Contains(editor);
		}
	}
}
