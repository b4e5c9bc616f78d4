/*
 * Holds the name, address, info and distance views of one service partner row and forwards row
 * clicks. The holder registers itself as the item view's click listener. It passes each click,
 * with the row's adapter position at that moment, to whatever IViewHolderOnClickListener was set.
 */
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;

namespace norsaFen.Droid.Service
{
    public class ServicePartnerViewHolder : RecyclerView.ViewHolder, View.IOnClickListener
    {
        public TextView NameTextView { get; }
        public TextView AddressTextView { get; }
        public TextView InfoTextView { get; }
        public TextView DistanceTextView { get; }

        private IViewHolderOnClickListener viewHolderOnClickListener;

        public ServicePartnerViewHolder(View itemView) : base(itemView)
        {
            NameTextView = itemView.FindViewById<TextView>(Resource.Id.name);
            AddressTextView = itemView.FindViewById<TextView>(Resource.Id.address);
            InfoTextView = itemView.FindViewById<TextView>(Resource.Id.info);
            DistanceTextView = itemView.FindViewById<TextView>(Resource.Id.distance);
            itemView.SetOnClickListener(this);
        }

        public void SetViewHolderOnClickListener(IViewHolderOnClickListener listener)
        {
            viewHolderOnClickListener = listener;
        }

        public void OnClick(View view)
        {
            // Clicks before a listener is set are dropped. AdapterPosition is read at click time
            // and can be -1 while the row is being removed, so listeners must check it.
            if (this.viewHolderOnClickListener != null)
            {
                this.viewHolderOnClickListener.OnClick(view, this.AdapterPosition);
            }
        }
    }
}
