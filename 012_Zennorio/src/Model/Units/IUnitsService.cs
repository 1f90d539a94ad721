/*
 * Converts values between SI and the unit of a chosen measurement system. It also exposes the
 * active system, with change events, and localized unit names and symbols.
 */
using System;
using Zennorio.ArborSonic3D.Utils;

namespace Zennorio.Model.Units
{
    public interface IUnitMagnitudeGroup
    {
        /// <summary>
        /// The system is passed in explicitly, so conversion does not depend on the service's
        /// current MeasurementSystem.
        /// </summary>
        double ConvertToUnit(MeasurementSystem system, double dSI);
        double ConvertToSI(MeasurementSystem system, double dUnit);
    }

    public interface IUnitsService : IDisposableObject
    {
        MeasurementSystem MeasurementSystem { get; set; }
        event EventHandler MeasurementSystemChanging;
        event EventHandler MeasurementSystemChanged;
        string TranslateMeasurementSystem(MeasurementSystem system);
        string TranslateMeasurementSystem();
        string GetSymbol(IUnitMagnitudeGroup group);
        string GetSymbol(IUnitMagnitudeGroup group, System.Globalization.CultureInfo culture);
        string GetName(IUnitMagnitudeGroup group);
        string GetName(IUnitMagnitudeGroup group, System.Globalization.CultureInfo culture);
    }
}
