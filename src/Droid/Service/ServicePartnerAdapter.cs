/*
 * Binds a list of LocatedPartner rows to RecyclerView items and reports taps back as Partner
 * selections. SearchPartnerFragment fills it through SetPartner and sets the listener in OnResume.
 * Each view holder created here calls OnClick with its position, which is mapped back to that
 * row's Partner.
 */
using Android.Support.V7.Widget;
using System.Collections.Generic;
using norsaFen.Shared.Data;
using Android.Views;
using norsaFen.Shared.Geometry;

namespace norsaFen.Droid.Service
{
    /// <summary>
    /// Row model holding display fields copied from a Partner, plus the precomputed distance, with
    /// the source Partner kept for selection.
    /// </summary>
    public class LocatedPartner
    {
        public long Id { get; set; }

        public string Name { get; set; }

        public string Address { get; set; }

        /// <summary>
        /// Distance from the search location, shown by OnBindViewHolder as kilometres with one
        /// decimal.
        /// </summary>
        public double Distance { get; set; }

        public Partner Partner { get; set; }
    }

    public class ServicePartnerAdapter : RecyclerView.Adapter, IViewHolderOnClickListener
    {
        private IOnPartnerSelectionListener onPartnerSelectionListener = null;
        private readonly List<LocatedPartner> partners;
        public ServicePartnerAdapter()
        {
            partners = new List<LocatedPartner>();
        }

        public void SetOnPartnerSelectionListener(IOnPartnerSelectionListener listener)
        {
            onPartnerSelectionListener = listener;
        }

        /// <summary>
        /// Replaces all rows with the entries of the given list and redraws every item; an empty
        /// list leaves the view empty.
        /// </summary>
        public void SetPartner(List<LocatedPartner> partners)
        {
            this.partners.Clear();
            this.partners.AddRange(partners);
            NotifyDataSetChanged();
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var partner = partners[position];
            var serviceViewHolder = holder as ServicePartnerViewHolder;

            // The n1 format rounds to one decimal using the current culture, e.g. 3.46 gives "in
            // 3.5 km".
            var distanceText = $"in {partner.Distance:n1} km";

            serviceViewHolder.NameTextView.Text = partner.Name;
            serviceViewHolder.AddressTextView.Text = partner.Address;
            serviceViewHolder.DistanceTextView.Text = distanceText;
            // The info line of the shared row layout is never used in this list.
            serviceViewHolder.InfoTextView.Visibility = ViewStates.Gone;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.recyclerview_partner, parent, false);
            var viewHolder = new ServicePartnerViewHolder(view);
            // The adapter itself receives clicks, so OnClick gets the holder's position.
            viewHolder.SetViewHolderOnClickListener(this);
            return viewHolder;
        }

        public override int ItemCount => partners.Count;

        /// <summary>
        /// Last partner tapped; it stays set after SetPartner replaces the rows.
        /// </summary>
        public Partner SelectedPartner { get; private set; }

        public void OnClick(View view, int position)
        {
            // position must index the current rows; the choice is stored before the listener, if
            // any, is called.
            SelectedPartner = partners[position].Partner;

            onPartnerSelectionListener?.OnPartnerSelected(SelectedPartner);
        }
    }
}
