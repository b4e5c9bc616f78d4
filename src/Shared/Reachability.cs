/*
 * Checks connectivity with one request to a fixed endpoint that answers with an empty body, and
 * records the outcome in a static flag. The check passes only when the request succeeds and the
 * response reports a content length of zero or less. Any exception, including the 3000 ms timeout,
 * is logged and gives false.
 */
using System;
using System.Net;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using norsaFen.Shared;

namespace norsaFen.Shared
{
	public static class Reachability 
    {
        public static bool LastCheckResultWasSuccessful { get; set; }
		
		public static async Task<bool> HasInternetConnectionAsync()
        {
            ApplicationLog.Track("Start", "HasInternetConnectionAsync", "/Users/devuser/Projects/customers/quamedex/norsaFen.Shared/Reachability.cs", 19);

            try
            {
                WebRequest req = WebRequest.Create("http://www.google.com/generate_204");
                req.Timeout = 3000;

                using (var resp = await req.GetResponseAsync().ConfigureAwait(false))
                {
                    // A response with a body falls through to the false result below, so a
                    // redirect or a substitute page that returns content counts as offline.
                    if (resp.ContentLength <= 0)
                    {
                        LastCheckResultWasSuccessful = true;
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                ApplicationLog.Track(ex.Message, "HasInternetConnectionAsync", "/Users/devuser/Projects/customers/quamedex/norsaFen.Shared/Reachability.cs", 32);
            }

            LastCheckResultWasSuccessful = false;
            return false;
        }
    }
}
