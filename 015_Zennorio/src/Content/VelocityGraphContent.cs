/*
 * Turns distance and regularized travel-time matrices into a velocity graph in metres per second,
 * clamped from below by a minimum line velocity. Once the data links are connected, a change to
 * any of the three inputs reruns UpdateGraph. UpdateGraph converts both the regular and the full
 * matrices through GetClampedVelocityMatrix. It publishes the pair read-only on Graph, together
 * with the full sensor set taken from the times. Graph is set to null whenever an input is invalid
 * or the matrix shapes differ.
 */
using System;
using System.Collections.Generic;
using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.Model;
using Zennorio.Model.Math;
using Zennorio.DataFlow;
using Zennorio.Model.OuterExtSensorPositions;

namespace Zennorio.Content
{
	public class VelocityGraphContent : Content
	{
		public IDataLink<BlindMatrices> Distances { get; private set; }
		public IDataLink<BlindMatrices> RegularizedTimes { get; private set; }
		public IDataProvider<BlindMatrices> Graph => graph;
		public IDataLink<double> MinRawLineVelocityInMps { get; }

		#region Implementation
		protected internal VelocityGraphContent(VelocityGraphContentType type) : base(type)
		{
			RegisterDataFlowProperty(Distances = new DataLink<BlindMatrices>(), isPrimary: false);
			RegisterDataFlowProperty(RegularizedTimes = new DataLink<BlindMatrices>(), isPrimary: false);
			RegisterDataFlowProperty(graph = new DataInput<BlindMatrices>(), isPrimary: false, isDerived: true);
			RegisterDataFlowProperty(MinRawLineVelocityInMps = new DataLink<double>(), isPrimary: false);
		}

		/// <summary>
		/// Works element by element: the distance in cm is divided by 100 and the time in µs is
		/// multiplied by 1e-6, giving m/s. For example, 50 cm over 250 µs gives 0.5 / 0.00025 =
		/// 2000 m/s. Returns null unless both matrices have the same row and column counts.
		/// </summary>
		public static IMatrix GetClampedVelocityMatrix(IMatrix regTimes, IMatrix distances, 
			double minLineVelocityMps)
		{
			double FromCmToM(double cm) => cm / 100.0;
			double FromUSecToSec(double usec) => usec * 0.000001;

			if (regTimes.ColumnCount == distances.ColumnCount && regTimes.RowCount == distances.RowCount)
			{
				var velocity = new GeneralMatrix(distances.ColumnCount, distances.RowCount);
				for (int row = 0; row != distances.RowCount; ++row)
				{
					for (int col = 0; col != distances.ColumnCount; ++col)
					{
						// A zero time gives positive infinity, or NaN when the distance is also
						// zero; neither compares below the floor, so both pass through unclamped.
						velocity[row, col] = FromCmToM(distances[row, col]) / FromUSecToSec(regTimes[row, col]);
						if (velocity[row, col] < minLineVelocityMps)
							velocity[row, col] = minLineVelocityMps;
					}
				}

				return velocity;
			}

			return null;
		}
		#endregion

		#region Graph
		private readonly DataInput<BlindMatrices> graph;

		/// <summary>
		/// Raising Changed right after each subscription makes the graph compute at once from
		/// whatever the links already hold.
		/// </summary>
		protected override void OnDataLinksConnected()
		{
			Distances.Changed += OnGraphDepsChanged;
			Distances.RaiseChanged();
			RegularizedTimes.Changed += OnGraphDepsChanged;
			RegularizedTimes.RaiseChanged();
			MinRawLineVelocityInMps.Changed += OnGraphDepsChanged;
			MinRawLineVelocityInMps.RaiseChanged();
		}

		private void OnGraphDepsChanged(object sender, EventArgs e)
		{
			UpdateGraph();
		}

		private void UpdateGraph()
		{
			if (Distances.IsValid && RegularizedTimes.IsValid && MinRawLineVelocityInMps.IsValid)
			{
				var velocity_regults = GetClampedVelocityMatrix(RegularizedTimes.Value.Regular,
					Distances.Value.Regular, MinRawLineVelocityInMps.Value);

				var velocity_all = GetClampedVelocityMatrix(RegularizedTimes.Value.Full,
					Distances.Value.Full, MinRawLineVelocityInMps.Value);

				if (velocity_regults != null && velocity_all != null)
				{
					// Both the regular and the full matrices must convert for a graph to be
					// published; otherwise execution falls through to the null assignment.
					graph.Value = new BlindMatrices(velocity_regults, velocity_all, RegularizedTimes.Value.FullSensors)
						.AsReadOnly();
					return;
				}
			}

			graph.Value = null;
		}
		#endregion

		/// <summary>
		/// The graph is fully derived from links, so an empty setting object is written and any
		/// incoming state is ignored.
		/// </summary>
		public override ISettingNode SerializedState
		{
			get => new SettingObject();
			set { }
		}
	}
}
