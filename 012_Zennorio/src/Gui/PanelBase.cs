using System;
using System.Windows.Forms;
using Zennorio.ArborSonic3D.Utils;

namespace Zennorio.Gui
{
	/// <summary>
	/// Base of the panels that a project tab switches between. It only keeps the active state and
	/// raises IsActiveChanged when that state changes.
	/// </summary>
	public class PanelBase : UserControl, IActivateable
	{
		private bool is_active;

		public bool IsActive
		{
			get { return is_active; }
			set
			{
				if (value)
					Activate();
				else
					Deactivate();
			}
		}

		public void Activate()
		{
			if (!is_active)
			{
				is_active = true;
				OnIsActiveChanged();
			}
		}

		public void Deactivate()
		{
			if (is_active)
			{
				is_active = false;
				OnIsActiveChanged();
			}
		}

		protected virtual void OnIsActiveChanged()
		{
			IsActiveChanged?.Invoke(this, EventArgs.Empty);
		}

		public event EventHandler IsActiveChanged;
	}
}
