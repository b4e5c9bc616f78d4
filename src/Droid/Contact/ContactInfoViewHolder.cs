/*
 * Holds the views of one contact card so the adapter can fill them without repeated lookups. The
 * constructor finds the title, subtitle, mail and phone views once per item view.
 */
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;

namespace norsaFen.Droid.Contact
{
    public class ContactInfoViewHolder : RecyclerView.ViewHolder
    {
        public TextView TitleTextView { get; private set; }
        public TextView SubTitleTextView { get; private set; }
        public CardView CardView { get; private set; }
        public ImageButton MailButtonView { get; private set; }
        public ImageButton PhoneButtonView { get; private set; }

        public ContactInfoViewHolder(View itemView) : base(itemView)
        {
            // as yields null, instead of throwing, when the layout root is not a CardView; each
            // FindViewById likewise yields null for an id missing from the layout.
            CardView = itemView as CardView;
            TitleTextView = itemView.FindViewById<TextView>(Resource.Id.title);
            SubTitleTextView = itemView.FindViewById<TextView>(Resource.Id.subtitle);
            MailButtonView = itemView.FindViewById<ImageButton>(Resource.Id.mailbutton);
            PhoneButtonView = itemView.FindViewById<ImageButton>(Resource.Id.phonebutton);
        }
    }
}
