/*
 * Keeps one decoration slot per sensor coordinate, each with a single label showing the
 * coordinate's text at its position. Every setter that changes a value calls Update, which resizes
 * the slot list to the coordinate count, reusing existing slots, and rewrites each slot's
 * position, normal, label offset, font, visibility and text. Consumers see the slots through a
 * read-only wrapper.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using Zennorio.F3DModel.Velocity;
using Zennorio.Model;
using Zennorio.Model.Math;
using Zennorio.Model.OuterExtSensorLayout;

namespace Zennorio.View
{
	public class SensorNamesHelper : IDecorable
	{
		readonly List<DecorationSlot> slots;
		readonly IList<DecorationSlot> readOnlySlots;

		IList<Value<Vector2D>> coordinates;
		Font font;
		double zOffset;
		bool alwaysVisible;
		readonly object syncLock = new object();


		public SensorNamesHelper()
		{
			slots = new List<DecorationSlot>();
			// A wrapper, not a copy, so later changes to slots show through IDecorable.Slots.
			readOnlySlots = slots.AsReadOnly();
		}


		public IList<Value<Vector2D>> SensorCoordinates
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
					// Compared by reference: changing the same list's items and assigning it again
					// does not refresh the labels.
					if (ReferenceEquals(coordinates, value))
					{
						return;
					}
					coordinates = value;
					Update();
				}
			}
		}


		public Font Font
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
				if (ReferenceEquals(font, value))
				{
					return;
				}
				font = value;
				Update();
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
				if (Double.IsNaN(value) || Double.IsInfinity(value) || value < 0)
				{
					throw new ArgumentOutOfRangeException(nameof(value), value, null);
				}
				lock (syncLock)
				{
					if (zOffset == value)
					{
						return;
					}
					zOffset = value;
					Update();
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
				if (alwaysVisible == value)
				{
					return;
				}
				alwaysVisible = value;
				Update();
			}
		}


		IList<DecorationSlot> IDecorable.Slots
		{
			get
			{
				return readOnlySlots;
			}
		}


		void Update()
		{
			lock (syncLock)
			{
				if (coordinates == null || coordinates.Count == 0)
				{
					slots.Clear();
					return;
				}
				// With 5 slots and 3 coordinates the last two slots are removed; with 3 slots and
				// 5 coordinates two new ones are appended, each holding a black, centered label at
				// the origin until the loop below places it.
				while (slots.Count > coordinates.Count)
				{
					slots.RemoveAt(slots.Count - 1);
				}
				while (slots.Count < coordinates.Count)
				{
					var newSlot = new DecorationSlot();
					var newDecoration =
						new Decoration(
							Model.Math.Vector3D.Null,
							new Label {
								TextAlignment = ContentAlignment.MiddleCenter,
								TextColor = Color.Black
							});
					newSlot.Decorations.Add(newDecoration);
					slots.Add(newSlot);
				}
				for (int j = 0; j < coordinates.Count; j++)
				{
					Value<Vector2D> coordinate = coordinates[j];
					DecorationSlot slot = slots[j];
					slot.Position = (Vector3D)coordinate.Val;
					// The normal points from the origin toward the sensor, and the label sits
					// zOffset along the decoration's Z.
					slot.Normal = slot.Position.Normalize();
					Decoration decoration = slot.Decorations[0];
					decoration.Offset = new Vector3D(0, 0, zOffset);
					var label = (Label)decoration.Renderer;
					label.AlwaysVisible = alwaysVisible;
					label.Font = font;
					label.Text = coordinate.Text;
				}
			}
		}
	}
}
