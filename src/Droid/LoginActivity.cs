using System;
using Android.App;
using Android.OS;
using Android.Support.V7.App;
using Android.Widget;
using norsaFen.Shared.Api;
using norsaFen.Shared.Runtime;

namespace norsaFen.Droid
{
	/// <summary>
	/// Sign-in with name and password, or a demo session without an account. Not a BaseActivity,
	/// which would send a screen without a session back here.
	/// </summary>
	[Activity(Label = "@string/login")]
	public class LoginActivity : AppCompatActivity
	{
		private EditText nameEditText;
		private EditText passwordEditText;

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			SetContentView(Resource.Layout.login);

			nameEditText = FindViewById<EditText>(Resource.Id.login_name);
			passwordEditText = FindViewById<EditText>(Resource.Id.login_password);
			FindViewById<Button>(Resource.Id.login_button).Click += Login;
			FindViewById<Button>(Resource.Id.demo_button).Click += (sender, e) =>
			{
				Session.InitDemoSession();
				StartMain();
			};
		}

		/// <summary>
		/// An empty field sends nothing. A refused login shows the server's message and stays here.
		/// </summary>
		async void Login(object sender, EventArgs e)
		{
			if (string.IsNullOrWhiteSpace(nameEditText.Text) || string.IsNullOrEmpty(passwordEditText.Text))
			{
				Toast.MakeText(this, GetString(Resource.String.login_missing), ToastLength.Short).Show();
				return;
			}

			try
			{
				Session.Current.Token = await Session.Current.LoginAsync(nameEditText.Text, passwordEditText.Text);
				await Session.Current.RefreshProfileAsync();
				StartMain();
			}
			catch (ApiException ex)
			{
				Toast.MakeText(this, ex.Message, ToastLength.Long).Show();
			}
		}

		void StartMain()
		{
			StartActivity(typeof(MainActivity));
			Finish();
		}
	}
}
