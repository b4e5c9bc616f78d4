using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using norsaFen.Shared;
using norsaFen.Shared.Data;
using norsaFen.Shared.Runtime;

namespace norsaFen.Droid
{
	/// <summary>
	/// The current vehicle's timeline events, newest first: the stored ones, then again after the
	/// timeline sync has run. A demo session shows the demo events and syncs nothing.
	/// </summary>
	public class MyVehicleEventAdapter : RecyclerView.Adapter
	{
		private List<TimelineEvent> events = new List<TimelineEvent>();

		/// <summary>The vehicle whose events are listed: the current one when the adapter was made.</summary>
		public long? VehicleId { get; } = Session.Current.CurrentVehicleId;

		public MyVehicleEventAdapter()
		{
			if (Session.Current.IsDemo)
				events = TimelineEvent.CreateDemoData().OrderByDescending(e => e.EventTime).ToList();
			else
				LoadAsync();
		}

		private async void LoadAsync()
		{
			await QueryAsync();
			// The sync may write new rows, so the list is read again after it; the first read
			// shows the stored events without waiting for the sync.
			await RefreshProfile.ExecuteInBackgroundAsync();
			await QueryAsync();
		}

		private async Task QueryAsync()
		{
			// With no current vehicle nothing is queried and the list stays empty.
			if (VehicleId == null)
				return;
			events = await Database.MainDb.QueryAsync<TimelineEvent>("select * from timeline_events where vehicle_id = ? order by event_time desc", VehicleId);
			// The whole list is replaced, so every row is rebound.
			NotifyDataSetChanged();
		}

		public override int ItemCount => events.Count;

		public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
		{
			return new EventViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.vehicle_event, parent, false));
		}

		public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
		{
			var item = events[position];
			var eventHolder = (EventViewHolder)holder;
			eventHolder.Title.Text = item.Title;
			eventHolder.Date.Text = item.EventTime.ToString("dd.MM.yyyy");
			Show(eventHolder.Subtitle, item.Subtitle);
			Show(eventHolder.Description, item.Description);
		}

		private static void Show(TextView view, string text)
		{
			// Text is set even when empty, so a recycled holder never shows an earlier item's
			// text; Gone frees the row's space, unlike Invisible.
			view.Text = text;
			view.Visibility = string.IsNullOrEmpty(text) ? ViewStates.Gone : ViewStates.Visible;
		}

		private class EventViewHolder : RecyclerView.ViewHolder
		{
			public TextView Title, Subtitle, Description, Date;

			public EventViewHolder(View itemView) : base(itemView)
			{
				Title = itemView.FindViewById<TextView>(Resource.Id.title);
				Subtitle = itemView.FindViewById<TextView>(Resource.Id.subtitle);
				Description = itemView.FindViewById<TextView>(Resource.Id.description);
				Date = itemView.FindViewById<TextView>(Resource.Id.date);
			}
		}
	}
}
