using System.Collections.Generic;
using Android.Content;
using Android.Support.V7.Widget;
using Android.Views;

namespace norsaFen.Droid.Contact
{
    /// <summary>
    /// One card per contact. The card's Tag holds the phone number for ContactCardTouchListener;
    /// the mail and phone buttons show only where there is an address or a number.
    /// </summary>
    public class ContactAdapter : RecyclerView.Adapter
    {
        private readonly IList<ContactInfo> contacts;
        private readonly Context context;

        public ContactAdapter(IList<ContactInfo> contacts, Context context)
        {
            this.contacts = contacts;
            this.context = context;
        }

        public override int ItemCount => contacts.Count;

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var holder = new ContactInfoViewHolder(LayoutInflater.From(context).Inflate(Resource.Layout.contact_card, parent, false));
            // The address is read at click time, since a recycled card shows another contact.
            holder.MailButtonView.Click += (sender, e) => context.StartEmail(contacts[holder.AdapterPosition].Email);
            // The button keeps the list's ContactCardTouchListener from taking its tap as a call.
            holder.MailButtonView.Touch += (sender, e) =>
            {
                parent.RequestDisallowInterceptTouchEvent(true);
                e.Handled = false;
            };
            return holder;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var contact = contacts[position];
            var contactHolder = (ContactInfoViewHolder)holder;
            contactHolder.TitleTextView.Text = contact.Title;
            contactHolder.SubTitleTextView.Text = contact.SubTitle;
            contactHolder.CardView.Tag = contact.Phone;
            contactHolder.MailButtonView.Visibility = string.IsNullOrEmpty(contact.Email) ? ViewStates.Gone : ViewStates.Visible;
            contactHolder.PhoneButtonView.Visibility = string.IsNullOrEmpty(contact.Phone) ? ViewStates.Gone : ViewStates.Visible;
        }
    }
}
