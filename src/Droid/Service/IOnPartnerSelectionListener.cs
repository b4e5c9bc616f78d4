/*
 * Callback contract that is handed a selected Partner.
 */
using norsaFen.Shared.Data;

namespace norsaFen.Droid.Service
{
    public interface IOnPartnerSelectionListener
    {
        void OnPartnerSelected(Partner partner);
    }
}
