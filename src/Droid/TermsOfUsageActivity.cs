using Android.App;
using Android.OS;
using Android.Support.V7.App;
using Android.Widget;
using norsaFen.Shared.Runtime;

namespace norsaFen.Droid
{
	/// <summary>
	/// Shows the terms of use. Accepting stores that and opens the home screen, which goes on to
	/// the login when there is no session.
	/// </summary>
	[Activity(Label = "@string/terms_title")]
	public class TermsOfUsageActivity : AppCompatActivity
	{
		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			SetContentView(Resource.Layout.terms_of_usage);

			FindViewById<Button>(Resource.Id.accept_button).Click += (sender, e) =>
			{
				Session.Current.HasTermsOfUsageBeenAccepted = true;
				StartActivity(typeof(MainActivity));
				Finish();
			};
		}
	}
}
