/*
 * Serializable, equatable matrix of doubles indexed by row then column. It can report whether it
 * is read-only, return a read-only form and copy itself.
 */
using System;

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
