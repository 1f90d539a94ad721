/*
 * Immutable holders that pair a "regular" and a "full" value of one type, and build on each other.
 * BlindDataPair rejects null for reference and nullable types. The sensor subclass adds a
 * non-empty, read-only list of byte-valued layout entries, converted from layout values of any
 * element type. BlindMatrices applies this to IMatrix and can give a read-only view.
 * BlindTimeRowMatrix joins time-row pairs with their matrices, and FilteredBlindTimeRowMatrix
 * holds an auto-filtered and an unfiltered copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zennorio.Model.Math;
using static Zennorio.Model.OuterExtSensorPositions;
using static Zennorio.Model.TimeRows;

namespace Zennorio
{
    public class BlindDataPair<T>
    {
        /// <summary>
        /// Computed once per closed generic type. For example, false for int, true for int? and for
        /// string.
        /// </summary>
        private static readonly bool CanBeNull;
        static BlindDataPair()
        {
            Type type = typeof(T);
            CanBeNull = !type.IsValueType || Nullable.GetUnderlyingType(type) != null;
        }

        public BlindDataPair(T regular, T full)
        {
            // Skipped for non-nullable value types, whose values can never be null.
            if(CanBeNull)
            {
                if(regular == null) throw new ArgumentNullException("regular");
                if(full == null) throw new ArgumentNullException("full");
            }
            Regular = regular;
            Full = full;
        }

        public T Regular { get; }
        public T Full { get; }
    }

    public class BlindDataPairWithSensors<T> : BlindDataPair<T>
    {
        public BlindDataPairWithSensors(T regular, T full, IList<LayoutValue<byte>> fullSensorList)
            :base(regular, full)
        {
            if(fullSensorList == null || fullSensorList.Count == 0)
                throw new ArgumentException("No sensors!");
            // A list that is already read-only is kept as is. Otherwise it is copied, so later
            // changes to the caller's list do not show through FullSensors.
            FullSensors = fullSensorList.IsReadOnly ? fullSensorList : fullSensorList.ToList().AsReadOnly();
        }

        public static BlindDataPairWithSensors<T> From<U>(T regular, T full, IList<LayoutValue<U>> fullSensorList)
        {
            return new BlindDataPairWithSensors<T>(regular, full, ToFullSensors(fullSensorList));
        }

        internal static IList<LayoutValue<byte>> ToFullSensors<U>(IList<LayoutValue<U>> values)
        {
            // Keeps Kind, Index, Text and both irregular indices of each entry, but passes 0 as
            // the fourth constructor argument instead of anything taken from lv. A null list makes
            // Select throw ArgumentNullException.
            return values.Select(lv => new LayoutValue<byte>(lv.Kind, lv.Index, lv.Text, 0, lv.IrregularIndex1, lv.IrregularIndex2)).ToList().AsReadOnly();
        }

        public IList<LayoutValue<byte>> FullSensors { get; }
    }

    public class BlindMatrices : BlindDataPairWithSensors<IMatrix>
    {
        public BlindMatrices(IMatrix regular, IMatrix full, IList<LayoutValue<byte>> fullSensors)
            : base(regular, full, fullSensors) { }

        public static BlindMatrices From<T>(IMatrix regular, IMatrix full, IList<LayoutValue<T>> fullSensors)
        {
            return new BlindMatrices(regular, full, ToFullSensors(fullSensors));
        }

        public BlindMatrices AsReadOnly()
        {
            // Returns the same instance when both matrices are already read-only, avoiding a new
            // wrapper.
            if(Regular.IsReadOnly && Full.IsReadOnly)
                return this;
            // The sensor list is shared with the new object, which is safe because it is already
            // read-only.
            return new BlindMatrices(Regular.AsReadOnly(), Full.AsReadOnly(), FullSensors);
        }
    }

    public class BlindTimeRowMatrix
    {
        internal BlindTimeRowMatrix(BlindDataPair<NullableRow[][]> rows, BlindMatrices bm)
        {
            TimeRows = rows ?? throw new ArgumentNullException("rows");
            Matrix = bm ?? throw new ArgumentNullException("bm");
        }

        public BlindDataPair<NullableRow[][]> TimeRows { get; }
        public BlindMatrices Matrix { get; }
    }

    public class FilteredBlindTimeRowMatrix
    {
        internal FilteredBlindTimeRowMatrix(BlindTimeRowMatrix autoFiltered, BlindTimeRowMatrix unfiltered)
        {
            AutoFiltered = autoFiltered ?? throw new ArgumentNullException("autoFiltered");
            Unfiltered = unfiltered ?? throw new ArgumentNullException("unfiltered");
        }

        public BlindTimeRowMatrix AutoFiltered { get; }
        public BlindTimeRowMatrix Unfiltered { get; }

        /// <summary>
        /// Always builds new objects, but only the matrices are wrapped read-only. The TimeRows
        /// arrays are shared as they are.
        /// </summary>
        public FilteredBlindTimeRowMatrix AsReadOnly()
        {
            return new FilteredBlindTimeRowMatrix(
                new BlindTimeRowMatrix(AutoFiltered.TimeRows, AutoFiltered.Matrix.AsReadOnly()),
                new BlindTimeRowMatrix(Unfiltered.TimeRows, Unfiltered.Matrix.AsReadOnly())
            );
        }
    }
}
