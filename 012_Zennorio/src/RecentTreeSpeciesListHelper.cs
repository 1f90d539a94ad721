/*
 * Restores and saves the recently used tree species list in the application settings. Load prefers
 * a comma-separated ID string. Failing that, it falls back to an array of objects whose "Name"
 * values are resolved with FindNodeByLegacyName. Otherwise it sets an empty list. Both loaders cap
 * the list at ten and report the entries they could not resolve as a comma-joined string in
 * failedToLoad. Save writes only the ID form, so after a save the next Load takes the ID path.
 */
using System.Collections.Generic;
using System.Linq;
using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.Taxonomy2;

namespace Zennorio
{
    internal static class RecentTreeSpeciesListHelper
    {
        public static void Load(IApplicationSettings appSettings, TaxonomyDatabase db, RecentTreeSpeciesList recentList, out string failedToLoad) {
            // The empty default means a missing key falls through to the object-array layout.
            var ids = appSettings.ReadString("/LastUsedData/TreeContent/RecentTreeSpeciesIds", string.Empty);
            if (!string.IsNullOrEmpty(ids)) {
                LoadIds(ids, db, recentList, out failedToLoad);
                return;
            }

            var labelArray = (SettingArrayOfObjects)appSettings.File.GetNodeAt("/LastUsedData/TreeContent/RecentSpecies/Nodes");
            if (labelArray != null) {
                LoadNodes(labelArray, db, recentList, out failedToLoad);
                return;
            }
            
            // With neither layout present, failedToLoad is null, whereas the loaders give an empty
            // string when nothing failed.
            recentList.Set(new TaxonomyNode[0]);
            failedToLoad = null;
        }

        static void LoadNodes(SettingArrayOfObjects settingArray, TaxonomyDatabase db, RecentTreeSpeciesList recentList, out string failedToLoad) {
            var latinNames = settingArray
                .Cast<SettingObject>()
                .Select(obj => {
                    SettingValue settingValue;
                    // Objects without a string "Name" become null and are dropped without being
                    // counted as failures.
                    return obj.TryGetValue("Name", out settingValue) && settingValue.ValueType == SettingValueType.String ? settingValue.ReadString() : null;
                })
                .Where(latin => !string.IsNullOrEmpty(latin))
                .ToArray();

            var failures = new List<string>();
            var nodes = latinNames
                .Select(latin => {
                    // A lookup that throws is recorded as a failure, while one that returns null
                    // is dropped silently.
                    try { return db.FindNodeByLegacyName(latin); }
                    catch { failures.Add(latin); return null; }
                })
                .Where(node => node != null)
                .ToArray();

            recentList.Set(nodes);
            // The cap is applied after Set, so the list is filled from the stored order first and
            // then trimmed.
            recentList.EnforceMaxCount(10);
            failedToLoad = string.Join(",", failures);
        }

        static void LoadIds(string ids, TaxonomyDatabase db, RecentTreeSpeciesList recentList, out string failedToLoad) {
            var parts = ids?.Split(new[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
            if (parts == null || parts.Length == 0) {
                recentList.Set(new TaxonomyNode[0]);
                // A string holding only commas, such as ",,", gives no parts, and the raw string
                // is reported as the failure.
                failedToLoad = ids;
                return;
            }

            var failures = new List<string>();
            var nodes = parts
                .Select(str => {
                    int v;
                    if (int.TryParse(str, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out v))
                        return v;
                    failures.Add(str);
                    // int.MinValue marks an unparsable token and is filtered out by the next step.
                    // Example: "12,abc,99" with no node 99 gives nodes [12] and failedToLoad
                    // "abc,99".
                    return int.MinValue;
                })
                .Where(id => id != int.MinValue)
                .Select(id => {
                    var node = db.FindNode(id);
                    if (node == null)
                        failures.Add(id.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    return node;
                })
                .Where(node => node != null)
                .ToArray();

            recentList.Set(nodes);
            recentList.EnforceMaxCount(10);
            failedToLoad = string.Join(",", failures);
        }

        public static void Save(IApplicationSettings appSettings, RecentTreeSpeciesList recentList)
        {
            // Takes the first ten nodes in the list's enumeration order. Invariant-culture
            // formatting matches the parse in LoadIds.
            var ids = string.Join(",", recentList
                .Take(10)
                .Select(node => node.Id.ToString(System.Globalization.CultureInfo.InvariantCulture))
                .ToArray());
            appSettings.Write("/LastUsedData/TreeContent/RecentTreeSpeciesIds", ids);
        }
    }
}
