/*
 * Shows an info page whose title, header image, HTML body and optional phone number all come from
 * the launching Intent's extras, read under the key constants below. The HTML extra is either an
 * asset file name or the markup itself, and the page is loaded with the asset folder as its base
 * URL, so relative links and images inside it resolve against the app's assets. The call button
 * stays visible only when a number is given and the device supports phone calls. Its click handler
 * is attached only between OnResume and OnPause. A click opens a confirmation dialog, and only Yes
 * starts the call.
 */
using System;
using System.IO;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Telephony;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using norsaFen.Droid.Tools;
using norsaFen.Shared.PhoneNumber;
using Java.Util;
using Toolbar = Android.Support.V7.Widget.Toolbar;
using AlertDialog = Android.App.AlertDialog;

namespace norsaFen.Droid
{
	[Activity(Label = "Info", ParentActivity = typeof(MainActivity))]
    public class InfoActivity : AppCompatActivity
    {
        /// <summary>
        /// Extra keys that a caller puts into the Intent; the other extras are read as strings,
        /// while this one is read as an int with a default of 0.
        /// </summary>
        public const string IMAGE_RESOURCE_ID = "image_resource_id";
        public const string HTML_FILE = "html_file";
        public const string TITLE = "title";
        public const string TELEFONE = "telefone";

        FloatingActionButton callButton;
        private WebView webView;
        private ImageView imageView;

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			SetContentView(Resource.Layout.Info);

			Toolbar toolbar = FindViewById<Toolbar>(Resource.Id.info_toolbar);
			SetSupportActionBar(toolbar);
			SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            webView = FindViewById<WebView>(Resource.Id.webView);
            callButton = FindViewById<FloatingActionButton>(Resource.Id.call_button);
            imageView = FindViewById<ImageView>(Resource.Id.imageView);

            // image
            if(imageView != null)
                imageView.SetImageResource(Intent.GetIntExtra(IMAGE_RESOURCE_ID, 0));
            
            Title = Intent.GetStringExtra(TITLE);

            var telefone = Intent.GetStringExtra(TELEFONE);
            var htmlPageLocation = Intent.GetStringExtra(HTML_FILE);

			// A short value naming an .html file is replaced by that asset's contents:
			// "about.html" has 10 characters and is read from assets, while a value of 20 or more
			// characters is passed on as markup.
			if (htmlPageLocation.Length < 20 && htmlPageLocation.Contains(".html"))
			{
				using (var reader = new StreamReader(Assets.Open(htmlPageLocation)))
				{
					htmlPageLocation = reader.ReadToEnd();
				}
			}

            // Html
            webView.LoadDataWithBaseURL("file:///android_asset/", htmlPageLocation, "", "text/html", "utf-8");
            webView.SetBackgroundColor(Color.Transparent);

            webView.SetWebViewClient(new MyWebViewClient(this));

            // telefone
            var manager = GetSystemService(Activity.TelephonyService) as TelephonyManager;
            // The call button is hidden when there is no number, no telephony service, or a phone
            // type of None; its CoordinatorLayout anchor is cleared before it is set to Gone.
            if (string.IsNullOrEmpty(telefone) || manager == null || manager.PhoneType == PhoneType.None)
            {
                // hide call button in layout
                ((CoordinatorLayout.LayoutParams)callButton.LayoutParameters).AnchorId = -1;
                callButton.Visibility = ViewStates.Gone;
            }
		}

        protected override void OnResume()
        {
            base.OnResume();

            // Subscribed here and removed in OnPause, so the handler is attached once and only
            // while the activity is in the foreground.
            callButton.Click += CallButton_Click;
        }

        protected override void OnPause()
        {
            base.OnPause();

            callButton.Click -= CallButton_Click;
        }

        void CallButton_Click(object sender, EventArgs e)
        {
            // The number is read again from the Intent rather than kept in a field; the formatted
            // result supplies the dialog's title and message.
            var tel = Intent.GetStringExtra(TELEFONE);
            var formatted = Formatter.Do(tel, Locale.Default.Language);

            var builder = new AlertDialog.Builder(this, Resource.Style.RalnedorAlertDialogStyle);
            builder.SetTitle(formatted.Question);
            builder.SetMessage(formatted.CostInfo);
            // Not cancellable, so the dialog closes only through Yes, which starts the call, or
            // No, which does nothing.
            builder.SetCancelable(false);
            builder.SetPositiveButton(GetString(Resource.String.generic_prompt_yes), delegate { this.StartCall(tel); });
            builder.SetNegativeButton(GetString(Resource.String.generic_prompt_no), delegate { });

            builder.Create().Show();
        }
    }
}
