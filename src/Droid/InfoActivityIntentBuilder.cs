using Android.Content;

namespace norsaFen.Droid
{
	/// <summary>
	/// Builds the Intent that opens InfoActivity with its title, page, phone number and image.
	/// </summary>
	public class InfoActivityIntentBuilder
	{
		private readonly Intent intent;

		public InfoActivityIntentBuilder(Context context)
		{
			intent = new Intent(context, typeof(InfoActivity));
		}

		public InfoActivityIntentBuilder SetTitle(string title)
		{
			intent.PutExtra(InfoActivity.TITLE, title);
			return this;
		}

		/// <summary>
		/// Ready HTML, or the name of an HTML asset (see InfoActivity).
		/// </summary>
		public InfoActivityIntentBuilder SetHtmlFile(string html)
		{
			intent.PutExtra(InfoActivity.HTML_FILE, html);
			return this;
		}

		/// <summary>
		/// The number the call button dials; without it the button is hidden.
		/// </summary>
		public InfoActivityIntentBuilder SetTelefon(string telefon)
		{
			intent.PutExtra(InfoActivity.TELEFONE, telefon);
			return this;
		}

		public InfoActivityIntentBuilder SetImageResourceId(int imageResourceId)
		{
			intent.PutExtra(InfoActivity.IMAGE_RESOURCE_ID, imageResourceId);
			return this;
		}

		public Intent Build() => intent;
	}
}
