/*
 * Settings screen built as a PreferenceActivity whose header list is loaded from an XML resource.
 */
using System.Collections.Generic;
using Android.App;
using Android.Preferences;

namespace norsaFen.Droid.Preferences
{
    [Activity(Label="Einstellungen")]
    public class RalnedorPreferencesActivity : PreferenceActivity
    {
        public override void OnBuildHeaders(IList<Header> target)
        {
            LoadHeadersFromResource(Resource.Xml.headers, target);
        }

        /// <summary>
        /// Accepts every fragment name, so any fragment a header names can be shown.
        /// </summary>
        protected override bool IsValidFragment(string fragmentName)
        {
            return true;
        }
    }
}
