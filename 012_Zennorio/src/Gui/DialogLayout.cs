using System.Windows.Forms;

namespace Zennorio.Gui
{
	/// <summary>
	/// The layout the small fixed dialogs share: a fixed, centred form that sizes itself to a
	/// table whose last row holds OK and Cancel, right-aligned.
	/// </summary>
	internal static class DialogLayout
	{
		/// <summary>
		/// Sets up the form and returns its table of two rows: the content row and the button row.
		/// </summary>
		public static TableLayoutPanel Begin(Form form, string name, string text, int columnCount)
		{
			form.Name = name;
			form.Text = text;
			form.FormBorderStyle = FormBorderStyle.FixedDialog;
			form.StartPosition = FormStartPosition.CenterParent;
			form.MinimizeBox = form.MaximizeBox = false;
			form.ShowInTaskbar = false;
			form.AutoSize = true;
			form.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			return new TableLayoutPanel { AutoSize = true, ColumnCount = columnCount, RowCount = 2, Dock = DockStyle.Fill, Padding = new Padding(8) };
		}

		/// <summary>
		/// Adds the OK and Cancel row across the table, puts the table on the form and makes the
		/// buttons its accept and cancel buttons.
		/// </summary>
		public static void End(Form form, TableLayoutPanel table, out Button ok, out Button cancel)
		{
			ok = new Button { Name = "OK_Button", Text = "OK", DialogResult = DialogResult.OK };
			cancel = new Button { Name = "Cancel_Button", Text = "Cancel", DialogResult = DialogResult.Cancel };
			var buttons = new FlowLayoutPanel { AutoSize = true, FlowDirection = FlowDirection.RightToLeft, Dock = DockStyle.Fill };
			buttons.Controls.Add(cancel);
			buttons.Controls.Add(ok);
			table.Controls.Add(buttons, 0, 1);
			table.SetColumnSpan(buttons, table.ColumnCount);
			form.Controls.Add(table);

			form.AcceptButton = ok;
			form.CancelButton = cancel;
		}
	}
}
