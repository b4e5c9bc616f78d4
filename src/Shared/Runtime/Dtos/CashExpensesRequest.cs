/*
 * Request shapes for submitting a cash expense claim: a header with client, vehicle, IBAN and
 * total, plus numbered lines tied back to it by the header's Guid.
 */
using System;
using System.Collections.Generic;

namespace norsaFen.Shared.Runtime.Dtos
{
    public class CashExpensesRequestDto
    {
        public Guid Id { get; set; }
        public long ClientId { get; set; }
        public long VehicleId { get; set; }
        public string Iban { get; set; }
        public decimal AmountTotal { get; set; }
        public List<CashExpenseLineRequestDto> Lines { get; set; }
    }

    public class CashExpenseLineRequestDto
    {
        /// <summary>
        /// Refers back to CashExpensesRequestDto.Id.
        /// </summary>
        public Guid CashExpenseRequestId { get; set; }
        public int Number { get; set; }
        public decimal Milage { get; set; }
        public decimal Amount { get; set; }
        public DateTime Timestamp { get; set; }
        public string Reason { get; set; }
    }
}
