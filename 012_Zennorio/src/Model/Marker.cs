/*
 * Identified 3D point with value equality on both its id and its position.
 */
using System;
using System.Numerics;
using Zennorio.Model.Math;
using Zennorio.ArborSonic3D.Utils;
using Zennorio.ArborSonic3D.Utils.Validation;

namespace Zennorio.Model
{
#pragma warning disable CS0660, CS0661 // A típus egyenlőségvizsgálatot határoz meg, de nem fedi le az Object.GetHashCode(), illetve a ! =
    internal class Marker : IEquatable<Marker>
#pragma warning restore CS0660, CS0661 // A típus egyenlőségvizsgálatot határoz meg, de nem fedi le az Object.GetHashCode(), illetve a ! =
    {
        public Marker(int id, Vector3D position)
        {
            Id = id;
            Position = position;
        }

        /// <summary>
        /// Id -1 marks a marker created from a bare position.
        /// </summary>
        public Marker(Vector3D vector) : this(-1, vector)
        {
        }

        public int Id { get; private set; }
        public Vector3D Position { get; private set; }

        public bool Equals(Marker other)
        {
            // Both Id and Position must match; Position is compared with Vector3D's == operator.
            return other != null && this.Id == other.Id && this.Position == other.Position;
        }
    }
}
