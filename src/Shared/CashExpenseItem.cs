/*
 * Plain data for one cash expense entry: Amount and Milage are nullable so either can be absent,
 * and the rest are settable properties with no checks.
 */
using System;

namespace norsaFen.Shared
{
    public class CashExpenseItem
    {
        public int Number { get; set; }
        public decimal? Amount { get; set; }
        public decimal? Milage { get; set; }
        public DateTime TimeStamp { get; set; }
        public string Reason { get; set; }
        public bool IsApproved { get; set; }
        public bool IsEditable { get; set; }
        public string Image { get; set; }
    }
}
