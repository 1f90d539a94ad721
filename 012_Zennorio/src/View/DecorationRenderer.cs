using System;
using Tao.OpenGl;
using Zennorio.ArborSonic3D;
using Zennorio.ArborSonic3D.Utils;
using Zennorio.Model.Math;

namespace Zennorio.View
{
	/// <summary>
	/// Renders decorations.
	/// </summary>
	internal static class DecorationRenderer
	{
		/// <summary>
		/// Renders decorations of a decorable object inside a box.
		/// </summary>
		public static void Render(IDecorable decorable)
		{
			// A null object is rejected before its slots are walked.
			Zennorio.ArborSonic3D.Utils.Validation.Ensure.IsNotNull(decorable, "decorable");

			// Slots are drawn in list order, and hidden slots are skipped along with all their
			// decorations.
			foreach (DecorationSlot slot in decorable.Slots)
			{
				if (slot.Visible)
				{
					DrawSlot(slot);
				}
			}
		}

		/// <summary>
		/// Draws single slot with decorations. 
		/// </summary>
		/// <param name="slot"></param>
		private static void DrawSlot(DecorationSlot slot)
		{
			// An empty slot returns before the transform is stored, so no Store is left without
			// its Restore.
			if (slot.Decorations.Count == 0) { return; }
			
			Transformation.Store();

			Transformation.Translate(slot.Position);

			double alpha, gamma;
			// The slot's frame is built from its normal, which must be of length 1 for the two
			// angles to be meaningful.
			slot.Normal.GetRotationFromX(out alpha, out gamma);

			// Angle of ZOY plane along X axis (rotation around Z axis)
			Transformation.Rotate(0, 0, 1, (alpha / Math.PI) * 180);

			// Angle of X axis up/down from ZOY plane (rotation around Y axis)
			Transformation.Rotate(0, 1, 0, -(gamma / Math.PI) * 180);

			// Reset octodesk (text) plane
			// Atfer this command X/Y axis will be parallel to the screen
			// Z axis will point to the screen
			Transformation.Rotate(0, 0, 1, 90);
			// After these two turns, each decoration offset is measured in a plane parallel to the
			// screen.
			Transformation.Rotate(1, 0, 0, 90);

			foreach (Decoration deco in slot.Decorations)
			{
				if (deco.Visible)
				{
					// Each decoration gets its own Store/Restore, so its offset does not add up
					// across the loop.
					Transformation.Store();

					Transformation.Translate(deco.Offset);
					// The raster position is set at the offset point, which is where the
					// decoration's text is anchored.
					Transformation.RasterPosition(0, 0, 0);

					if (deco.HintLineVisible)
					{
						Gl.glLineWidth(deco.HintLineWidth);
						deco.HintLineColor.Use();

						Gl.glBegin(Gl.GL_LINES);
						Draw.Vertex(Vector3D.Null);
						// The hint line runs from the decoration back to the slot origin, since
						// the current origin sits at the offset.
						Draw.Vertex(-1 * deco.Offset);
						Gl.glEnd();
					}

					// The renderer runs while the offset transform is still active, and Restore
					// follows it.
					deco.Renderer.Render();
					Transformation.Restore();
				}
			}

			// This pairs with the Store at the top of the method.
			Transformation.Restore();
		}
	}
}
