/*
 * Builds a velocity map for a standard velocity-map content and keeps a list of measuring rulers
 * that round-trip through the settings tree. The type's Create links each new content's
 * MapResolution to the type's own resolution. CalculateMap takes the regularized times, centimetre
 * distances, plane coordinates and minimum line velocity from the base class. It rebuilds each
 * off-diagonal time from a clamped velocity and runs the result through an inverse Radon pipeline,
 * whose velocity map and homographies become the outputs. A missing input or a size mismatch sets
 * all three outputs to null.
 */
using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.DataFlow;
using Zennorio.Model;
using Zennorio.Model.Math;
using Zennorio.Model.OuterExtSensorPositions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Zennorio.Content
{
	public class StdVelocityMapContentType : VelocityMapContentType
	{
		public override Content Create()
		{
			StdVelocityMapContent res = new StdVelocityMapContent(this);
			// The resolution is linked before the content is returned, so the new content starts
			// out wired to the type's map_resolution.
			res.MapResolution.Connect(map_resolution);
			return res;
		}
	}

	public class StdVelocityMapContent : VelocityMapContent
	{
		public class Ruler
		{
			public Vector2D Point1Cm { get; set; }
			public Vector2D Point2Cm { get; set; }

			#region (De)serialization
			/// <summary>
			/// The round-trip format with the invariant culture writes (1.5, -2) as "1.5;-2", which
			/// TryParse reads back to the same doubles.
			/// </summary>
			private static string ToString(Vector2D v)
				=> string.Format(CultureInfo.InvariantCulture, "{0:R};{1:R}", v.X, v.Y);

			private static bool TryParse(string str, out Vector2D v)
			{
				// A null string gives -1 and fails like one with no separator. Only the first ';'
				// splits, so "1;2;3" leaves "2;3" for Y, which then fails to parse.
				int sepIdx = str?.IndexOf(';') ?? -1;
				
				if (sepIdx == -1)
				{
					v = default;
					return false;
				}

				string strX = str.Substring(0, sepIdx);
				string strY = str.Substring(sepIdx + 1);

				if (!double.TryParse(strX, NumberStyles.Float, CultureInfo.InvariantCulture, out double x)
					|| !double.TryParse(strY, NumberStyles.Float, CultureInfo.InvariantCulture, out double y))
				{
					v = default;
					return false;
				}

				v = new Vector2D(x, y);

				return true;
			}

			private static Vector2D ParsePoint(string str)
			{
				if (TryParse(str, out Vector2D v))
				{
					return v;
				}

				throw new FormatException($"Failed to parse ruler point: \"{str}\"!");
			}

			public void SaveTo(SettingArrayOfObjects array)
			{
				SettingObject obj = array.Add();
				obj.AddValue("Point1").Write(ToString(Point1Cm));
				obj.AddValue("Point2").Write(ToString(Point2Cm));
			}

			/// <summary>
			/// A malformed point throws FormatException from ParsePoint instead of skipping the
			/// ruler, which aborts the whole SerializedState load.
			/// </summary>
			public static Ruler LoadFrom(SettingObject obj)
			{
				string p1Str = obj.GetValue("Point1").ReadString();
				string p2Str = obj.GetValue("Point2").ReadString();

				Vector2D p1 = ParsePoint(p1Str);
				Vector2D p2 = ParsePoint(p2Str);

				return new Ruler { Point1Cm = p1, Point2Cm = p2 };
			}
			#endregion
		}

		private readonly List<Ruler> _rulers = new List<Ruler>();

		/// <summary>
		/// Exposes the backing list itself, so edits made through it are what the SerializedState
		/// getter writes out.
		/// </summary>
		public IList<Ruler> Rulers => _rulers;

		public IDataLink<ProjectOptions> ProjectOptions { get; private set; }

		#region (De)serialization
		public override ISettingNode SerializedState
		{
			get
			{
				SettingObject obj = new SettingObject();

				SettingArrayOfObjects rulersArray = obj.AddArrayOfObjects("Rulers");
				foreach (Ruler ruler in Rulers)
				{
					ruler.SaveTo(rulersArray);
				}

				return obj;
			}
			set
			{
				// Clearing first means a null state, or a state without a "Rulers" entry, leaves
				// no rulers.
				Rulers.Clear();

				if (value == null)
				{
					return;
				}

				SettingObject obj = (SettingObject)value;

				if (obj.ContainsKey("Rulers"))
				{
					foreach (SettingObject rulerObj in obj.GetArrayOfObjects("Rulers"))
					{
						Rulers.Add(Ruler.LoadFrom(rulerObj));
					}
				}
			}
		}
		#endregion

		public void MarkContentAsChanged()
		{
			OnHardDataChanged();
		}

		protected internal StdVelocityMapContent(StdVelocityMapContentType type) : base(type)
		{
			RegisterDataFlowProperty(ProjectOptions = new DataLink<ProjectOptions>(), false, false);
		}

		protected override void OnDataLinksConnected()
		{
			base.OnDataLinksConnected();
		}

		protected override void CalculateMap()
		{
			// Either may be null here, but the IsValid checks below run before any size
			// comparison, so the && chain stops before they are dereferenced.
			IMatrix unclampedTime = RegularizedTimes.IsValid ? RegularizedTimes.Value.Full : null;
			IMatrix blindDistances = DistancesInCM.IsValid ? DistancesInCM.Value.Full : null;

			// Both matrices must be square with one row per plane coordinate; for example, 12
			// sensors need 12x12 times and distances.
			if (PlaneCoordinates.IsValid
				&& RegularizedTimes.IsValid
				&& MapResolution.IsValid
				&& DistancesInCM.IsValid
				&& MinRawLineVelocityInMps.IsValid
				&& ProjectOptions.IsValid
				&& unclampedTime.ColumnCount == PlaneCoordinates.Value.Count
				&& unclampedTime.RowCount == PlaneCoordinates.Value.Count
				&& unclampedTime.RowCount == blindDistances.RowCount
				&& unclampedTime.ColumnCount == blindDistances.ColumnCount)
			{
				IMatrix clampedTime = GetClampedTimeMatrix(unclampedTime, blindDistances);

				var inverseRadon = new InverseRadon(PlaneCoordinates.Value.Select(lv => lv.Value).ToList(), MapResolution.Value);
				inverseRadon.RegularizedTimes = clampedTime;
				inverseRadon.RadonTransform();
				inverseRadon.Filtering();
				inverseRadon.BackProject(1.025);
				inverseRadon.Blur(1);
				inverseRadon.Rescale();
				inverseRadon.InvertMap(ProjectOptions.Value.Sensors.MaxVelocityMps);

				map.Value = inverseRadon.VelocityMap.AsReadOnly();
				map2plane.Value = inverseRadon.Map2PlaneHomography.AsReadOnly();
				plane2map.Value = (inverseRadon.Map2PlaneHomography as GeneralMatrix).Inverse().AsReadOnly();
			}
			else
			{
				map.Value = null;
				map2plane.Value = null;
				plane2map.Value = null;
			}
		}

		/// <summary>
		/// Diagonal entries are copied unchanged, and every other entry is replaced by the travel
		/// time over the stored distance at the clamped velocity.
		/// </summary>
		private IMatrix GetClampedTimeMatrix(IMatrix unclampedTime, IMatrix distances)
		{
			double FromCmToM(double cm) => cm / 100;
			double FromSecToUSec(double sec) => sec * 1e6;

			IMatrix clampedVelocity = VelocityGraphContent.GetClampedVelocityMatrix(unclampedTime, distances, MinRawLineVelocityInMps.Value);
			GeneralMatrix clampedTime = new GeneralMatrix(unclampedTime.RowCount, unclampedTime.ColumnCount);

			for (int r = 0; r < unclampedTime.RowCount; ++r)
			{
				for (int c = 0; c < unclampedTime.ColumnCount; ++c)
				{
					if (r == c)
					{
						clampedTime[r, c] = unclampedTime[r, c];
						continue;
					}

					double metersDistance = FromCmToM(distances[r, c]);
					// For example, 50 cm becomes 0.5 m, and at a clamped 1000 m/s that gives
					// 0.0005 s, stored as 500 microseconds.
					double unclampedTimeSec = metersDistance / clampedVelocity[r, c];
					double unclampedTimeUSec = FromSecToUSec(unclampedTimeSec);
					clampedTime[r, c] = unclampedTimeUSec;
				}
			}

			return clampedTime.AsReadOnly();
		}
	}
}
