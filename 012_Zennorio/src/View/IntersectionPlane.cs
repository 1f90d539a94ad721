/*
 * Builds a frozen plane whose normal is the X axis rotated about Z by a rotation given in degrees,
 * passing through normal times offset. The rotation is wrapped before it is stored: -90 becomes
 * 270, while exactly 360 stays 360.
 */
using System;
using Zennorio.Model.Math;


namespace Zennorio.View
{
    class IntersectionPlane
    {
        public IntersectionPlane(double rotation, double offset)
        {
            while (rotation < 0) rotation += 360;
            while (rotation > 360) rotation -= 360;

            this.Rotation = rotation;
            this.Offset = offset;

            Vector3D normal = new Vector3D(1, 0, 0).Rotate(Dim.Z, this.Rotation * System.Math.PI / 180);
            this.Plane = new Model.Plane(normal * offset, normal, 0);
            this.Plane.Freeze();
        }

        public double Rotation { get; private set; }
        public double Offset { get; private set; }
        public Model.Plane Plane { get; private set; }
    }
}
