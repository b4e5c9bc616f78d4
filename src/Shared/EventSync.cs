/*
 * Pulls timeline events for one vehicle and driver from the API and stores them in the local
 * timeline_events table. StartSync runs the fuel, lifetime, service request and service check
 * syncs in that order on the thread pool. Fuel, service request and service check syncs are
 * incremental: each sends the highest local id of its event type, so only newer events come back
 * and are inserted. Lifetime events are replaced as a whole set. A static flag and task are shared
 * by all instances, so only one sync runs at a time, and every fetched event is also collected in
 * SyncedEvents.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using norsaFen.Shared.Api;
using norsaFen.Shared.Data;
using norsaFen.Shared.Runtime.Dtos;
using System.Linq;

namespace norsaFen.Shared
{
    public class EventSync
    {
        private readonly ApiClient client;
        private readonly Database database;
        /// <summary>
        /// Shared by every instance and exposed through SyncTask; it stays null until the first
        /// StartSync and then keeps the last started task, even after it completes.
        /// </summary>
        private static Task eventSyncTask;
        /// <summary>
        /// Flag and task are static, so a sync running in one instance makes StartSync on any
        /// other instance return the running sync's task.
        /// </summary>
        private static bool isSyncRunning = false;

        /// <summary>
        /// Both ids must be set before a sync starts: they go out as request parameters and filter
        /// the local max(id) and delete queries.
        /// </summary>
        public long VehicleId { get; set; }
        public long DriverId { get; set; }

        public EventSync(ApiClient client, Database database)
        {
            this.client = client;
            this.database = database;
            this.SyncedEvents = new List<TimelineEvent>();
        }

        private Task<List<TimelineEventDto>> GetLifetimeEventsAsync()
        {
            // The explicit caller arguments replace the compiler-filled ones, and Track cuts the
            // path down to what follows the first "/", so the log line reads
            // "norsaFen.Shared/EventSync.cs.GetLifetimeEventsAsync:30 - Start".
            ApplicationLog.Track("Start", "GetLifetimeEventsAsync", "/Users/devuser/Projects/customers/quamedex/norsaFen.Shared/EventSync.cs", 30);

            var request = new ApiRequest("timeline/lifetimeEvents");
            request.Parameters.Add("vehicleId", VehicleId);
            request.Parameters.Add("driverId", DriverId);

            return client.RequestAsync<List<TimelineEventDto>>(request);
        }

        private Task<List<TimelineEventDto>> GetFuelEventsAsync(long lastId)
        {
            ApplicationLog.Track("Start", "GetFuelEventsAsync", "/Users/devuser/Projects/customers/quamedex/norsaFen.Shared/EventSync.cs", 39);

            var request = new ApiRequest("timeline/fuelEvents");
            request.Parameters.Add("vehicleId", VehicleId);
            request.Parameters.Add("driverId", DriverId);
            request.Parameters.Add("lastFuelEventId", lastId);

            return client.RequestAsync<List<TimelineEventDto>>(request);
        }

        private Task<List<TimelineEventDto>> GetServiceRequestEventsAsync(long lastId)
        {
            var request = new ApiRequest("timeline/serviceRequests");
            request.Parameters.Add("vehicleId", VehicleId);
            request.Parameters.Add("lastId", lastId);

            return client.RequestAsync<List<TimelineEventDto>>(request);
        }

        private Task<List<TimelineEventDto>> GetServiceCheckEventsAsync(long lastId)
        {
            var request = new ApiRequest("timeline/serviceChecks");
            request.Parameters.Add("vehicleId", VehicleId);
            request.Parameters.Add("lastId", lastId);

            return client.RequestAsync<List<TimelineEventDto>>(request);
        }

        public async Task SyncFuelEvents()
        {
            ApplicationLog.Track("Start SyncFuelEvents", "SyncFuelEvents", "/Users/devuser/Projects/customers/quamedex/norsaFen.Shared/EventSync.cs", 65);

            // Fuel events are counted per driver and vehicle, while the service request and
            // service check queries below filter by vehicle only, matching the parameters their
            // endpoints receive.
            string lastTimelineEventQuery = "select max(id) from timeline_events where event_type=? and driver_id=? and vehicle_id=?";
            var lastId =
                await database.ExecuteScalarAsync<long>(lastTimelineEventQuery, (int)TimelineEventType.Fuel, DriverId, VehicleId).ConfigureAwait(false);

            var timelineEventDtos = await GetFuelEventsAsync(lastId).ConfigureAwait(false);

            // Events are added to SyncedEvents before the insert, so they are listed there even if
            // the insert then throws.
            var timelineEvents = timelineEventDtos.Select(e => e.ToTimelineEvent()).ToList();
            timelineEvents.ForEach(t => SyncedEvents.Add(t));

            await database.InsertAllAsync(timelineEvents).ConfigureAwait(false);
        }

        public async Task SyncServiceRequests()
        {
            ApplicationLog.Track("Start SyncServiceRequests", "SyncServiceRequests", "/Users/devuser/Projects/customers/quamedex/norsaFen.Shared/EventSync.cs", 78);

            string lastTimelineEventQuery = "select max(id) from timeline_events where event_type=? and vehicle_id=?";
            var lastId =
                await database.ExecuteScalarAsync<long>(lastTimelineEventQuery, (int)TimelineEventType.ServiceRequest, VehicleId).ConfigureAwait(false);

            var timelineEventDtos = await GetServiceRequestEventsAsync(lastId).ConfigureAwait(false);

            var timelineEvents = timelineEventDtos.Select(e => e.ToTimelineEvent()).ToList();
            timelineEvents.ForEach(t => SyncedEvents.Add(t));

            await database.InsertAllAsync(timelineEvents).ConfigureAwait(false);
        }

        public async Task SyncServiceChecks()
        {
            ApplicationLog.Track("Start SyncServiceChecks", "SyncServiceChecks", "/Users/devuser/Projects/customers/quamedex/norsaFen.Shared/EventSync.cs", 91);

            string lastTimelineEventQuery = "select max(id) from timeline_events where event_type=? and vehicle_id=?";
            var lastId =
                await database.ExecuteScalarAsync<long>(lastTimelineEventQuery, (int)TimelineEventType.ServiceCheck, VehicleId).ConfigureAwait(false);

            var timelineEventDtos = await GetServiceCheckEventsAsync(lastId).ConfigureAwait(false);

            var timelineEvents = timelineEventDtos.Select(e => e.ToTimelineEvent()).ToList();
            timelineEvents.ForEach(t => SyncedEvents.Add(t));

            await database.InsertAllAsync(timelineEvents).ConfigureAwait(false);
        }

        public async Task SyncLifetimeEvents()
        {
            // The request runs before the delete, so a failed request leaves the stored lifetime
            // events untouched.
            var timelineEventDtos = await GetLifetimeEventsAsync().ConfigureAwait(false);

            var newEvents = timelineEventDtos.Select(e => e.ToTimelineEvent()).ToList();
            newEvents.ForEach(t => SyncedEvents.Add(t));

            // clear old lt events
            await database.ExecuteAsync(
                "delete from timeline_events where event_type = ? and vehicle_id=?",
                (int)TimelineEventType.LifetimeEvent,
                VehicleId).ConfigureAwait(false);

            // The delete and the insert are separate calls, so a failing insert leaves no lifetime
            // events for this vehicle until the next sync.
            await database.InsertAllAsync(newEvents).ConfigureAwait(false);
        }

        /// <summary>
        /// Never cleared, so it grows across repeated syncs on the same instance and holds events
        /// from all four sync kinds.
        /// </summary>
        public IList<TimelineEvent> SyncedEvents { get; }

        public Task StartSync()
        {
            // A second caller gets the running task instead of starting a parallel sync.
            if (isSyncRunning)
            {
                return eventSyncTask;
            }

            ApplicationLog.Track("Start Event Sync", "StartSync", "/Users/devuser/Projects/customers/quamedex/norsaFen.Shared/EventSync.cs", 117);

            // The flag is set before the task starts, so a call right after this one finds it.
            isSyncRunning = true;
            eventSyncTask = Task.Run(async () =>
           {
               try
               {
                  bool hasTimelineTable = false;
                   // Probe query: if it throws for any reason, hasTimelineTable stays false and
                   // all four syncs are skipped without a report.
                   try
                   {
                       string lastTimelineEventQuery = "select max(id) from timeline_events";
                       await database.ExecuteScalarAsync<long>(lastTimelineEventQuery).ConfigureAwait(false);
                       hasTimelineTable = true;
                   }
                   catch { }

                   if (hasTimelineTable)
                   {
                       // The four syncs share one try, so an exception in one skips the ones after
                       // it; it is passed to Report and the task still completes without a fault.
                       await SyncFuelEvents().ConfigureAwait(false);
                       await SyncLifetimeEvents().ConfigureAwait(false);
                       await SyncServiceRequests().ConfigureAwait(false);
                       await SyncServiceChecks().ConfigureAwait(false);
                   }
               }
               catch (Exception e)
               {
                   ApplicationLog.Report(e);
               }
               finally
               {
                   // Reset even after an error, so the next StartSync starts a new sync.
                   isSyncRunning = false;
               }
           });
            return eventSyncTask;
        }

        public Task SyncTask
        {
            get => eventSyncTask;
        }
    }
}
