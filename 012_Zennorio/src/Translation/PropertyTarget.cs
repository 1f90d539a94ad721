/*
 * Translation target that writes each translation into a named string property of another object
 * through reflection. The constructor checks the object, the property name, the catalog and the
 * key, and looks up the property once. The object is held only through a WeakReference, so being
 * registered here does not keep it alive, and updates are skipped once it has been collected.
 */
using System;
using System.Reflection;
using Mechanical.Conditions;
using Mechanical.Core;

namespace Zennorio.Translation {
  internal class PropertyTarget : ITranslationTarget {
    private readonly WeakReference weakRef;
    private readonly PropertyInfo propertyInfo;

    public PropertyTarget(object obj, string property, string catalog, string key) {
      if (obj.NullReference() || property.NullOrEmpty()) {
        throw new ArgumentException().Store("obj", obj).Store("property", property);
      }
      if (!Translator.IsValidCatalogName(catalog)) {
        throw new ArgumentException("Invalid catalog name!").Store("catalog", catalog);
      }
      if (!Translator.IsValidKey(key)) {
        throw new ArgumentException("Invalid translation key!").Store("key", key);
      }

      Type type = obj.GetType();
      // GetProperty with a string return type finds only a public property whose type is exactly
      // string; anything else yields null and leads to the MissingMemberException below.
      propertyInfo = type.GetProperty(property, typeof(string));

      if (propertyInfo.NullReference()) {
        throw new MissingMemberException("Property not found, or not a string!")
          .Store("type", type).Store("property", property);
      }

      if (!propertyInfo.CanWrite) {
        throw new MissingMemberException("Property not writable!")
          .Store("type", type).Store("property", property);
      }

      weakRef = new WeakReference(obj);
      this.Catalog = catalog;
      Key = key;
    }

    public string Catalog { get; private set; }
    public string Key { get; private set; }

    public void OnTranslationChanged(TranslationResult result, string translation) {
      object obj = weakRef.Target;
      if (obj.NotNullReference()) {
        // Unlike NotifierTarget, the result is not checked, so a None result still writes its
        // string, such as the "not found" placeholder from EditableTranslator.Find.
        propertyInfo.SetValue(obj, translation, null);
      }
    }
  }
}
