/*
 * Describes one event on a vehicle's timeline, with the optional driver and service partner
 * involved and text fields for display.
 */
using System;

namespace norsaFen.Shared.Runtime.Dtos
{
    public class TimelineEventDto
    {
        public long EventId { get; set; }
        public string EventType { get; set; }
        public int VehicleId { get; set; }
        /// <summary>
        /// Null when no driver is linked to the event.
        /// </summary>
        public int? DriverId { get; set; }
        public ServicePartnerDto Partner { get; set; }
        public DateTime EventTime { get; set; }
        public string Text { get; set; }
        public string Title { get; set; }
        public string Subtitle { get; set; }
        public string Description { get; set; }
    }
}
