/*
 * Sets up the OpenGL projection and modelview matrices for a viewer at Position, turned by three
 * bounded angles. Callers run SetupProjection to load an orthographic or perspective projection
 * whose far plane is ViewDistance. They then run SetupPosition, which switches to the modelview
 * matrix and applies the rotation and translation. StoreProjection and RestoreProjection save and
 * restore the projection matrix on OpenGL's matrix stack and must be called in pairs; both leave
 * the modelview matrix current.
 */
using Tao.OpenGl;
using Zennorio.ArborSonic3D.Utils;
using Zennorio.Model.Math;

namespace Zennorio
{
    namespace View
    {
        public class Camera
        {
            public static void StoreProjection()
            {
                Gl.glMatrixMode(Gl.GL_PROJECTION);
                Gl.glPushMatrix();
                Gl.glMatrixMode(Gl.GL_MODELVIEW);
            }

            public static void RestoreProjection()
            {
                Gl.glMatrixMode(Gl.GL_PROJECTION);
                Gl.glPopMatrix();
                Gl.glMatrixMode(Gl.GL_MODELVIEW);
            }

            private double viewDist;

            public Camera()
            {
                Projection = CameraProjection.Perspective;
                AspectRatio = 1.0;
                viewDist = 100.0;
                // RotationX is bounded to -90..90 under the TakeBoundery policy, while Y and Z
                // cover -180..180 with ContinueCircular.
                RotationX = new BoundedVariable(-90.0, 90.0, OutOfRangePolicy.TakeBoundery);
                RotationY = new BoundedVariable(-180.0, +180.0, OutOfRangePolicy.ContinueCircular);
                RotationZ = new BoundedVariable(-180.0, +180.0, OutOfRangePolicy.ContinueCircular);
            }

            public double ViewDistance
            {
                get
                {
                    return viewDist;
                }
                set
                {
                    // The near plane is fixed at 1.0 in SetupProjection, so the far distance must
                    // be larger than it.
                    if (value <= 1.0)
                        throw new System.ArgumentOutOfRangeException("ViewDistance must be greater then one (1).");
                    viewDist = value;
                }
            }

            public CameraProjection Projection
            {
                get;
                set;
            }

            public double AspectRatio
            {
                get;
                set;
            }

            public Zennorio.Model.Math.Vector3D Position
            {
                get;
                set;
            }

            public BoundedVariable RotationX
            {
                get;
                private set;
            }

            public BoundedVariable RotationY
            {
                get;
                private set;
            }

            public BoundedVariable RotationZ
            {
                get;
                private set;
            }

            /// <summary>
            /// Leaves GL_PROJECTION as the current matrix mode; SetupPosition switches back to
            /// modelview.
            /// </summary>
            public void SetupProjection()
            {
                Gl.glMatrixMode(Gl.GL_PROJECTION);
                Gl.glLoadIdentity();
                switch (Projection)
                {
                    case CameraProjection.Orthogonal:
                        // The view volume is AspectRatio wide and 1 high, centred on the view
                        // axis; for example, AspectRatio 1.5 spans x from -0.75 to 0.75.
                        Gl.glOrtho(-AspectRatio / 2.0, AspectRatio / 2.0, -0.5, 0.5, 1.0, viewDist);
                        break;
                    case CameraProjection.Perspective:
                        // A 45 degree vertical field of view.
                        Glu.gluPerspective(45.0, AspectRatio, 1.0, viewDist);
                        break;
                    default:
                        throw new System.NotImplementedException("CameraProjection not implemented yet.");
                }

                Gl.glClearDepth(viewDist);
            }

            public void SetupPosition()
            {
                Gl.glMatrixMode(Gl.GL_MODELVIEW);
                Gl.glLoadIdentity();
                // OpenGL applies these to vertices in reverse order: the world is first moved by
                // -Position, then turned about Y, then about X, then about Z.
                Gl.glRotated((double)RotationZ, 0.0, 0.0, 1.0);
                Gl.glRotated((double)RotationX, 1.0, 0.0, 0.0);
                Gl.glRotated((double)RotationY, 0.0, 1.0, 0.0);
                Gl.glTranslated(-Position.X, -Position.Y, -Position.Z);
            }
        }
    }
}
