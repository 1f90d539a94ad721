using System;
using System.Globalization;

using Zennorio.ArborSonic3D.Utils;

namespace Zennorio.Model.Units
{
	/// <summary>
	/// Holds the current measurement system and raises Changing before a switch and Changed after
	/// it.
	/// </summary>
	public interface IUnitsService : IDisposableObject
	{
		MeasurementSystem MeasurementSystem { get; set; }
		event EventHandler MeasurementSystemChanging;
		event EventHandler MeasurementSystemChanged;


		string TranslateMeasurementSystem(MeasurementSystem system);
		string TranslateMeasurementSystem();

		// Gets the measurement symbol, based on current thread culture
		string GetSymbol(IUnitMagnitudeGroup group);
		/// <summary>
		/// Uses the given culture instead of the current thread culture.
		/// </summary>
		string GetSymbol(IUnitMagnitudeGroup group, CultureInfo culture);

		// Gets the measurement magnitude description, based on current thread culture
		string GetName(IUnitMagnitudeGroup group);
		string GetName(IUnitMagnitudeGroup group, CultureInfo culture);
	}
}
