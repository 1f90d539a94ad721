using System;

namespace Zennorio.ArborSonic3D.Utils
{
	/// <summary>
	/// A control that is switched on while it is the visible panel of the selected project tab and
	/// switched off otherwise. Setting IsActive is the same as calling Activate or Deactivate.
	/// </summary>
	public interface IActivateable
	{
		bool IsActive { get; set; }

		void Activate();

		void Deactivate();

		event EventHandler IsActiveChanged;
	}
}
