/*
 * Maps rows of the timeline_events table through snake-case column names. It can also produce four
 * fixed sample events: two lifetime events and two fuel events with kilometer readings.
 */
using System.Collections.Generic;
using SQLite;
using Newtonsoft.Json;

namespace norsaFen.Shared.Data
{
	[Table("timeline_events")]
	public class TimelineEvent
	{
		[Column("id")]
		public long Id { get; set; }

		[Column("vehicle_id")]
		public int VehicleId { get; set; }

		[Column("driver_id")]
		public int? DriverId { get; set; }

		[Column("event_type")]
		public TimelineEventType EventType { get; set; }

		[Column("event_time")]
		public System.DateTime EventTime { get; set; }

		[Column("title")]
		public string Title { get; set; }

		[Column("subtitle")]
		public string Subtitle { get; set; }

		[Column("description")]
		public string Description { get; set; }

		/// <summary>
		/// Nullable, so events without a reading store no value; the sample fuel events set 10 and
		/// 80.
		/// </summary>
		[Column("kilometer")]
		public decimal? Kilometer { get; set; }

		[Column("json")]
		public string Json { get; set; }

		[Column("partner_id")]
		public long? PartnerId { get; set; }

		/// <summary>
		/// Yields new objects on each enumeration, so ids 1 to 4 repeat and changes made to one
		/// enumeration's events are not seen in the next. VehicleId, DriverId and PartnerId stay at
		/// their defaults.
		/// </summary>
		public static IEnumerable<TimelineEvent> CreateDemoData()
		{
			yield return new TimelineEvent { Id = 1, Title = "Bestellt", EventType = TimelineEventType.LifetimeEvent, EventTime = new System.DateTime(2016, 1, 2) };
			yield return new TimelineEvent { Id = 2, Title = "Zugelassen", EventType = TimelineEventType.LifetimeEvent, EventTime = new System.DateTime(2016, 2, 2) };
			yield return new TimelineEvent
			{
				Id = 3,
				Title = "Betankung",
				EventType = TimelineEventType.Fuel,
				Subtitle = "Hamburg, Musterstraße 42",
				Description = "Kraftstoff Diesel, 58,96 Liter bei 10 km",
				Kilometer = 10,
				EventTime = new System.DateTime(2016, 2, 5, 8, 10, 3)
			};
			yield return new TimelineEvent
			{
				Id = 4,
				Title = "Betankung",
				EventType = TimelineEventType.Fuel,
				Subtitle = "Hamburg, Beispielweg 2",
				Description = "Kraftstoff Diesel, 53,16 Liter bei 80 km",
				Kilometer = 80,
				EventTime = new System.DateTime(2016, 2, 6, 16, 19, 3)
			};
		}
	}
}
