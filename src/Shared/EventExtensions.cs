/*
 * Maps a timeline event DTO from the API onto the local TimelineEvent record that EventSync stores
 * in the database.
 */
using norsaFen.Shared.Data;
using norsaFen.Shared.Runtime.Dtos;

namespace norsaFen.Shared
{
    public static class EventExtensions
    {
        public static TimelineEvent ToTimelineEvent(this TimelineEventDto eventDto)
        {
            // PartnerId is null when the DTO has no Partner, and an EventType string that does not
            // parse as a TimelineEventType becomes LifetimeEvent.
            return new TimelineEvent
            {
                Id = eventDto.EventId,
                VehicleId = eventDto.VehicleId,
                DriverId = eventDto.DriverId,
                PartnerId = eventDto.Partner?.Id,
                EventType = System.Enum.TryParse(eventDto.EventType, out TimelineEventType eventType) ? eventType : TimelineEventType.LifetimeEvent,
                EventTime = eventDto.EventTime,
                Title = eventDto.Title,
                Subtitle = eventDto.Subtitle,
                Description = eventDto.Description
            };
        }
    }
}
