using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Preferences;

namespace norsaFen.Droid.Preferences
{
    /// <summary>
    /// The brand filter of each partner category, kept under "mbrand_&lt;category id&gt;" where the
    /// preference screen's MultiSelectListPreference keeps it.
    /// </summary>
    public class RalnedorPreferences
    {
        private readonly ISharedPreferences preferences;

        public RalnedorPreferences(Context context)
        {
            preferences = PreferenceManager.GetDefaultSharedPreferences(context);
        }

        /// <summary>
        /// The chosen brand names; an empty list means every brand.
        /// </summary>
        public List<string> GetBrand(int categoryId)
        {
            return preferences.GetStringSet(Key(categoryId), null)?.ToList() ?? new List<string>();
        }

        public void SetBrand(int categoryId, List<string> brands)
        {
            preferences.Edit().PutStringSet(Key(categoryId), brands).Apply();
        }

        private static string Key(int categoryId) => $"mbrand_{categoryId}";
    }
}
