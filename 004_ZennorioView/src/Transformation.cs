/*
 * Static shorthands for the fixed-function OpenGL matrix stack and raster position; each call acts
 * on the current matrix, and Store and Restore must be paired.
 */
using Zennorio.Model.Math;
using Tao.OpenGl;

namespace Zennorio.View {

	public class Transformation {

		public static void Store() {
			Gl.glPushMatrix();
		}

		public static void Restore() {
			Gl.glPopMatrix();
		}

		public static void Rotate(double axis_x, double axis_y,
			   double axis_z, double anlge) {
			// glRotated takes the angle in degrees first, then the axis.
			Gl.glRotated(anlge, axis_x, axis_y, axis_z);
		}

		public static void Rotate(Vector3D axis, double angle) {
			Gl.glRotated(angle, axis.X, axis.Y, axis.Z);
		}

		public static void Translate(double x,
				double y, double z) {
			Gl.glTranslated(x, y, z);
		}

		public static void Translate(Vector3D offset) {
			Gl.glTranslated(offset.X, offset.Y, offset.Z);
		}

		public static void Scale(double all) {
			Gl.glScaled(all, all, all);
		}

		public static void Scale(double x, double y, double z) {
			Gl.glScaled(x, y, z);
		}

		public static void Scale(Vector3D scale) {
			Gl.glScaled(scale.X, scale.Y, scale.Z);
		}

		/// <summary>
		/// Sets the raster position to [x,y]
		/// </summary>

		public static void RasterPosition(int x, int y) {
			Gl.glRasterPos2d(x, y);
		}

		public static void RasterPosition(int x, int y,
			  int z) {
			Gl.glRasterPos3d(x, y, z);
		}

		/// <summary>
		/// Moves the raster position by the given pixel offsets
		/// </summary>

		public static void RasterPixelTranslate(int x, int y) {
			// A zero-sized bitmap draws nothing, but glBitmap still advances the raster position
			// by its move arguments in window pixels, unlike RasterPosition, which goes through
			// the current matrices.
			Gl.glBitmap(0, 0, 0, 0, x, y, null);
		}

		public static void RasterPosition(Vector3D pos) {
			Gl.glRasterPos3d(pos.X, pos.Y, pos.Z);
		}

	}
}
