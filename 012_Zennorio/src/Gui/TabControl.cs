using System;

namespace Zennorio.Gui
{
	/// <summary>
	/// Tab control of the project tabs (pages are <see cref="TabPage"/>). SelectedTabChanged is
	/// raised for every change of the selected page, also when a page is added to an empty control
	/// or the selected page is removed, so each page can keep its IsSelected state.
	/// </summary>
	public class TabControl : System.Windows.Forms.TabControl
	{
		private System.Windows.Forms.TabPage last_selected;

		public event EventHandler SelectedTabChanged;

		protected override void OnSelectedIndexChanged(EventArgs e)
		{
			base.OnSelectedIndexChanged(e);
			RaiseIfSelectedTabChanged();
		}

		protected override void OnControlAdded(System.Windows.Forms.ControlEventArgs e)
		{
			base.OnControlAdded(e);
			RaiseIfSelectedTabChanged();
		}

		protected override void OnEnter(EventArgs e)
		{
			// Mono moves the focus here while the selected page is being removed, when the selected
			// index still points past the remaining pages.
			if (SelectedIndex < TabCount)
				base.OnEnter(e);
		}

		protected override void OnControlRemoved(System.Windows.Forms.ControlEventArgs e)
		{
			base.OnControlRemoved(e);
			// The removed page is still counted while this runs, so it is checked once the removal
			// is done.
			if (IsHandleCreated)
				BeginInvoke(new Action(RaiseIfSelectedTabChanged));
			else
				RaiseIfSelectedTabChanged();
		}

		private void RaiseIfSelectedTabChanged()
		{
			var selected = SelectedTab;
			if (ReferenceEquals(selected, last_selected))
				return;
			last_selected = selected;
			// Mono leaves hidden the page that takes the place of a removed selected page.
			selected?.Show();
			SelectedTabChanged?.Invoke(this, EventArgs.Empty);
		}
	}
}
