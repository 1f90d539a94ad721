/*
 * Defines layout entries that pair a kind, an index, a label and two extra indices with a generic
 * value. Entries are immutable, so WithValue and the copy constructor build a new entry that keeps
 * every field except the value.
 */
using System;
using System.Globalization;
using System.Linq;
using Zennorio.Common;
using Mechanical.Collections;
using Mechanical.Conditions;
using Mechanical.Core;

namespace Zennorio.Model
{
	public static partial class OuterExtSensorLayout
	{
		public enum RawDataKind
		{
			RegularSensor,
			BlindSensor,
			Other
		}

		public partial struct Value<T>
		{
			public Value<T> WithValue(T newValue) { return new Value<T>(this, newValue); }
		public Value(RawDataKind kind, int index, string text, T val, int irregularIndex1, int irregularIndex2)
		{
			Kind = kind;
			Index = index;
			Text = text;
			Val = val;
			IrregularIndex1 = irregularIndex1;
			IrregularIndex2 = irregularIndex2;
		}

		public Value(Value<T> oldLayoutValue, T newValue)
			: this(
				oldLayoutValue.Kind,
				oldLayoutValue.Index,
				oldLayoutValue.Text,
				newValue,
				oldLayoutValue.IrregularIndex1,
				oldLayoutValue.IrregularIndex2)
		{ }

		public RawDataKind Kind { get; }
			public int Index { get; }
			public string Text { get; }
			public int IrregularIndex1 { get; }
			public int IrregularIndex2 { get; }
			public T Val { get; }

			public override string ToString()
			{
				string valStr;
				// Formattable values such as doubles use the round-trip "R" format with the
				// invariant culture, so the text does not depend on local separators.
				if (Val is IFormattable formattable)
				{
					valStr = formattable.ToString("R", CultureInfo.InvariantCulture);
				}
				else
				{
					valStr = Val.ToString();
				}

				return Text + ": " + valStr;
			}
		}
	}
}
