/*
 * Turns a list of sensor coordinates into decoration slots, one per coordinate, each carrying a
 * single centered black Label with the coordinate's text. Changing the coordinates, font, z offset
 * or visibility flag rebuilds the slots through Update. IDecorable consumers see the slots through
 * a read-only view of the same list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Zennorio.Model.Math;
using static Zennorio.Model.OuterExtSensorPositions;

namespace Zennorio.View
{
	class SensorNamesHelper : IDecorable
	{
		readonly List<DecorationSlot> slots;
		readonly IList<DecorationSlot> readOnlySlots;
		IList<LayoutValue<Vector2D>> coordinates;
		IRasterFont font;
		double zOffset;
		bool alwaysVisible;
		readonly object syncLock = new object();

		public SensorNamesHelper()
		{
			this.slots = new List<DecorationSlot>();
			// The view wraps slots rather than copying it, so changes made by Update show through.
			this.readOnlySlots = this.slots.AsReadOnly();
		}

		public IList<LayoutValue<Vector2D>> SensorCoordinates
		{
			get
			{
				lock (syncLock)
				{
					return coordinates;
				}
			}
			set
			{
				lock (syncLock)
				{
					// The check is by reference, so editing the same list and assigning it again
					// does not trigger Update.
					if (!ReferenceEquals(coordinates, value))
					{
						coordinates = value;
						Update();
					}
				}
			}
		}

		public IRasterFont Font
		{
			get
			{
				lock (syncLock)
				{
					return font;
				}
			}
			set
			{
				if (!ReferenceEquals(font, value))
				{
					font = value;
					Update();
				}
			}
		}

		public double ZOffset
		{
			get
			{
				lock (syncLock)
				{
					return zOffset;
				}
			}
			set
			{
				// Only finite values of zero or more are accepted.
				if (double.IsNaN(value) || double.IsInfinity(value) || value < 0.0)
					throw new ArgumentOutOfRangeException("value", value, null);

				lock (syncLock)
				{
					if (zOffset != value)
					{
						zOffset = value;
						Update();
					}
				}
			}
		}

		public bool AlwaysVisible
		{
			get
			{
				lock (syncLock)
				{
					return alwaysVisible;
				}
			}
			set
			{
				if (alwaysVisible != value)
				{
					alwaysVisible = value;

					Update();
				}
			}
		}

		IList<DecorationSlot> IDecorable.Slots
		{
			get
			{
				return this.readOnlySlots;
			}
		}

		void Update()
		{
			lock (syncLock)
			{
				// A null or empty list removes all slots.
				if ((coordinates?.Count ?? 0) == 0)
				{
					slots.Clear();
					return;
				}

				// Existing slots are reused. With 5 slots and 3 coordinates the last 2 are
				// dropped; with 3 slots and 5 coordinates, 2 fresh ones are appended.
				while (slots.Count > coordinates.Count)
					slots.RemoveAt(slots.Count - 1);

				while (slots.Count < coordinates.Count)
				{
					DecorationSlot slot = new DecorationSlot();

					Decoration decoration = new Decoration(Vector3D.Null,
						new Label { TextAlignment = ContentAlignment.MiddleCenter, TextColor = Color.Black });

					slot.Decorations.Add(decoration);
					slots.Add(slot);
				}

				for (int i = 0; i < this.coordinates.Count; ++i)
				{
					LayoutValue<Vector2D> coordinate = this.coordinates[i];
					DecorationSlot slot = slots[i];

					slot.Position = (Vector3D)coordinate.Value;
					slot.Normal = slot.Position.Normalize();

					Decoration deco = slot.Decorations[0];
					deco.Offset = new Vector3D(0.0, 0.0, zOffset);
					// The cast holds because every slot built above carries a Label as the
					// renderer of its first decoration.
					Label label = (Label)deco.Renderer;
					label.AlwaysVisible = alwaysVisible;
					label.Font = font;
					label.Text = coordinate.Text;
				}
			}
		}
	}
}
