/*
 * Consumption and CO2 figures for one vehicle, plus a history of consumption per declaration day;
 * Vehicle.VehicleStatistic carries it in the profile response.
 */
using System;
using System.Collections.Generic;

namespace norsaFen.Shared.Runtime
{
    public class VehicleStatistic
    {
        public decimal Co2Norm { get; set; }
        public decimal Co2Value { get; set; }
        public string Co2Emission { get; set; }
        public decimal? TotalLiter { get; set; }
        public decimal? TotalMileage { get; set; }
        /// <summary>
        /// Total consumption (sum) in l/100km
        /// </summary>
        public decimal? TotalLiterPer100km { get; set; }
        public decimal? TotalLiterPer100kmCompare { get; set; }
        public decimal? StandardConsumption { get; set; }
        public DateTime? DeclarationDay { get; set; }
        public List<HistoryStatistic> History { get; set; }
    }

    /// <summary>
    /// Unlike the summary, TotalLiterPer100km here is not nullable, so an entry without that value
    /// keeps 0.
    /// </summary>
    public class HistoryStatistic
    {
        public DateTime? DeclarationDay { get; set; }

        /// <summary>
        /// Total consumption (sum) in l/100km
        /// </summary>
        public decimal TotalLiterPer100km { get; set; }
    }
}
