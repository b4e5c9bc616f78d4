/*
 * Settings fragment that loads preferences from XML and fills five brand filters as multi-select
 * lists from the Brands table. For each category, SetupBrands queries distinct brand names and
 * uses each name as both label and value. It then writes a summary of the current choice and
 * registers the fragment as change listener. OnPreferenceChange can then refresh that summary when
 * the user picks brands. Brand setup needs the preferences that OnCreate added, so it runs in
 * OnActivityCreated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Preferences;
using Android.Runtime;
using norsaFen.Shared.Data;

namespace norsaFen.Droid.Preferences
{
    [Register("com.lanteza.quamedex.preferences.RalnedorPreferences")]
    public class RalnedorPreferencesFragment : PreferenceFragment, Preference.IOnPreferenceChangeListener
    {
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            AddPreferencesFromResource(Resource.Xml.preferences);
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            // Each category needs a MultiSelectListPreference keyed "mbrand_<id>" in the
            // preferences resource, or SetupBrands fails on a null preference.
            SetupBrands(Category.IdGlasRepair);
            SetupBrands(Category.IdRentalCar);
            SetupBrands(Category.IdTires);
            SetupBrands(Category.IdFillingStation);
            SetupBrands(Category.IdWorkshop);
        }

        private void SetupBrands(int categoryId)
        {
            var preference = FindPreference($"mbrand_{categoryId}") as MultiSelectListPreference;
            var sql = $"select distinct Name from Brands where CategoryId = {categoryId} order by name";
            // Id and Name both hold the brand name, so the stored values are names, not database
            // ids.
            var data = Database.MainDb.QueryAsync<Brand>(sql).Result.Select(b => new {Id = b.Name, Name = b.Name}).ToList();
            preference.SetEntries(data.Select(e => e.Name).ToArray());
            preference.SetEntryValues(data.Select(e => e.Id).ToArray());
            var selected = preference.Values.ToList();
            // Only stored values that still match a listed brand, ignoring case, reach the
            // summary, spelled as in the database. Example: stored "bosch" and "Gone" with "Bosch"
            // in the list gives the summary "Bosch".
            var selectedValues = data.Where(x => selected.Any(y => string.Equals(x.Name, y, StringComparison.OrdinalIgnoreCase))).Select(x => x.Name).ToList();
            SetSummary(preference, selectedValues);
            preference.OnPreferenceChangeListener = this;
        }

        public bool OnPreferenceChange(Preference preference, Java.Lang.Object newValue)
        {
            // Both branches return true, so every change is stored. Only brand keys refresh the
            // summary, and here the new set is shown without the database filtering that
            // SetupBrands applies.
            if (preference.Key.StartsWith("mbrand"))
            {
                var multiSelectListPreference = preference as MultiSelectListPreference;
                var selected = new List<string>();
                foreach (var itemString in newValue.JavaCast<Java.Util.HashSet>().ToEnumerable())
                {
                    selected.Add(itemString.ToString());
                }

                SetSummary(multiSelectListPreference, selected);
                return true;
            }

            return true;
        }

        private void SetSummary(MultiSelectListPreference preference, List<string> selected)
        {
            // An empty choice gets a fixed summary text instead of an empty string.
            if (!selected.Any())
            {
                preference.Summary = "Alle";
                return;
            }

            preference.Summary = string.Join(", ", selected.OrderBy(x => x));
        }
    }
}
