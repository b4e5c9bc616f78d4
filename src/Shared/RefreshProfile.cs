/*
 * Refreshes the current session's profile on the thread pool, then starts an event sync for the
 * current vehicle if there is one. The caller awaits both steps. Any exception from the profile
 * refresh or the sync setup is reported and swallowed, so the returned task does not fault.
 */
using System;
using System.Threading.Tasks;
using norsaFen.Shared;

namespace norsaFen.Shared
{
    public class RefreshProfile
    {
        public static async Task ExecuteInBackgroundAsync()
        {
            await Task.Run(async () =>
            {
                try
                {
                    ApplicationLog.Track("ExecuteInBackgroundAsync", "ExecuteInBackgroundAsync", "/Users/devuser/Projects/customers/quamedex/norsaFen.Shared/Actions/RefreshProfile.cs", 16);

                    await Runtime.Session.Current.RefreshProfileAsync().ConfigureAwait(false);

                    if (Runtime.Session.Current.CurrentVehicle != null)
                    {
                        // A missing driver or vehicle id becomes 0 and is passed to the sync
                        // unchanged.
                        var driverId = Runtime.Session.Current.Profile.DriverId.GetValueOrDefault();
                        var vehicleId = Runtime.Session.Current.CurrentVehicleId.GetValueOrDefault();
                        // StartSync catches its own errors, and if another sync is already running
                        // it hands back that task.
                        await new EventSync(Runtime.Session.Current.ApiClient, Data.Database.MainDb) { DriverId = driverId, VehicleId = vehicleId }.StartSync().ConfigureAwait(false);
                    }
                }
                catch (Exception e)
                {
                    ApplicationLog.Report(e);
                }
            }).ConfigureAwait(false);
        }
    }
}
