/*
 * Pairs an integer id with a Vector3D position, and the single-vector constructor uses id -1. Two
 * markers are equal when their ids match and their positions compare equal with ==; null is never
 * equal.
 */
using Zennorio.Model.Math;
using System;

namespace Zennorio.Model
{
    public class Marker : IEquatable<Marker>
    {
        public Marker(int id, Vector3D position)
        {
            Id = id;
            Position = position;
        }

        public Marker(Vector3D vector) : this(-1, vector)
        {
        }

        public int Id { get; private set; }
        public Vector3D Position { get; private set; }

        #region IEquatable<Marker> Members

        public bool Equals(Marker other)
        {
            return (other != null) && (Id == other.Id) && (Position == other.Position);
        }

        #endregion
    }
}
