/*
 * Click callback that receives the clicked view and its row position, as ServicePartnerViewHolder
 * passes them.
 */
using Android.Views;

namespace norsaFen.Droid.Service
{
    public interface IViewHolderOnClickListener
    {
        void OnClick(View view, int position);
    }
}
