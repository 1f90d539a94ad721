using System;
using Zennorio.ArborSonic3D.Utils;
using Zennorio.Model.Math;
using Tao.OpenGl;

namespace Zennorio.View
{
	/// <summary>
	/// Describes a camera in scene.
	/// </summary>
	public class Camera
	{
		#region Initialization

		/// <summary>
		/// Initializes a basic camera configuration
		/// </summary>
		public Camera()
		{
			Projection = CameraProjection.Perspective;
			// set default
			AspectRatio = 1.0;
			// Must stay above 1, the near clip plane used in SetupProjection.
			viewDist = 100.0;
			// set rotation default state
			RotationX = new BoundedVariable(-90, 90, OutOfRangePolicy.ClipBounded);
			RotationY = new BoundedVariable(-180, 180, OutOfRangePolicy.RounBounded);
			RotationZ = new BoundedVariable(-180, 180, OutOfRangePolicy.RounBounded);
		}

		#endregion

		#region States

		/// <summary>
		/// Stores current projection matrix.
		/// </summary>
		public static void StoreProjection()
		{
			// Leaves the modelview matrix active, which the rest of the drawing code expects.
			Gl.glMatrixMode(Gl.GL_PROJECTION);
			Gl.glPushMatrix();
			Gl.glMatrixMode(Gl.GL_MODELVIEW);
		}

		/// <summary>
		/// Restores current projection matrix.
		/// </summary>
		public static void RestoreProjection()
		{
			Gl.glMatrixMode(Gl.GL_PROJECTION);
			Gl.glPopMatrix();
			Gl.glMatrixMode(Gl.GL_MODELVIEW);
		}

		#endregion

		#region Setup

		/// <summary>
		/// Gets or sets the distance of view.
		/// </summary>
		public double ViewDistance
		{
			get
			{
				return viewDist;
			}
			set
			{
				// The far plane must lie beyond the near plane at 1.
				if (value <= 1.0)
				{
					throw new ArgumentOutOfRangeException("ViewDistance must be greater then one (1).");
				}
				viewDist = value;
			}
		}

		/// <summary>
		/// Gets or sets the camera projection.
		/// </summary>
		public CameraProjection Projection { get; set; }

		/// <summary>
		/// Gets or sets the aspect ratio.
		/// </summary>
		public double AspectRatio { get; set; }

		/// <summary>
		/// Gets or sets the position of camera.
		/// </summary>
		public Vector3D Position { get; set; }

		/// <summary>
		/// Gets the X rotation of camera.
		/// </summary>
		public BoundedVariable RotationX { get; private set; }

		/// <summary>
		/// Gets the Y rotation of camera.
		/// </summary>
		public BoundedVariable RotationY { get; private set; }

		/// <summary>
		/// Gets the Z rotation of camera.
		/// </summary>
		public BoundedVariable RotationZ { get; private set; }

		#endregion

		#region OpenGL

		/// <summary>
		/// Sets up the camera's projection matrix.
		/// For view matrix use SetupPosition().
		/// </summary>
		public void SetupProjection()
		{
			// setup projection
			Gl.glMatrixMode(Gl.GL_PROJECTION);
			Gl.glLoadIdentity();
			switch (Projection)
			{
				case CameraProjection.Orthogonal:
					// The view is one unit tall and AspectRatio units wide, centred on the axis.
					Gl.glOrtho(
						-AspectRatio / (double)2 /* left */,
						 AspectRatio / (double)2 /* right */,
						-0.5 /* bottom */,
						+0.5 /* top*/,
						+1 /* +1 for near (z distance of near clip plane) */,
						 viewDist /* far */);
					break;
				case CameraProjection.Perspective:
					Glu.gluPerspective(
						45.0 /* wide in degrees */,
						AspectRatio /* AspectRatio (width / height) */,
						+1 /* +1 for near (z distance of near clip plane) */,
						viewDist /* far */);
					break;
				default:
					throw new NotImplementedException("CameraProjection not implemented yet.");
			}
			// Clear depth takes values in [0; 1], so any view distance above 1 is stored as 1.
			Gl.glClearDepth(viewDist);
		}

		/// <summary>
		/// Sets up the camera's view matrix.
		/// For projection matrix use SetupProjection().
		/// </summary>
		public void SetupPosition()
		{
			// setup
			Gl.glMatrixMode(Gl.GL_MODELVIEW);
			Gl.glLoadIdentity();

			// The order is roll, then pitch, then yaw, then the inverse translation. Changing this
			// order changes how the rotations combine.
			Gl.glRotated(RotationZ, 0.0, 0.0, 1.0);
			Gl.glRotated(RotationX, 1.0, 0.0, 0.0);
			Gl.glRotated(RotationY, 0.0, 1.0, 0.0);
			Gl.glTranslated(-Position.X, -Position.Y, -Position.Z);

		}

		#endregion

		#region Variables

		private double viewDist;

		#endregion
	}
}
