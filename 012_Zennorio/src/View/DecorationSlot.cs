using System.Collections.Generic;
using Zennorio.ArborSonic3D;
using Zennorio.Model.Math;

namespace Zennorio.View
{
	/// <summary>
	/// Represents decoration slot.
	/// </summary>
	internal class DecorationSlot
	{
		/// <summary>
		/// Slot visibility.
		/// </summary>
		public bool Visible { get; set; }

		/// <summary>
		/// Slot position to be put at.
		/// </summary>
		public Vector3D Position { get; set; }

		/// <summary>
		/// Normalvector representing direction of the slot. 
		/// Must be of length 1.
		/// </summary>
		public Vector3D Normal { get; set; }

		/// <summary>
		/// All decorations of this slot.
		/// </summary>
		public IList<Decoration> Decorations { get; private set; }

		/// <summary>
		/// Initializes a new instance of the DecorationSlot class.
		/// </summary>
		public DecorationSlot()
		{
			// Slots start visible, so a new slot is drawn as soon as it holds a decoration.
			Visible = true;
			// The list is created once here and its setter is private, so callers fill it in place
			// and never replace it.
			Decorations = new List<Decoration>();
		}
	}
}
