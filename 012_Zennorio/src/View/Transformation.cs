/*
 * Static wrappers over the fixed-function OpenGL matrix stack and raster position. Each call
 * changes the current matrix or raster position, so Store and Restore must pair up around any
 * temporary change.
 */
using Tao.OpenGl;

using Zennorio.Model.Math;

namespace Zennorio.View
{
    using Gl = Tao.OpenGl.Gl;

    class Transformation
    {
        public static void Store()
        {
            Gl.glPushMatrix();
        }

        public static void Restore()
        {
            Gl.glPopMatrix();
        }

        /// <summary>
        /// The angle is in degrees and comes last here, while glRotated takes it first.
        /// </summary>
        public static void Rotate(double axis_x, double axis_y, double axis_z, double anlge)
        {
            Gl.glRotated(anlge, axis_x, axis_y, axis_z);
        }

        public static void Rotate(Vector3D axis, double angle)
        {
            Gl.glRotated(angle, axis.X, axis.Y, axis.Z);
        }

        public static void Translate(double x, double y, double z)
        {
            Gl.glTranslated(x, y, z);
        }

        public static void Translate(Vector3D offset)
        {
            Gl.glTranslated(offset.X, offset.Y, offset.Z);
        }

        public static void Scale(double all)
        {
            Gl.glScaled(all, all, all);
        }

        public static void Scale(double x, double y, double z)
        {
            Gl.glScaled(x, y, z);
        }

        public static void Scale(Vector3D scale)
        {
            Gl.glScaled(scale.X, scale.Y, scale.Z);
        }

        public static void RasterPosition(int x, int y)
        {
            Gl.glRasterPos2d(x, y);
        }

        public static void RasterPosition(int x, int y, int z)
        {
            Gl.glRasterPos3d(x, y, z);
        }

        /// <summary>
        /// A zero-size glBitmap with no data draws nothing but moves the raster position by x and y
        /// window pixels.
        /// </summary>
        public static void RasterPixelTranslate(int x, int y)
        {
            Gl.glBitmap(0, 0, 0.0f, 0.0f, x, y, null);
        }

        public static void RasterPosition(Vector3D pos)
        {
            // The point passes through the current modelview and projection matrices to become the
            // raster position.
            Gl.glRasterPos3d(pos.X, pos.Y, pos.Z);
        }
    }
}
