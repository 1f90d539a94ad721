/*
 * Describes a matrix of doubles addressed by row and column index that can be compared, serialized
 * as a setting, deep-copied or turned into a read-only instance.
 */
using Zennorio.ArborSonic3D.Utils.IO.Settings;
using JetBrains.Annotations;
using System;

namespace Zennorio.Model.Math
{
    public interface IMatrix : IEquatable<IMatrix>, ISettingSerializable
    {
        bool IsReadOnly { get; }
        int RowCount { get; }
        int ColumnCount { get; }
    
        double this[int row_index, int column_index] { get; set; }

        [Pure]
        [NotNull]
        IMatrix AsReadOnly();

        /// <summary>
        /// Clone
        /// </summary>
        [Pure]
        [NotNull]
        IMatrix Copy();
    }
}
