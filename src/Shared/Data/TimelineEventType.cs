/*
 * Timeline event kinds numbered from 1, so a default value of 0 matches no member.
 */
namespace norsaFen.Shared.Data
{
	public enum TimelineEventType
	{
		Fuel = 1,
		LifetimeEvent = 2,
		ServiceRequest = 3,
		ServiceCheck = 4
	}
}
