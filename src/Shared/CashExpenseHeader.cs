/*
 * Carries a single settable Iban string and has no behaviour of its own.
 */
namespace norsaFen.Shared
{
    public class CashExpenseHeader
    {
        public string Iban { get; set; }
    }
}
