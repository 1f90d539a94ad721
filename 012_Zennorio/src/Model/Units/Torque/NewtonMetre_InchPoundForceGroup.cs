/*
 * Converts torque between the SI value in newton metres and the displayed unit. Metric passes the
 * value through unchanged, and American uses inch-pound force. The two factors are reciprocals of
 * each other. Any other measurement system throws NotImplementedException with the type name and
 * the enum value.
 */
using System;
using Zennorio.ArborSonic3D.Utils.Reflection;

namespace Zennorio.Model.Units.Torque
{
	[UnitTranslationAttribute("NewtonMetre_or_InchPoundForce")]
	internal struct NewtonMetre_InchPoundForceGroup : IUnitMagnitudeGroup
	{
		//constants
		//SI - метрическа с/ма
		private const double c_dInchPoundForceInNewtonMetres = 0.1129848290276167; //8.8507458 lb-in
		//American
		private const double c_dNewtonMetreInInchPoundForce = 8.8507457913271846698516528408839; //in lb-in

		public static readonly NewtonMetre_InchPoundForceGroup Default = new NewtonMetre_InchPoundForceGroup();
		/// <summary>
		/// American example: 2 N·m times 8.8507… gives about 17.70 lb-in.
		/// </summary>
		public double ConvertToUnit(MeasurementSystem system, double dSI)
		{
			switch (system)
			{
				case MeasurementSystem.Metric:
					return dSI;
				case MeasurementSystem.American:
					return dSI * c_dNewtonMetreInInchPoundForce;
				default:
					throw new NotImplementedException(string.Format("Not implemented conversion: {0}/{1}.{2}", this.GetType().GetShortFriendlyName(), typeof(MeasurementSystem).Name, Enum.GetName(typeof(MeasurementSystem), system)));
			}
		}
		/// <summary>
		/// American example: 17.70 lb-in times 0.11298… gives back about 2 N·m.
		/// </summary>
		public double ConvertToSI(MeasurementSystem system, double dUnit)
		{
			switch (system)
			{
				case MeasurementSystem.Metric:
					return dUnit;
				case MeasurementSystem.American:
					return dUnit * c_dInchPoundForceInNewtonMetres;
				default:
					throw new NotImplementedException(string.Format("Not implemented conversion: {0}/{1}.{2}", this.GetType().GetShortFriendlyName(), typeof(MeasurementSystem).Name, Enum.GetName(typeof(MeasurementSystem), system)));
			}
		}
	}
}
