using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.DataFlow;
using Zennorio.DataFlow.Validators;
using Zennorio.Model;
using System;
using Double = Zennorio.DataFlow.Validators.Double;

namespace Zennorio.Content
{
	/// <summary>
	/// Represents a type of a statical content.
	/// </summary>
	public class StaticalContentType : ContentType
	{
		/// <summary>
		/// Creates a statical content instance.
		/// </summary>
		/// <returns>A statical content instance.</returns>
		public override Content Create()
		{
			return new StaticalContent(this);
		}
	}

	/// <summary>
	/// Represents a statical content.
	/// </summary>
	public class StaticalContent : Content
	{
		/// <summary>
		/// Gets the yield strength.
		/// </summary>
		public IDataLink<double> YieldStrength { get; private set; }
		/// <summary>
		/// Gets the plane.
		/// </summary>
		public IDataLink<Plane> Plane { get; private set; }
		/// <summary>
		/// Gets the momentum provider.
		/// </summary>
		public IDataLink<IMomentumProvider> MomentumProvider { get; private set; }
		/// <summary>
		/// Gets the moment.
		/// </summary>
		public IDataProvider<double> Moment => moment;
		/// <summary>
		/// Gets the max stress value.
		/// </summary>
		public IDataLink<double> MaxStressValue { get; private set; }
		/// <summary>
		/// Gets the safety factor.
		/// <para>Safety Factor = 1 - (Actual stress)/(Yield stress)</para>
		/// </summary>
		public IDataProvider<double> SafetyFactor => safety_factor;

		public override ISettingNode SerializedState
		{
			get => new SettingObject();
			set {  }
		}

		private DataInput<double> moment;
		private DataInput<double> safety_factor;

		/// <summary>
		/// Initializes a new instance of the <see cref="StaticalContent"/> class.
		/// </summary>
		/// <param name="type">The type of the statical content.</param>
		protected internal StaticalContent(StaticalContentType type) : base(type)
		{
			RegisterDataFlowProperty(YieldStrength = new DataLink<double>(), false, false);
			RegisterDataFlowProperty(Plane = new DataLink<Plane>(), false, false);
			RegisterDataFlowProperty(MomentumProvider = new DataLink<IMomentumProvider>(), false, false);

			RegisterDataFlowProperty(
				moment = new DataInput<double>
				{
					Validator = Double.NonNegative
				},
				false, true);

			RegisterDataFlowProperty(MaxStressValue = new DataLink<double>(), false, false);

			RegisterDataFlowProperty(
				safety_factor = new DataInput<double>
				{
					Validator = Double.NonNegative
				},
				false, true);
		}
		protected override void OnDataLinksConnected()
		{
			// Yield strength and max stress drive the safety factor; plane and momentum provider
			// drive the moment; the two chains are independent.
			YieldStrength.Changed += OnSafetyFactorDepsChanged;
			YieldStrength.RaiseChanged();

			Plane.Changed += OnMomentDepsChanged;
			Plane.RaiseChanged();
			MomentumProvider.Changed += OnMomentDepsChanged;
			MomentumProvider.RaiseChanged();

			MaxStressValue.Changed += OnSafetyFactorDepsChanged;
			MaxStressValue.RaiseChanged();
		}

		private void OnMomentDepsChanged(object sender, EventArgs e)
		{
			UpdateMoment();
		}

		private void UpdateMoment()
		{
			if (Plane.IsValid && MomentumProvider.IsValid)
			{
				// The plane Z is divided by 100, apparently centimetres to metres; 10000 is passed
				// unchanged as the second argument.
				moment.Value = MomentumProvider.Value.GetMomentumForLayer(Plane.Value.Center.Z / 100, 10000);
			}
			else
			{
				// NaN fails the NonNegative validator, so Moment reports invalid while either
				// dependency is missing.
				moment.Value = double.NaN;
			}
		}

		private void OnSafetyFactorDepsChanged(object sender, EventArgs e)
		{
			UpdateSafetyFactor();
		}

		private void UpdateSafetyFactor()
		{
			if (MaxStressValue.IsValid && YieldStrength.IsValid)
			{
				// The yield strength is scaled by 1e6 and the ratio by 100, giving yield over
				// stress as a percentage; e.g. yield 20 and stress 1e7 give 200.
				safety_factor.Value = 100 * YieldStrength.Value * 1e6 / MaxStressValue.Value;
			}
			else
			{
				// A zero max stress gives infinity here, which still passes NonNegative; only
				// missing inputs produce NaN.
				safety_factor.Value = double.NaN;
			}
		}
	}
}
