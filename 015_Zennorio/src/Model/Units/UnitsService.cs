using Zennorio.ArborSonic3D.Utils;
using Zennorio.ArborSonic3D.Utils.Validation;
using Zennorio.OldCommon.Module;
using Zennorio.OldCommon.Translation;
using System;
using System.Globalization;


namespace Zennorio.Model.Units
{
    /// <summary>
    /// Service of managment of the measurement systems.
    /// </summary>
    public class UnitsService : ServiceBase, IUnitsService, IDisposableObject, IDisposable
    {
        /// <summary>
        /// Currently used <see cref="MeasurementSystem"/>.
        /// </summary>
        private MeasurementSystem currSystem;

        /// <summary>
        /// Translator for fetching the catalog for translations.
        /// </summary>
        private ITranslator translator;

        /// <summary>
        /// Catalog of the units of measure.
        /// </summary>
        private ICatalog catalog;

        /// <summary>
        /// Event of the <see cref="MeasurementSystem"/> changing.
        /// </summary>
        private EventHandler systemChanging;

        /// <summary>
        /// Event of the <see cref="MeasurementSystem"/> change.
        /// </summary>
        private EventHandler systemChanged;

        /// <summary>
        /// Whether this instance has been disposed of.
        /// </summary>
        private bool m_bIsDisposed;


        #region Construction

        /// <summary>
        /// Default constructor.
        /// </summary>
        public UnitsService()
        {
        }

        #endregion

        #region IServiceBase

        /// <summary>
        /// See <see cref="IServiceBase.OnRegister"/>.
        /// </summary>
        public override void OnRegister(IRegistry registry)
        {
            // The base registration runs first so the service is registered before its own
            // dependencies are looked up.
            base.OnRegister(registry);

            // The catalog is only fetched here, so every Translate, GetSymbol and GetName call
            // needs OnRegister to have run first; before that the catalog field is still null.
            translator = registry.GetPrefered<ITranslator>();
            // All unit names, symbols and system names are looked up in this one catalog, under
            // keys such as "MeasurementSystem_Metric" or "Kilogram_or_Pound__American__Symbol".
            catalog = translator.GetCatalog("Units");
        }

        #endregion

        #region Dispose

        /// <summary>
        /// Call to see if this instance has been disposed of.
        /// </summary>
        public bool IsDisposed
        {
            get
            {
                return m_bIsDisposed;
            }
        }

        /// <summary>
        /// Disposing event, raised before disposal.
        /// </summary>
        public event DisposingEventHandler Disposing;

        /// <summary>
        /// Method that raises this objects's disposing events.
        /// </summary>
        /// <param name="bIsDisposeCall"> True if the call was made from
        /// the implemented dispose, false if it was called from the destructor.
        /// </param>
        protected void RaiseDisposing(bool bIsDisposeCall)
        {

            // The delegate is copied to a local so that a handler detaching itself cannot null the
            // field between the check and the call.
            var disposing = Disposing;
            if (disposing != null)
            {
                disposing(this, new DisposingEventArgs(bIsDisposeCall));
                // Clearing the list after raising it means handlers fire at most once, and the
                // handlers no longer keep this object reachable.
                Disposing = null;
            }
        }

        /// <summary>
        /// Provide a destructor so that unmanaged code is released.
        /// Dispose in turn called dispose is true.
        /// </summary>
        ~UnitsService()
        {
            // Dispose of the object.
            Dispose(false);
        }

        /// <summary>
        /// Dispose the object.
        /// </summary>
        public void Dispose()
        {
            // Passing true tells Dispose(bool) that the call came from code rather than from the
            // finalizer.
            Dispose(true); //Dispose the managed and unmanaged content.
            // Once disposed, the finalizer has nothing left to do, so it is suppressed and does
            // not run a second pass.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// See if this instance has been disposed already and if
        /// it hasn't then release its resources.
        /// </summary>
        /// <param name="bIsDisposing"> True if the method is called
        /// from the dispose and not the destructor.
        /// </param>
        protected virtual void Dispose(bool bIsDisposing)
        {
            // The flag makes repeated Dispose calls, and a finalizer running after an explicit
            // Dispose, do nothing.
            if (!m_bIsDisposed)
            {
                // Disposing is raised before the fields are cleared, so handlers can still read
                // this service's state.
                RaiseDisposing(bIsDisposing);
                // After this point the translation methods would hit a null catalog; callers must
                // not use them on a disposed service.
                translator = null;
                catalog = null;
                // Dropping the handler lists releases subscribers; a later add throws through
                // Ensure.IsNotDisposed, while a remove is still allowed and does nothing harmful.
                systemChanging = null;
                systemChanged = null;

                // Mark this object as disposed.
                m_bIsDisposed = true;
            }
        }

        #endregion // Dispose

        #region IUnitsService

        #region Events

        /// <summary>
        /// Event raised when the <see cref="MeasurementSystem"/> is changing.
        /// </summary>
        public event EventHandler MeasurementSystemChanging
        {
            add
            {
                // A subscription on a disposed service is refused, because its handlers would
                // never be raised.
                Ensure.IsNotDisposed(this, "this");
                systemChanging += value;
            }

            remove
            {
                systemChanging -= value;
            }
        }

        /// <summary>
        /// Event raised when the <see cref="MeasurementSystem"/> has changed.
        /// </summary>
        public event EventHandler MeasurementSystemChanged
        {
            add
            {
                // As for MeasurementSystemChanging, a disposed service refuses new handlers.
                Ensure.IsNotDisposed(this, "this");
                systemChanged += value;
            }

            remove
            {
                systemChanged -= value;
            }
        }
        #endregion

        /// <summary>
        /// The <see cref="MeasurementSystem"/> currently being used.
        /// </summary>
        public MeasurementSystem MeasurementSystem
        {
            get
            {
                return currSystem;
            }
            set
            {
                // Setting the same system again raises neither event.
                if (currSystem != value)
                {
                    // Handlers of MeasurementSystemChanging still see the old value through the
                    // getter.
                    if (systemChanging != null)
                    {
                        systemChanging(this, EventArgs.Empty);
                    }

                    // Not before the event. That way we can still retrieve the previously used system
                    // in the event handling.
                    currSystem = value;

                    // Handlers of MeasurementSystemChanged see the new value; the pair is only
                    // raised when the value really differs.
                    if (systemChanged != null)
                    {
                        systemChanged(this, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Return the localised string of the provided system.
        /// </summary>
        /// <param name="system"> The system to localise its name. </param>
        /// <returns> The localised system name. </returns>
        public string TranslateMeasurementSystem(MeasurementSystem system)
        {
            // The key is "MeasurementSystem_" plus the enum member name, e.g.
            // "MeasurementSystem_American"; a value with no enum name gives a null name and so the
            // key "MeasurementSystem_".
            return catalog.GetText("MeasurementSystem_" + Enum.GetName(typeof(MeasurementSystem), system));
        }

        /// <summary>
        /// Return the localised string of the current measurement system.
        /// </summary>
        /// <returns> The localised measurement system name. </returns>
        public string TranslateMeasurementSystem()
        {
            // Reads the current system at call time, so the result follows later changes of
            // MeasurementSystem.
            return TranslateMeasurementSystem(MeasurementSystem);
        }

        /// <summary>
        /// Return the symbol of the specified measurement group in the current <see cref="MeasurementSystem"/>.
        /// </summary>
        /// <param name="group">The group.</param>
        /// <returns>The measurement symbol of the given group in the current system.</returns>
        public string GetSymbol(IUnitMagnitudeGroup group)
        {
            // A null group is rejected here, before reflection on its type would fail.
            Zennorio.ArborSonic3D.Utils.Validation.Ensure.IsNotNull(group, "group");

            // The attribute is looked up on the runtime type of the group, with inherited
            // attributes included.
            object[] att = group.GetType().GetCustomAttributes(typeof(UnitTranslationAttribute), true);

            // Exactly one attribute is required; with none the method returns null and looks
            // nothing up.
            if (att.Length == 1)
            {
                UnitTranslationAttribute uta = (UnitTranslationAttribute)att[0];
                // The key pattern is "{TranslationKey}__{System}__Symbol", e.g.
                // "Gram_or_Ounce__Metric__Symbol", and it uses the current system.
                return this.catalog.GetText(string.Format("{0}__{1}__Symbol", uta.TranslationKey, Enum.GetName(typeof(MeasurementSystem), MeasurementSystem)));
            }

            // Null tells the caller that the group type has no UnitTranslationAttribute.
            return null;
        }

        /// <summary>
        /// Return the symbol of the specified measurement group in the current <see cref="MeasurementSystem"/>.
        /// </summary>
        /// <param name="group">The group.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>The measurement symbol of the given group in the current system.</returns>
        public string GetSymbol(IUnitMagnitudeGroup group, CultureInfo culture)
        {
            Zennorio.ArborSonic3D.Utils.Validation.Ensure.IsNotNull(group, "group");

            object[] att = group.GetType().GetCustomAttributes(typeof(UnitTranslationAttribute), true);

            if (att.Length == 1)
            {
                UnitTranslationAttribute uta = (UnitTranslationAttribute)att[0];
                // Same key as the single-argument overload, but the catalog is asked for the given
                // culture with fallback.
                return this.catalog.GetTextWithFallback(string.Format("{0}__{1}__Symbol", uta.TranslationKey, Enum.GetName(typeof(MeasurementSystem), MeasurementSystem)), culture);
            }

            return null;
        }

        /// <summary>
        /// Return the name of the specified measurement group in the current <see cref="MeasurementSystem"/>.
        /// </summary>
        /// <param name="group">The group.</param>
        /// <returns>The measurement symbol of the given group in the current system.</returns>
        public string GetName(IUnitMagnitudeGroup group)
        {
            Zennorio.ArborSonic3D.Utils.Validation.Ensure.IsNotNull(group, "group");

            object[] att = group.GetType().GetCustomAttributes(typeof(UnitTranslationAttribute), true);

            if (att.Length == 1)
            {
                UnitTranslationAttribute uta = (UnitTranslationAttribute)att[0];
                // The key pattern is "{TranslationKey}__{System}__Name", e.g.
                // "Kilogram_or_Pound__American__Name".
                return this.catalog.GetText(string.Format("{0}__{1}__Name", uta.TranslationKey, Enum.GetName(typeof(MeasurementSystem), MeasurementSystem)));
            }

            return null;
        }

        /// <summary>
        /// Return the name of the specified measurement group in the current <see cref="MeasurementSystem"/>.
        /// </summary>
        /// <param name="group">The group.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>The measurement symbol of the given group in the current system.</returns>
        public string GetName(IUnitMagnitudeGroup group, CultureInfo culture)
        {
            Zennorio.ArborSonic3D.Utils.Validation.Ensure.IsNotNull(group, "group");

            object[] att = group.GetType().GetCustomAttributes(typeof(UnitTranslationAttribute), true);

            if (att.Length == 1)
            {
                UnitTranslationAttribute uta = (UnitTranslationAttribute)att[0];
                // Culture-specific variant of the name lookup, using the same key pattern.
                return catalog.GetTextWithFallback(string.Format("{0}__{1}__Name", uta.TranslationKey, Enum.GetName(typeof(MeasurementSystem), MeasurementSystem)), culture);
            }

            return null;
        }

        #endregion
    }
}
