/*
 * Holds the current measurement system, looks up translated unit names and symbols for it, and
 * defines the groups that convert values between base SI units and the unit shown in each system.
 * UnitsService keeps the current system and raises a changing event before each change and a
 * changed event after it. After OnRegister it reads all texts from the translator's "Units"
 * catalog. GetName and GetSymbol build a catalog key from a group type's UnitTranslation key plus
 * the current system's name. Each group struct has a pair of inverse methods, ConvertToUnit and
 * ConvertToSI, and every group except MpsOnlyGroup throws for a system other than Metric or
 * American.
 */
using Zennorio.OldCommon.Module;
using Zennorio.OldCommon.Translation;
using Zennorio.ArborSonic3D.Utils;
using Zennorio.ArborSonic3D.Utils.Info;
using Zennorio.ArborSonic3D.Utils.Reflection;
using Zennorio.ArborSonic3D.Utils.Validation;
using System;
using System.Globalization;

namespace Zennorio.Model.Units
{
    /// <summary>
    /// Service that owns the current measurement system and the "Units" catalog. The translation
    /// and lookup methods read catalog, so they work only after OnRegister has run and before
    /// Dispose has cleared the field.
    /// </summary>
    internal class UnitsService : ServiceBase, Zennorio.Model.Units.IUnitsService, Zennorio.ArborSonic3D.Utils.IDisposableObject
    {
        #region Properties
        /// <summary>
        /// Becomes true after the first Dispose call, whether that call came from Dispose() or from
        /// the finalizer.
        /// </summary>
        public bool IsDisposed
        {
            get { return m_bIsDisposed; }
        }
        #endregion

        #region IDISPOSALNOTIFIER

        /// <summary>
        /// Raised once, from the first disposal, before the service's references are cleared, so
        /// handlers still see a working service.
        /// </summary>
        public event DisposingEventHandler Disposing;

        /// <summary>
        /// The argument tells handlers whether disposal came from an explicit Dispose call (true)
        /// or from the finalizer (false).
        /// </summary>
        protected void RaiseDisposing( bool bIsDisposeCall )
        {
            if( this.Disposing != null )
            {
                this.Disposing.Invoke( this, new DisposingEventArgs( bIsDisposeCall ) );
                // Clearing the delegate after invoking it drops the references to subscribers and
                // makes sure no handler runs a second time.
                this.Disposing = null;
            }
        }

        /// <summary>
        /// Guards Dispose(bool) so that disposing repeatedly, or finalizing after an explicit
        /// Dispose, does its work only once.
        /// </summary>
        private bool m_bIsDisposed = false;

        /// <summary>
        /// Runs only if Dispose() was never called, because Dispose() suppresses finalization. The
        /// service still raises Disposing, with false as the argument.
        /// </summary>
        ~UnitsService()
        {
            this.Dispose( false );
        }

        /// <summary>
        /// Explicit disposal: does the cleanup with true and then removes the object from the
        /// finalization queue.
        /// </summary>
        public void Dispose()
        {
            this.Dispose( true );
            // Called after Dispose(true) succeeds, so the finalizer no longer runs for an object
            // that has already been cleaned up.
            GC.SuppressFinalize( this );
        }

        /// <summary>
        /// Shared cleanup for Dispose() and the finalizer. Disposing is raised first, then the
        /// translator, catalog and both measurement-system handler lists are set to null, and
        /// finally the disposed flag is set.
        /// </summary>
        protected virtual void Dispose( bool bIsDisposing )
        {
            if( !m_bIsDisposed )
            {
                // Raised before any field is cleared, so Disposing handlers can still call into
                // the service.
                this.RaiseDisposing( bIsDisposing );

                // Dispose of managed resources :
                translator = null;
                // After this, TranslateMeasurementSystem, GetName and GetSymbol have no catalog to
                // read from.
                catalog = null;
                // Dropping both handler lists releases the subscribers. A later system change then
                // raises no events.
                systemChanging = null;
                systemChanged = null;

                // Set last, so a second call skips all of the steps above.
                m_bIsDisposed = true;
            }
        }
        #endregion

        /// <summary>
        /// The constructor leaves translator and catalog unset. OnRegister must be called before
        /// any text lookup.
        /// </summary>
        public UnitsService()
            : base()
        {
        }

        /// <summary>
        /// Registration hook. It takes the preferred ITranslator from the registry and opens its
        /// "Units" catalog, which every later name, symbol and system lookup reads.
        /// </summary>
        public override void OnRegister( IRegistry registry )
        {
            base.OnRegister( registry );

            // The base registration runs first, and only then is the translator requested from the
            // same registry.
            translator = registry.GetPrefered<ITranslator>();
            // All keys built in this class, such as "MeasurementSystem_Metric" or
            // "Kmph_or_Mph__American__Symbol", are looked up in this one catalog.
            catalog = translator.GetCatalog( "Units" );
        }

        #region IUnitsService Members

        /// <summary>
        /// The current system. It starts as the default value of the MeasurementSystem enum,
        /// because currSystem is never initialised.
        /// </summary>
        public MeasurementSystem MeasurementSystem
        {
            get
            {
                return currSystem;
            }

            set
            {
                // Assigning the same system again changes nothing and raises neither event.
                if( currSystem != value )
                {
                    // Raised while currSystem still holds the old value, so Changing handlers read
                    // the previous system through the getter.
                    if( systemChanging != null )
                        systemChanging.Invoke( this, EventArgs.Empty );

                    // The value is stored between the two events. Changed handlers therefore see
                    // the new system, and so do the names, symbols and conversions that read
                    // MeasurementSystem.
                    currSystem = value;

                    // Raised only after the new value is stored. For example, switching from
                    // Metric to American raises Changing with Metric still current, then Changed
                    // with American current.
                    if( systemChanged != null )
                        systemChanged.Invoke( this, EventArgs.Empty );
                }
            }
        }

        /// <summary>
        /// Custom accessors store handlers in the systemChanging field. That field is what the
        /// setter invokes and what Dispose clears.
        /// </summary>
        public event EventHandler MeasurementSystemChanging
        {
            add
            {
                // Subscribing is checked against disposal through Ensure.IsNotDisposed before the
                // handler is added.
                Ensure.IsNotDisposed( this, "this" );

                systemChanging += value;
            }

            remove
            {
                // Removal has no disposal check, so handlers can be detached at any time,
                // including after Dispose.
                systemChanging -= value;
            }
        }

        /// <summary>
        /// Same pattern as MeasurementSystemChanging, but backed by systemChanged, which the setter
        /// invokes after the value changes.
        /// </summary>
        public event EventHandler MeasurementSystemChanged
        {
            add
            {
                Ensure.IsNotDisposed( this, "this" );

                systemChanged += value;
            }

            remove
            {
                systemChanged -= value;
            }
        }

        /// <summary>
        /// Looks up the display text for any system, not only the current one, under the key
        /// "MeasurementSystem_" followed by the enum member name. For example, American gives
        /// "MeasurementSystem_American".
        /// </summary>
        public string TranslateMeasurementSystem( MeasurementSystem system )
        {
            // Enum.GetName returns null for a value that is not a defined member. The
            // concatenation then produces just the prefix "MeasurementSystem_".
            return catalog.GetText( "MeasurementSystem_" + Enum.GetName( typeof( MeasurementSystem ), system ) );
        }

        /// <summary>
        /// Convenience overload that translates whatever system is current at the time of the call.
        /// </summary>
        public string TranslateMeasurementSystem()
        {
            return this.TranslateMeasurementSystem( this.MeasurementSystem );
        }

        /// <summary>
        /// Returns the unit symbol for a group in the current system. The key is
        /// "{TranslationKey}__{SystemName}__Symbol". For example, KmphMphGroup under Metric gives
        /// "Kmph_or_Mph__Metric__Symbol". The result follows the system current at call time, so it
        /// changes after MeasurementSystem is set.
        /// </summary>
        public string GetSymbol( IUnitMagnitudeGroup group )
        {
            Ensure.IsNotNull( group, "group" );

            // The attribute is read from the runtime type of the argument. A boxed group struct
            // therefore yields the attribute declared on that struct.
            Object[] tags = group.GetType().GetCustomAttributes( typeof( UnitTranslationAttribute ), true );
            // Unless exactly one UnitTranslationAttribute is found, no key can be built and the
            // method returns null instead of throwing.
            if( tags.Length == 1 )
            {
                UnitTranslationAttribute tag = ( UnitTranslationAttribute )tags[ 0 ];
                // The double underscores separate the group key, the system name and the kind of
                // text ("Symbol" or "Name").
                return catalog.GetText( String.Format( "{0}__{1}__Symbol", tag.TranslationKey, Enum.GetName( typeof( MeasurementSystem ), this.MeasurementSystem ) ) );
            }
            // Null means the group's type carries no usable translation key. Callers must handle
            // it.
            return null;
        }

        /// <summary>
        /// Same key as the one-argument overload, but the lookup goes through GetTextWithFallback
        /// for the given culture instead of GetText.
        /// </summary>
        public string GetSymbol( IUnitMagnitudeGroup group, CultureInfo culture )
        {
            Ensure.IsNotNull( group, "group" );

            Object[] tags = group.GetType().GetCustomAttributes( typeof( UnitTranslationAttribute ), true );
            if( tags.Length == 1 )
            {
                UnitTranslationAttribute tag = ( UnitTranslationAttribute )tags[ 0 ];
                // Only the catalog call differs from the overload above; the key format and the
                // null result for an untagged group are the same.
                return catalog.GetTextWithFallback( String.Format( "{0}__{1}__Symbol", tag.TranslationKey, Enum.GetName( typeof( MeasurementSystem ), this.MeasurementSystem ) ), culture );
            }
            return null;
        }

        /// <summary>
        /// Returns the unit's name for a group in the current system, using the key
        /// "{TranslationKey}__{SystemName}__Name". For example, MetreFootGroup under American gives
        /// "Metre_or_Foot__American__Name".
        /// </summary>
        public string GetName( IUnitMagnitudeGroup group )
        {
            Ensure.IsNotNull( group, "group" );

            Object[] tags = group.GetType().GetCustomAttributes( typeof( UnitTranslationAttribute ), true );
            if( tags.Length == 1 )
            {
                UnitTranslationAttribute tag = ( UnitTranslationAttribute )tags[ 0 ];
                // Identical to the symbol lookup except for the "__Name" suffix, so a group needs
                // both entries in the catalog for each system.
                return catalog.GetText( String.Format( "{0}__{1}__Name", tag.TranslationKey, Enum.GetName( typeof( MeasurementSystem ), this.MeasurementSystem ) ) );
            }
            return null;
        }

        /// <summary>
        /// Culture-specific name lookup through GetTextWithFallback. It returns null for a group
        /// type without exactly one UnitTranslationAttribute.
        /// </summary>
        public string GetName( IUnitMagnitudeGroup group, CultureInfo culture )
        {
            Ensure.IsNotNull( group, "group" );

            Object[] tags = group.GetType().GetCustomAttributes( typeof( UnitTranslationAttribute ), true );
            if( tags.Length == 1 )
            {
                UnitTranslationAttribute tag = ( UnitTranslationAttribute )tags[ 0 ];
                // Same key as the one-argument GetName; only the catalog method and the culture
                // argument differ.
                return catalog.GetTextWithFallback( String.Format( "{0}__{1}__Name", tag.TranslationKey, Enum.GetName( typeof( MeasurementSystem ), this.MeasurementSystem ) ), culture );
            }
            return null;
        }
        #endregion

        #region Internals			
        /// <summary>
        /// Backing field for MeasurementSystem. Only the setter writes it, between the two events.
        /// </summary>
        private MeasurementSystem currSystem;
        /// <summary>
        /// Kept from OnRegister until Dispose; after registration this class itself only uses it to
        /// get the catalog.
        /// </summary>
        private ITranslator translator;
        /// <summary>
        /// Source of every translated string in this class. It is null before OnRegister and after
        /// Dispose.
        /// </summary>
        private ICatalog catalog;

        /// <summary>
        /// Handler list for MeasurementSystemChanging. It is private, so only the custom add and
        /// remove accessors and Dispose change it.
        /// </summary>
        private EventHandler systemChanging;
        private EventHandler systemChanged;
        #endregion
    }

    /// <summary>
    /// Tags a class or struct with the catalog key prefix that UnitsService combines with the
    /// system name. It can be applied only to class and struct declarations.
    /// </summary>
    [AttributeUsage( AttributeTargets.Class | AttributeTargets.Struct )]
    class UnitTranslationAttribute : Attribute
    {
        /// <summary>
        /// Stored as given. An empty or null key still produces catalog keys such as
        /// "__Metric__Name", because no check is made.
        /// </summary>
        private string sTranslationKey;

        public UnitTranslationAttribute( string sTranslationKey )
        {
            this.sTranslationKey = sTranslationKey;
        }

        /// <summary>
        /// The prefix read by GetName and GetSymbol when building keys.
        /// </summary>
        public string TranslationKey
        {
            get { return sTranslationKey; }
        }
    }

    namespace Velocity
    {
        /// <summary>
        /// This group never converts: values stay in metres per second in every system, and its
        /// translation key names metres per second in every system too.
        /// </summary>
        [UnitTranslation( "Mps" )]
        internal struct MpsOnlyGroup : IUnitMagnitudeGroup
        {
            #region IUnitMagnitudeGroup Members

            /// <summary>
            /// Returns the input unchanged for every system, including values outside Metric and
            /// American, so this group never throws.
            /// </summary>
            public double ConvertToUnit( MeasurementSystem system, double dSI )
            {
                return dSI;
            }

            /// <summary>
            /// The exact inverse of ConvertToUnit, so a round trip returns the original value.
            /// </summary>
            public double ConvertToSI( MeasurementSystem system, double dUnit )
            {
                return dUnit;
            }
            #endregion

            /// <summary>
            /// Shared instance. The struct has no fields, so any instance behaves the same as this
            /// one.
            /// </summary>
            public static readonly MpsOnlyGroup Default = new MpsOnlyGroup();
        }

        [UnitTranslation( "Kmph_or_Mph" )]
        internal struct KmphMphGroup : IUnitMagnitudeGroup
        {
            #region Constants
            /// <summary>
            /// Seconds per hour divided by metres per kilometre: 1 km/h is 1000 m / 3600 s, which
            /// is about 0.2778 m/s.
            /// </summary>
            private const double c_dKilometrePerHourInMetresPerSecond = 1.0 / 3.6;
            /// <summary>
            /// Multiplier from metres per second to kilometres per hour. For example, 10 m/s * 3.6
            /// = 36 km/h.
            /// </summary>
            private const double c_dMetrePerSecondInKilometresPerHour = 3.6;

            /// <summary>
            /// Metres per second in one mile per hour. Its reciprocal below turns m/s into mph.
            /// </summary>
            private const double c_dMilePerHourInMetresPerSecond = 0.44704;
            private const double c_dMetrePerSecondInMilesPerHour = 1.0 / c_dMilePerHourInMetresPerSecond;
            #endregion

            #region IUnitMagnitudeGroup Members
            /// <summary>
            /// Converts a speed in metres per second to km/h in the Metric system or mph in the
            /// American system. For example, 10 m/s gives 36 km/h or about 22.37 mph.
            /// </summary>
            public double ConvertToUnit( MeasurementSystem system, double dSI )
            {
                switch( system )
                {
                    case MeasurementSystem.Metric:
                        // Multiplies, rather than divides, by 3.6, because the constant is already
                        // expressed in km/h per m/s.
                        return dSI * c_dMetrePerSecondInKilometresPerHour;

                    case MeasurementSystem.American:
                        // Dividing by 0.44704 is done as a multiplication by its precomputed
                        // reciprocal.
                        return dSI * c_dMetrePerSecondInMilesPerHour;

                    default:
                        // Any system other than Metric or American is rejected, so adding a
                        // measurement system requires a new case in every group.
                        throw CallInfo.DecorateException( new NotImplementedException( String.Format( "Not implemented conversion: {0}/{1}.{2}", this.GetType().GetShortFriendlyName(), typeof( MeasurementSystem ).Name, Enum.GetName( typeof( MeasurementSystem ), system ) ) ) );
                }
            }

            /// <summary>
            /// Inverse of ConvertToUnit. For example, 36 km/h * (1/3.6) gives 10 m/s, and 22.37 mph
            /// * 0.44704 gives about 10 m/s.
            /// </summary>
            public double ConvertToSI( MeasurementSystem system, double dUnit )
            {
                switch( system )
                {
                    case MeasurementSystem.Metric:
                        // Uses the reciprocal of 3.6, so the result matches ConvertToUnit up to
                        // floating-point rounding.
                        return dUnit * c_dKilometrePerHourInMetresPerSecond;

                    case MeasurementSystem.American:
                        return dUnit * c_dMilePerHourInMetresPerSecond;

                    default:
                        // As in ConvertToUnit, only Metric and American are handled. The exception
                        // message names this struct and the unsupported enum member.
                        throw CallInfo.DecorateException( new NotImplementedException( String.Format( "Not implemented conversion: {0}/{1}.{2}", this.GetType().GetShortFriendlyName(), typeof( MeasurementSystem ).Name, Enum.GetName( typeof( MeasurementSystem ), system ) ) ) );
                }
            }
            #endregion

            public static readonly KmphMphGroup Default = new KmphMphGroup();
        }

        /// <summary>
        /// In the Metric system the SI value is returned unchanged, since metres per second
        /// is already the displayed unit.
        /// </summary>
        [UnitTranslation( "Mps_or_Mph" )]
        internal struct MpsMphGroup : IUnitMagnitudeGroup
        {
            #region Constants
            /// <summary>
            /// The mile-per-hour factors repeat the values used in KmphMphGroup, so the American
            /// results of the two groups agree.
            /// </summary>
            private const double c_dMilePerHourInMetresPerSecond = 0.44704;
            private const double c_dMetrePerSecondInMilesPerHour = 1.0 / c_dMilePerHourInMetresPerSecond;
            #endregion

            #region IUnitMagnitudeGroup Members
            /// <summary>
            /// For example, 10 m/s stays 10 under Metric and becomes about 22.37 mph under
            /// American.
            /// </summary>
            public double ConvertToUnit( MeasurementSystem system, double dSI )
            {
                switch( system )
                {
                    case MeasurementSystem.Metric:
                        return dSI;

                    case MeasurementSystem.American:
                        // The same mph conversion as KmphMphGroup's American case.
                        return dSI * c_dMetrePerSecondInMilesPerHour;

                    default:
                        throw CallInfo.DecorateException( new NotImplementedException( String.Format( "Not implemented conversion: {0}/{1}.{2}", this.GetType().GetShortFriendlyName(), typeof( MeasurementSystem ).Name, Enum.GetName( typeof( MeasurementSystem ), system ) ) ) );
                }
            }

            /// <summary>
            /// Inverse of ConvertToUnit. For example, 22.37 mph * 0.44704 gives about 10 m/s, while
            /// a Metric value passes through unchanged.
            /// </summary>
            public double ConvertToSI( MeasurementSystem system, double dUnit )
            {
                switch( system )
                {
                    case MeasurementSystem.Metric:
                        return dUnit;

                    case MeasurementSystem.American:
                        return dUnit * c_dMilePerHourInMetresPerSecond;

                    default:
                        throw CallInfo.DecorateException( new NotImplementedException( String.Format( "Not implemented conversion: {0}/{1}.{2}", this.GetType().GetShortFriendlyName(), typeof( MeasurementSystem ).Name, Enum.GetName( typeof( MeasurementSystem ), system ) ) ) );
                }
            }
            #endregion

            /// <summary>
            /// Shared instance of this stateless group.
            /// </summary>
            public static readonly MpsMphGroup Default = new MpsMphGroup();
        }

    }

    namespace Temperature
    {
        /// <summary>
        /// Converts between kelvin (the SI value) and degrees Celsius in the Metric system or
        /// degrees Fahrenheit in the American system. Unlike the other groups, both directions use
        /// an offset as well as a scale, so zero does not map to zero.
        /// </summary>
        [UnitTranslation( "Fahrenheit_or_Celsius" )]
        internal struct FahrenheitCelsiusGroup : IUnitMagnitudeGroup
        {
            #region IUnitMagnitudeGroup Members
            /// <summary>
            /// For example, 300 K gives 300 - 273.15 = 26.85 °C, or 300 * 9/5 - 459.67 = 540 -
            /// 459.67 = 80.33 °F.
            /// </summary>
            public double ConvertToUnit( MeasurementSystem system, double dSI )
            {
                switch( system )
                {
                    case MeasurementSystem.Metric:
                        // Celsius differs from kelvin only by the 273.15 offset; the degree size
                        // is the same.
                        return dSI - 273.15;

                    case MeasurementSystem.American:
                        // Scales kelvin to the Fahrenheit degree size (Rankine), then shifts by
                        // 459.67 so that 0 K becomes -459.67 °F.
                        return dSI * 9.0 / 5.0 - 459.67;

                    default:
                        throw CallInfo.DecorateException( new NotImplementedException( String.Format( "Not implemented conversion: {0}/{1}.{2}", this.GetType().GetShortFriendlyName(), typeof( MeasurementSystem ).Name, Enum.GetName( typeof( MeasurementSystem ), system ) ) ) );
                }
            }

            /// <summary>
            /// Inverse of ConvertToUnit. For example, 80.33 °F gives (80.33 + 459.67) * 5/9 = 540 *
            /// 5/9 = 300 K.
            /// </summary>
            public double ConvertToSI( MeasurementSystem system, double dUnit )
            {
                switch( system )
                {
                    case MeasurementSystem.Metric:
                        return dUnit + 273.15;

                    case MeasurementSystem.American:
                        // The offset is added before scaling. This undoes ConvertToUnit in reverse
                        // order, and applying the two steps the other way round would give a wrong
                        // result.
                        return ( dUnit + 459.67 ) * 5.0 / 9.0;

                    default:
                        throw CallInfo.DecorateException( new NotImplementedException( String.Format( "Not implemented conversion: {0}/{1}.{2}", this.GetType().GetShortFriendlyName(), typeof( MeasurementSystem ).Name, Enum.GetName( typeof( MeasurementSystem ), system ) ) ) );
                }
            }
            #endregion

            public static readonly FahrenheitCelsiusGroup Default = new FahrenheitCelsiusGroup();
        }
    }

    namespace Pressure
    {
        /// <summary>
        /// Converts pressure in pascals to megapascals in the Metric system or pounds per square
        /// inch in the American system. For example, 2,000,000 Pa gives 2 MPa, or about 290.08 psi.
        /// </summary>
        [UnitTranslation( "MegaPascal_or_PoundPerSquareInch" )]
        internal struct MegaPascal_PoundPerSquareInchGroup : IUnitMagnitudeGroup
        {
            #region Constants
            /// <summary>
            /// Pascals in one megapascal; ConvertToSI uses it to go back from MPa to Pa.
            /// </summary>
            private const double c_dMegaPascalInPascals = 1e6;
            private const double c_dPascalInMegaPascals = 1e-6;

            /// <summary>
            /// Pascals in one pound per square inch. Its reciprocal below is used for the forward
            /// conversion.
            /// </summary>
            private const double c_dPoundPerSquareInchInPascals = 6894.757;
            private const double c_dPascalInPoundsPerSquareInch = 1.0 / c_dPoundPerSquareInchInPascals;
            #endregion

            #region IUnitMagnitudeGroup Members
            /// <summary>
            /// Scales pascals down for display. Both systems here divide the SI value, so readings
            /// are much smaller than the input.
            /// </summary>
            public double ConvertToUnit( MeasurementSystem system, double dSI )
            {
                switch( system )
                {
                    case MeasurementSystem.Metric:
                        // Multiplying by 1e-6 gives the same result as dividing by 1e6.
                        return dSI * c_dPascalInMegaPascals;

                    case MeasurementSystem.American:
                        // For example, 2e6 * (1/6894.757) gives about 290.08 psi.
                        return dSI * c_dPascalInPoundsPerSquareInch;

                    default:
                        throw CallInfo.DecorateException( new NotImplementedException( String.Format( "Not implemented conversion: {0}/{1}.{2}", this.GetType().GetShortFriendlyName(), typeof( MeasurementSystem ).Name, Enum.GetName( typeof( MeasurementSystem ), system ) ) ) );
                }
            }

            /// <summary>
            /// Inverse of ConvertToUnit. For example, 290.08 psi * 6894.757 gives about 2,000,000
            /// Pa.
            /// </summary>
            public double ConvertToSI( MeasurementSystem system, double dUnit )
            {
                switch( system )
                {
                    case MeasurementSystem.Metric:
                        return dUnit * c_dMegaPascalInPascals;

                    case MeasurementSystem.American:
                        return dUnit * c_dPoundPerSquareInchInPascals;

                    default:
                        throw CallInfo.DecorateException( new NotImplementedException( String.Format( "Not implemented conversion: {0}/{1}.{2}", this.GetType().GetShortFriendlyName(), typeof( MeasurementSystem ).Name, Enum.GetName( typeof( MeasurementSystem ), system ) ) ) );
                }
            }
            #endregion

            /// <summary>
            /// Shared instance of this stateless group.
            /// </summary>
            public static readonly MegaPascal_PoundPerSquareInchGroup Default = new MegaPascal_PoundPerSquareInchGroup();
        }

        /// <summary>
        /// Pressure group that keeps pascals in the Metric system and uses pounds per square foot
        /// in the American system.
        /// </summary>
        [UnitTranslation( "Pascal_or_PoundPerSquareFoot" )]
        internal struct Pascal_PoundPerSquareFootGroup : IUnitMagnitudeGroup
        {
            #region Constants
            /// <summary>
            /// Example: 100 Pa / 47.88026 gives about 2.09 lb/ft²; the Metric system shows
            /// pascals unchanged.
            /// </summary>
            private const double c_dPoundPerSquareFootInPascals = 47.88026;
            /// <summary>
            /// Reciprocal used by ConvertToUnit, so the American conversion is a multiplication.
            /// </summary>
            private const double c_dPascalInPoundsPerSquareFoot = 1.0 / c_dPoundPerSquareFootInPascals;
            #endregion

            #region IUnitMagnitudeGroup Members
            /// <summary>
            /// Only the American case changes the value; the Metric case returns the input
            /// unchanged.
            /// </summary>
            public double ConvertToUnit( MeasurementSystem system, double dSI )
            {
                switch( system )
                {
                    case MeasurementSystem.Metric:
                        return dSI;

                    case MeasurementSystem.American:
                        // Multiplying by the reciprocal is the same as dividing by 47.88026.
                        return dSI * c_dPascalInPoundsPerSquareFoot;

                    default:
                        throw CallInfo.DecorateException( new NotImplementedException( String.Format( "Not implemented conversion: {0}/{1}.{2}", this.GetType().GetShortFriendlyName(), typeof( MeasurementSystem ).Name, Enum.GetName( typeof( MeasurementSystem ), system ) ) ) );
                }
            }

            /// <summary>
            /// Inverse of ConvertToUnit. For example, 2.09 lb/ft² * 47.88026 gives about 100 Pa.
            /// </summary>
            public double ConvertToSI( MeasurementSystem system, double dUnit )
            {
                switch( system )
                {
                    case MeasurementSystem.Metric:
                        return dUnit;

                    case MeasurementSystem.American:
                        return dUnit * c_dPoundPerSquareFootInPascals;

                    default:
                        throw CallInfo.DecorateException( new NotImplementedException( String.Format( "Not implemented conversion: {0}/{1}.{2}", this.GetType().GetShortFriendlyName(), typeof( MeasurementSystem ).Name, Enum.GetName( typeof( MeasurementSystem ), system ) ) ) );
                }
            }
            #endregion

            public static readonly Pascal_PoundPerSquareFootGroup Default = new Pascal_PoundPerSquareFootGroup();
        }

    }

    namespace Mass
    {
        /// <summary>
        /// Mass group that shows small masses as grams in the Metric system and as ounces in the
        /// American system. The SI value is in kilograms.
        /// </summary>
        [UnitTranslation( "Gram_or_Ounce" )]
        internal struct GramOunceGroup : IUnitMagnitudeGroup
        {
            #region Constants
            /// <summary>
            /// The SI value is in kilograms, so the Metric system shows grams. Example: 0.5
            /// kg * 1000 = 500 g.
            /// </summary>
            private const double c_dGramInKilograms = 0.001;
            /// <summary>
            /// Used by ConvertToUnit; c_dGramInKilograms is its inverse for ConvertToSI.
            /// </summary>
            private const double c_dKilogramInGrams = 1000.0;

            /// <summary>
            /// Kilograms in one ounce. For example, 0.5 kg / 0.028349523125 gives about 17.64 oz.
            /// </summary>
            private const double c_dInternationalOunceInKilograms = 0.028349523125;
            private const double c_dKilogramInInternationalOunces = 1.0 / c_dInternationalOunceInKilograms;
            #endregion

            #region IUnitMagnitudeGroup Members
            /// <summary>
            /// Scales kilograms up for display in both systems, so the shown numbers are larger
            /// than the input.
            /// </summary>
            public double ConvertToUnit( MeasurementSystem system, double dSI )
            {
                switch( system )
                {
                    case MeasurementSystem.Metric:
                        return dSI * c_dKilogramInGrams;

                    case MeasurementSystem.American:
                        // Multiplies by the precomputed reciprocal of the ounce size in kilograms.
                        return dSI * c_dKilogramInInternationalOunces;

                    default:
                        throw CallInfo.DecorateException( new NotImplementedException( String.Format( "Not implemented conversion: {0}/{1}.{2}", this.GetType().GetShortFriendlyName(), typeof( MeasurementSystem ).Name, Enum.GetName( typeof( MeasurementSystem ), system ) ) ) );
                }
            }

            /// <summary>
            /// Inverse of ConvertToUnit. For example, 500 g * 0.001 gives 0.5 kg, and 17.64 oz *
            /// 0.028349523125 gives about 0.5 kg.
            /// </summary>
            public double ConvertToSI( MeasurementSystem system, double dUnit )
            {
                switch( system )
                {
                    case MeasurementSystem.Metric:
                        return dUnit * c_dGramInKilograms;

                    case MeasurementSystem.American:
                        return dUnit * c_dInternationalOunceInKilograms;

                    default:
                        throw CallInfo.DecorateException( new NotImplementedException( String.Format( "Not implemented conversion: {0}/{1}.{2}", this.GetType().GetShortFriendlyName(), typeof( MeasurementSystem ).Name, Enum.GetName( typeof( MeasurementSystem ), system ) ) ) );
                }
            }
            #endregion

            public static readonly GramOunceGroup Default = new GramOunceGroup();
        }

        /// <summary>
        /// Mass group that keeps kilograms in the Metric system and uses pounds in the American
        /// system.
        /// </summary>
        [UnitTranslation( "Kilogram_or_Pound" )]
        internal struct KilogramPoundGroup : IUnitMagnitudeGroup
        {
            #region Constants
            /// <summary>
            /// Example: 2 kg / 0.45359237 gives about 4.41 lb; the Metric system shows
            /// kilograms unchanged.
            /// </summary>
            private const double c_dInternationalPoundInKilograms = 0.45359237;
            /// <summary>
            /// Reciprocal of the pound size, used by ConvertToUnit for the American case.
            /// </summary>
            private const double c_dKilogramInInternationalPounds = 1.0 / c_dInternationalPoundInKilograms;
            #endregion

            #region IUnitMagnitudeGroup Members
            /// <summary>
            /// The Metric case passes the value through; only the American case scales it.
            /// </summary>
            public double ConvertToUnit( MeasurementSystem system, double dSI )
            {
                switch( system )
                {
                    case MeasurementSystem.Metric:
                        return dSI;

                    case MeasurementSystem.American:
                        // Multiplies by the reciprocal of 0.45359237 instead of dividing.
                        return dSI * c_dKilogramInInternationalPounds;

                    default:
                        throw CallInfo.DecorateException( new NotImplementedException( String.Format( "Not implemented conversion: {0}/{1}.{2}", this.GetType().GetShortFriendlyName(), typeof( MeasurementSystem ).Name, Enum.GetName( typeof( MeasurementSystem ), system ) ) ) );
                }
            }

            public double ConvertToSI( MeasurementSystem system, double dUnit )
            {
                switch( system )
                {
                    case MeasurementSystem.Metric:
                        return dUnit;

                    case MeasurementSystem.American:
                        return dUnit * c_dInternationalPoundInKilograms;

                    default:
                        throw CallInfo.DecorateException( new NotImplementedException( String.Format( "Not implemented conversion: {0}/{1}.{2}", this.GetType().GetShortFriendlyName(), typeof( MeasurementSystem ).Name, Enum.GetName( typeof( MeasurementSystem ), system ) ) ) );
                }
            }
            #endregion

            public static readonly KilogramPoundGroup Default = new KilogramPoundGroup();
        }

    }

    namespace Length
    {
        /// <summary>
        /// Length group that shows centimetres in the Metric system and inches in the American
        /// system. The SI value is in metres.
        /// </summary>
        [UnitTranslation( "Centimetre_or_Inch" )]
        internal struct CentimetreInchGroup : IUnitMagnitudeGroup
        {
            #region Constants
            /// <summary>
            /// The SI value is in metres, so the Metric system shows centimetres. Example:
            /// 0.3 m * 100 = 30 cm.
            /// </summary>
            private const double c_dCentimetreInMetres = 0.01;
            /// <summary>
            /// Used by ConvertToUnit; c_dCentimetreInMetres is its inverse for ConvertToSI.
            /// </summary>
            private const double c_dMetreInCentimetres = 100.0;

            /// <summary>
            /// Metres in one inch. For example, 0.3 m / 0.0254 gives about 11.81 in.
            /// </summary>
            private const double c_dInternationalInchInMetres = 0.0254;
            private const double c_dMetreInInternationalInches = 1.0 / c_dInternationalInchInMetres;
            #endregion

            #region IUnitMagnitudeGroup Members
            public double ConvertToUnit( MeasurementSystem system, double dSI )
            {
                switch( system )
                {
                    case MeasurementSystem.Metric:
                        return dSI * c_dMetreInCentimetres;

                    case MeasurementSystem.American:
                        // Multiplies by the reciprocal of 0.0254, about 39.37 inches per metre.
                        return dSI * c_dMetreInInternationalInches;

                    default:
                        throw CallInfo.DecorateException( new NotImplementedException( String.Format( "Not implemented conversion: {0}/{1}.{2}", this.GetType().GetShortFriendlyName(), typeof( MeasurementSystem ).Name, Enum.GetName( typeof( MeasurementSystem ), system ) ) ) );
                }
            }

            public double ConvertToSI( MeasurementSystem system, double dUnit )
            {
                switch( system )
                {
                    case MeasurementSystem.Metric:
                        return dUnit * c_dCentimetreInMetres;

                    case MeasurementSystem.American:
                        return dUnit * c_dInternationalInchInMetres;

                    default:
                        throw CallInfo.DecorateException( new NotImplementedException( String.Format( "Not implemented conversion: {0}/{1}.{2}", this.GetType().GetShortFriendlyName(), typeof( MeasurementSystem ).Name, Enum.GetName( typeof( MeasurementSystem ), system ) ) ) );
                }
            }
            #endregion

            public static readonly CentimetreInchGroup Default = new CentimetreInchGroup();
        }

        /// <summary>
        /// Length group that keeps metres in the Metric system and uses feet in the American
        /// system.
        /// </summary>
        [UnitTranslation( "Metre_or_Foot" )]
        internal struct MetreFootGroup : IUnitMagnitudeGroup
        {
            #region Constants
            /// <summary>
            /// Example: 3 m / 0.3048 gives about 9.84 ft; the Metric system shows metres
            /// unchanged.
            /// </summary>
            private const double c_dInternationalFootInMetres = 0.3048;
            /// <summary>
            /// Reciprocal of the foot size, about 3.2808 feet per metre.
            /// </summary>
            private const double c_dMetreInInternationalFeet = 1.0 / c_dInternationalFootInMetres;
            #endregion

            #region IUnitMagnitudeGroup Members
            public double ConvertToUnit( MeasurementSystem system, double dSI )
            {
                switch( system )
                {
                    case MeasurementSystem.Metric:
                        return dSI;

                    case MeasurementSystem.American:
                        // For example, 3 m * 3.2808 gives about 9.84 ft.
                        return dSI * c_dMetreInInternationalFeet;

                    default:
                        throw CallInfo.DecorateException( new NotImplementedException( String.Format( "Not implemented conversion: {0}/{1}.{2}", this.GetType().GetShortFriendlyName(), typeof( MeasurementSystem ).Name, Enum.GetName( typeof( MeasurementSystem ), system ) ) ) );
                }
            }

            public double ConvertToSI( MeasurementSystem system, double dUnit )
            {
                switch( system )
                {
                    case MeasurementSystem.Metric:
                        return dUnit;

                    case MeasurementSystem.American:
                        return dUnit * c_dInternationalFootInMetres;

                    default:
                        throw CallInfo.DecorateException( new NotImplementedException( String.Format( "Not implemented conversion: {0}/{1}.{2}", this.GetType().GetShortFriendlyName(), typeof( MeasurementSystem ).Name, Enum.GetName( typeof( MeasurementSystem ), system ) ) ) );
                }
            }
            #endregion

            public static readonly MetreFootGroup Default = new MetreFootGroup();
        }

    }

    namespace Force
    {
        /// <summary>
        /// Force group that keeps newtons in the Metric system and uses pounds-force in the
        /// American system.
        /// </summary>
        [UnitTranslation( "Newton_or_PoundForce" )]
        internal struct Newton_PoundForceGroup : IUnitMagnitudeGroup
        {
            #region Constants
            /// <summary>
            /// Newtons in one pound-force. For example, 10 N / 4.4482216152605 gives about 2.25
            /// lbf.
            /// </summary>
            private const double c_dPoundForceInNewton = 4.4482216152605;
            private const double c_dNewtonInPoundForce = 1.0 / c_dPoundForceInNewton;
            #endregion

            #region IUnitMagnitudeGroup Members
            /// <summary>
            /// The Metric case passes the value through; the American case divides by the
            /// pound-force size through its reciprocal.
            /// </summary>
            public double ConvertToUnit( MeasurementSystem system, double dSI )
            {
                switch( system )
                {
                    case MeasurementSystem.Metric:
                        return dSI;

                    case MeasurementSystem.American:
                        // Multiplies by the reciprocal instead of dividing, like the other groups.
                        return dSI * c_dNewtonInPoundForce;

                    default:
                        throw CallInfo.DecorateException( new NotImplementedException( String.Format( "Not implemented conversion: {0}/{1}.{2}", this.GetType().GetShortFriendlyName(), typeof( MeasurementSystem ).Name, Enum.GetName( typeof( MeasurementSystem ), system ) ) ) );
                }
            }

            /// <summary>
            /// Inverse of ConvertToUnit. For example, 2.25 lbf * 4.4482216152605 gives about 10 N.
            /// </summary>
            public double ConvertToSI( MeasurementSystem system, double dUnit )
            {
                switch( system )
                {
                    case MeasurementSystem.Metric:
                        return dUnit;

                    case MeasurementSystem.American:
                        return dUnit * c_dPoundForceInNewton;

                    default:
                        throw CallInfo.DecorateException( new NotImplementedException( String.Format( "Not implemented conversion: {0}/{1}.{2}", this.GetType().GetShortFriendlyName(), typeof( MeasurementSystem ).Name, Enum.GetName( typeof( MeasurementSystem ), system ) ) ) );
                }
            }
            #endregion

            public static readonly Newton_PoundForceGroup Default = new Newton_PoundForceGroup();
        }
    }

    namespace Area
    {
        /// <summary>
        /// Area group that keeps square metres in the Metric system and uses square feet in the
        /// American system.
        /// </summary>
        [UnitTranslation( "SquareMetre_or_SquareFoot" )]
        internal struct SquareMetre_SquareFootGroup : IUnitMagnitudeGroup
        {
            #region Constants
            /// <summary>
            /// Holds the area of one square foot in square metres, which is 0.3048 squared.
            /// </summary>
            private const double c_dSquareFeetInSquareMetres = 0.09290304;
            private const double c_dSquareMetreInSquareFeet = 1.0 / c_dSquareFeetInSquareMetres;
            #endregion

            #region IUnitMagnitudeGroup Members
            /// <summary>
            /// For example, 10 m² / 0.09290304 gives about 107.64 ft².
            /// </summary>
            public double ConvertToUnit( MeasurementSystem system, double dSI )
            {
                switch( system )
                {
                    case MeasurementSystem.Metric:
                        return dSI;

                    case MeasurementSystem.American:
                        // Multiplies by the reciprocal, about 10.7639 square feet per square
                        // metre.
                        return dSI * c_dSquareMetreInSquareFeet;

                    default:
                        throw CallInfo.DecorateException( new NotImplementedException( String.Format( "Not implemented conversion: {0}/{1}.{2}", this.GetType().GetShortFriendlyName(), typeof( MeasurementSystem ).Name, Enum.GetName( typeof( MeasurementSystem ), system ) ) ) );
                }
            }

            public double ConvertToSI( MeasurementSystem system, double dUnit )
            {
                switch( system )
                {
                    case MeasurementSystem.Metric:
                        return dUnit;

                    case MeasurementSystem.American:
                        return dUnit * c_dSquareFeetInSquareMetres;

                    default:
                        throw CallInfo.DecorateException( new NotImplementedException( String.Format( "Not implemented conversion: {0}/{1}.{2}", this.GetType().GetShortFriendlyName(), typeof( MeasurementSystem ).Name, Enum.GetName( typeof( MeasurementSystem ), system ) ) ) );
                }
            }
            #endregion

            public static readonly SquareMetre_SquareFootGroup Default = new SquareMetre_SquareFootGroup();
        }

    }

    namespace Angle
    {
        /// <summary>
        /// Angle group whose value is passed through unchanged in both systems. Only the
        /// translation key, not the number, distinguishes it.
        /// </summary>
        [UnitTranslation( "Degrees" )]
        internal struct StrictlyDegreesGroup : IUnitMagnitudeGroup
        {
            #region IUnitMagnitudeGroup Members
            /// <summary>
            /// Metric and American share one case. Any other system still throws, unlike
            /// MpsOnlyGroup, which accepts every value.
            /// </summary>
            public double ConvertToUnit( MeasurementSystem system, double dSI )
            {
                switch( system )
                {
                    case MeasurementSystem.Metric:
                    case MeasurementSystem.American:
                        return dSI;

                    default:
                        throw CallInfo.DecorateException( new NotImplementedException( String.Format( "Not implemented conversion: {0}/{1}.{2}", this.GetType().GetShortFriendlyName(), typeof( MeasurementSystem ).Name, Enum.GetName( typeof( MeasurementSystem ), system ) ) ) );
                }
            }

            /// <summary>
            /// Identity for both known systems, so ConvertToSI and ConvertToUnit are exact
            /// inverses.
            /// </summary>
            public double ConvertToSI( MeasurementSystem system, double dUnit )
            {
                switch( system )
                {
                    case MeasurementSystem.Metric:
                    case MeasurementSystem.American:
                        return dUnit;

                    default:
                        throw CallInfo.DecorateException( new NotImplementedException( String.Format( "Not implemented conversion: {0}/{1}.{2}", this.GetType().GetShortFriendlyName(), typeof( MeasurementSystem ).Name, Enum.GetName( typeof( MeasurementSystem ), system ) ) ) );
                }
            }
            #endregion

            /// <summary>
            /// Shared instance of this stateless group.
            /// </summary>
            public static readonly StrictlyDegreesGroup Default = new StrictlyDegreesGroup();
        }

    }

    namespace Torque
    {
        /// <summary>
        /// Torque group whose value stays unchanged in both systems. Its two cases are written
        /// separately but return the same thing.
        /// </summary>
        [UnitTranslation( "NewtonMetre" )]
        internal struct NewtonMetre_NewtonMetreForceGroup : IUnitMagnitudeGroup
        {
            #region IUnitMagnitudeGroup Members
            /// <summary>
            /// The American case performs no conversion, so a value in newton-metres is shown as is
            /// in both systems.
            /// </summary>
            public double ConvertToUnit( MeasurementSystem system, double dSI )
            {
                switch( system )
                {
                    case MeasurementSystem.Metric:
                        return dSI;

                    case MeasurementSystem.American:
                        return dSI;

                    default:
                        throw CallInfo.DecorateException( new NotImplementedException( String.Format( "Not implemented conversion: {0}/{1}.{2}", this.GetType().GetShortFriendlyName(), typeof( MeasurementSystem ).Name, Enum.GetName( typeof( MeasurementSystem ), system ) ) ) );
                }
            }

            /// <summary>
            /// Identity for Metric and American; any other system throws, as in the other groups.
            /// </summary>
            public double ConvertToSI( MeasurementSystem system, double dUnit )
            {
                switch( system )
                {
                    case MeasurementSystem.Metric:
                        return dUnit;

                    case MeasurementSystem.American:
                        return dUnit;

                    default:
                        throw CallInfo.DecorateException( new NotImplementedException( String.Format( "Not implemented conversion: {0}/{1}.{2}", this.GetType().GetShortFriendlyName(), typeof( MeasurementSystem ).Name, Enum.GetName( typeof( MeasurementSystem ), system ) ) ) );
                }
            }
            #endregion

            /// <summary>
            /// Shared instance of this stateless group.
            /// </summary>
            public static readonly NewtonMetre_NewtonMetreForceGroup Default = new NewtonMetre_NewtonMetreForceGroup();
        }

    }
}
