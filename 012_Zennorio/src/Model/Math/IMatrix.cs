/*
 * Describes a settings-serializable matrix of doubles with equality, element access as [row,
 * column], a read-only view and a copy.
 */
using System;
using Zennorio.ArborSonic3D.Utils;
using Zennorio.ArborSonic3D.Utils.IO.Settings;

namespace Zennorio.Model.Math
{
    public interface IMatrix : IEquatable<IMatrix>, ISettingSerializable
    {
        bool IsReadOnly { get; }
        int RowCount { get; }
        int ColumnCount { get; }
        double this[int row_index, int column_index] { get; set; }
        IMatrix AsReadOnly();
        IMatrix Copy();
    }
}
