/*
 * Copies a translated caption onto a WinForms control, looking it up by category and by the given
 * key or, if none is given, the control's Name.
 */
using System;
using System.Windows.Forms;

namespace Zennorio.Taxonomy2.WinForms
{
    internal static class TranslationDictionaryExtensions
    {
        public static void SetCatKey(this Translation3.TranslationDictionary translations, Control control, string category, string key = null)
        {
            if (translations == null)
                throw new ArgumentNullException(nameof(translations));

            if (control == null)
                throw new ArgumentNullException(nameof(control));

            var keyToUse = string.IsNullOrEmpty(key)? control.Name : key;

            // If the lookup fails, the control keeps its current Text.
            if (translations.TryGet(category, keyToUse, out string translation))
                control.Text = translation;
        }
    }
}
