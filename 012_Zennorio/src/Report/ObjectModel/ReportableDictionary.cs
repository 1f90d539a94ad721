using System;
using System.Collections.Generic;
using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.ArborSonic3D.Utils.Validation;
using Zennorio.ArborSonic3D.Utils.Collections;

namespace Zennorio.Report.ObjectModel
{
    /// <summary>
    /// Represents a dictionary collection of <see cref="IReportable"/> objects associated with their IDs. 
    /// Implements <see cref="ReadOnlyDictionaryBase{TKey,TValue}"/>.
    /// </summary>
    public class ReportableDictionary : ReadOnlyDictionaryBase<string, IReportable>
    {
        /// <summary>
        /// Keys are the items' top-level IDs. Items nested in lists are not stored here and are
        /// reached only by dotted paths.
        /// </summary>
        private ArborSonic3D.Utils.Collections.Dictionary<string, IReportable> dictionary;

        public ReportableDictionary()
        {
            this.dictionary = new ArborSonic3D.Utils.Collections.Dictionary<string, IReportable>();
        }

        public override ArborSonic3D.Utils.Collections.IReadOnlyCollection<string> Keys
        {
            get { return this.dictionary.Keys; }
        }

        public override ArborSonic3D.Utils.Collections.IReadOnlyCollection<IReportable> Values
        {
            get { return this.dictionary.Values; }
        }

        public override int Count
        {
            get { return this.dictionary.Count; }
        }

        public override IEnumerator<KeyValuePair<string, IReportable>> GetEnumerator()
        {
            return this.dictionary.GetEnumerator();
        }

        public override bool Contains(KeyValuePair<string, IReportable> item)
        {
            return this.dictionary.Contains(new KeyValuePair<string, IReportable>(item.Key, item.Value));
        }

        /// <summary>
        /// This goes through TryGetValue, so dotted paths also count as contained keys.
        /// </summary>
        public override bool ContainsKey(string key)
        {
            IReportable value;
            return TryGetValue(key, out value);
        }

        /// <summary>
        /// First tries the whole key as a top-level ID, so an ID that itself contains '.' still
        /// matches exactly. Only then is the key split at the first '.'. For "results.2.name", the
        /// item "results" is looked up and the path "2.name" is resolved inside it.
        /// </summary>
        public override bool TryGetValue(string key, out IReportable value)
        {
            if (this.dictionary.TryGetValue(key, out value))
            {
                return true;
            }

            // This throws on a null key, because IndexOf is called on the key itself.
            int i = key.IndexOf(ReportableHelper.PathSeparator);
            if (i == -1)
            {
                value = null;
                return false;
            }

            string firstKey = key.Substring(0, i);
            if (this.dictionary.TryGetValue(firstKey, out value))
            {
                // A key ending in '.', such as "a.", passes an empty path, which TryGetChild
                // rejects by throwing rather than returning false.
                return ReportableHelper.TryGetChild(value, key.Substring(i + 1), out value);
            }

            value = null;
            return false;
        }

        /// <summary>
        ///     Adds the specified <see cref="IReportable"/> item to the collection.
        /// </summary>
        /// <param name="reportable">The <see cref="IReportable"/> item to add.</param>
        public void Add(IReportable reportable)
        {
            Ensure.IsNotNull(reportable, "reportable");
            
            // Adding a second item with an ID already present is left to the underlying
            // dictionary. FromFile relies on this when the file holds duplicate IDs.
            this.dictionary.Add(reportable.ID, reportable);
        }

        /// <summary>
        ///     Tells whether an <see cref="IReportable"/> item with the same unique ID and reference exists in the <see cref="ReportableDictionary"/>.
        /// </summary>
        /// <param name="reportable">The <see cref="IReportable"/> object to look for.</param>
        /// <returns><c>true</c> if the <paramref name="reportable"/> is found within the <see cref="ReportableDictionary"/>; otherwise, <c>false</c>.</returns>
        public bool Contains(IReportable reportable)
        {
            Ensure.IsNotNull(reportable, "reportable");
            
            // This also requires the same instance. An equal item with the same ID but a different
            // object gives false.
            return this.dictionary.ContainsKey(reportable.ID) &&
                ReferenceEquals(this.dictionary[reportable.ID], reportable);
        }

        /// <summary>
        ///     Removes an item from the collection.
        /// </summary>
        /// <param name="reportable">The report item to be removed.</param>
        /// <returns><c>true</c> if <paramref name="reportable"/> was successfully removed, <c>false</c> otherwise.</returns>
        public bool Remove(IReportable reportable)
        {
            Ensure.IsNotNull(reportable, "reportable");

            // Removes only when the stored object is this very instance.
            return Contains(reportable) && 
                this.dictionary.Remove(reportable.ID);
        }

        /// <summary>
        ///     Removes an item determined by the given ID from the collection.
        /// </summary>
        /// <param name="id">The unique ID of the item to be removed.</param>
        /// <returns><c>true</c> if reportable was successfully removed, <c>false</c> otherwise.</returns>
        public bool Remove(string id)
        {
            return this.dictionary.Remove(id);
        }

        /// <summary>
        ///     Finds the item with the given ID and returns it.
        /// </summary>
        /// <typeparam name="TReportable">The type of the <see cref="IReportable"/> object to search for.</typeparam>
        /// <param name="id">The unique ID of the item.</param>
        /// <returns>The found <see cref="IReportable"/> object with the given ID.</returns>
        /// <exception cref="KeyNotFoundException">If an item with the given <paramref name="id"/> could not be found.</exception>
        public TReportable Find<TReportable>(string id)
            where TReportable : IReportable
        {
            // The indexer is expected to throw when the id is missing. The cast throws
            // InvalidCastException when the item is of another type.
            return (TReportable)this[id];
        }

        /// <summary>
        ///     Tries to find a report item with the specified ID (typed with <typeparamref name="TReportable"/>).
        /// </summary>
        /// <typeparam name="TReportable">The required type for the item (e.g. <see cref="TextReportable"/> or <see cref="TableReportable"/>).</typeparam>
        /// <param name="id">The unique, case-sensitive ID of the report item.</param>
        /// <param name="reportable">The found <see cref="IReportable"/> item as <typeparamref name="TReportable"/> if there is such ID in the collection and its stored object can be cast.</param>
        /// <returns><c>true</c> if a report item has been found with the given <paramref name="id"/>, <c>false</c> otherwise.</returns>
        public bool TryFind<TReportable>(string id, out TReportable reportable)
            where TReportable : class, IReportable
        {
            // A path that resolves to the wrong type gives false, the same as a missing ID.
            IReportable item;
            if (TryGetValue(id, out item))
            {
                reportable = item as TReportable;
                if (reportable != null)
                {
                    return true;
                }
            }
            reportable = default(TReportable);
            return false;
        }

        /// <summary>
        /// Saves values of the <see cref="ReportableDictionary"/> into a file.
        /// </summary>
        /// <param name="filePath">The path to the file to be written.</param>
        public void ToFile(string filePath)
        {
            // The array is filled after the file object is created but before WriteFile, so all
            // items are in place when writing happens.
            var arrayOfObjects = new SettingArrayOfObjects();
            using (var file = new XmlSettingFile(arrayOfObjects, filePath))
            {
                // Only top-level values are written. Nested children are saved inside their list
                // or table.
                foreach (IReportable reportable in this.Values)
                {
                    arrayOfObjects.Add(reportable.Serialize());
                }
                file.WriteFile(System.Text.Encoding.UTF8);
            }
        }

        /// <summary>
        /// Creates a <see cref="ReportableDictionary"/> from a template file.
        /// </summary>
        /// <param name="filePath">The path to the file to be read.</param>
        /// <returns>The created <see cref="ReportableDictionary"/> object.</returns>
        public static ReportableDictionary FromFile(string filePath)
        {
            using(var file = new XmlSettingFile(filePath))
            {
                // The root must be an array of objects, such as ToFile writes. Any other root
                // makes this cast throw.
                var array = (SettingArrayOfObjects)file.Root;

                var dictionary = new ReportableDictionary();
                for (int i = 0; i < array.Count; i++)
                {
                    SettingObject setting = array[i];
                    IReportable reportable = ReportableBase.DeserializeFrom(setting);
                    dictionary.Add(reportable);
                }

                return dictionary;
            }
        }
    }
}
