/*
 * Passes each finished page load on to PageFinished and keeps every link the web view offers from
 * loading inside it. Tel links open a non-cancelable dialog with Formatter.Do's question and cost
 * info, and the call starts only from the positive button. Other links go to an ActionView intent.
 */
using Android.App;
using Android.Content;
using Android.Webkit;
using System;
using Android.Net;
using norsaFen.Shared.PhoneNumber;

namespace norsaFen.Droid.Tools
{
	public class MyWebViewClient : WebViewClient
	{
		private Activity _activity;

		public EventHandler PageFinished;

		public MyWebViewClient(Activity activity)
		{
			_activity = activity;
		}

		public override void OnPageFinished(WebView view, string url)
		{
			base.OnPageFinished(view, url);

			// Copying the handler to a local first means an unsubscribe between the check and the
			// call cannot lead to invoking null.
			EventHandler handler = PageFinished;

			if (handler != null) {
				handler(this, new EventArgs());
			}
		}

		public override bool ShouldOverrideUrlLoading(WebView view, string url)
		{
			//This lets the webview to launch telephone app for calling the number
			if (url.StartsWith("tel", StringComparison.OrdinalIgnoreCase)) {
				Message message = Formatter.Do(url, Java.Util.Locale.Default.Language);

				AlertDialog.Builder builder = new AlertDialog.Builder(_activity, Resource.Style.AlertDialogTheme);
				builder.SetTitle(message.Question);
				builder.SetMessage(message.CostInfo);
				builder.SetCancelable(false);
				builder.SetPositiveButton(_activity.GetString(Resource.String.call), (senderAlert, args) => {
					Extensions.StartCall(_activity, url);
				});
				builder.SetNegativeButton(_activity.GetString(Resource.String.cancel), (senderAlert, args) => {
				});
				builder.Create().Show();
			} else {
				Android.Net.Uri uri = Android.Net.Uri.Parse(url);
				Intent intent = new Intent(Intent.ActionView, uri);
				_activity.StartActivity(intent);
			}

			return true; // Indicates not to leave the app       
		}
	}
}
