using System;

namespace Zennorio.Model.Units
{
    /// <summary>
    /// Attribute used to provide additional information to
    /// classes and structures of type <see cref="IUnitMagnitudeGroup"/>.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
    public class UnitTranslationAttribute : Attribute
    {
        /// <summary>
        /// The key for the translation catalog.
        /// </summary>
        private string sTranslationKey;

        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="sTranslationKey">The translation key.</param>
        public UnitTranslationAttribute(string sTranslationKey)
        {
            // The key is kept as given; UnitsService joins it into catalog keys of the form
            // "{key}__{System}__Symbol" or "{key}__{System}__Name".
            this.sTranslationKey = sTranslationKey;
        }

        /// <summary>
        /// Read only property for <see cref="sTranslationKey"/>.
        /// </summary>
        public string TranslationKey
        {
            get
            {
                // Groups that share a key also share their names and symbols.
                return this.sTranslationKey;
            }
        }
    }
}
