using System.Linq;
using System.Threading.Tasks;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.App;

namespace norsaFen.Droid
{
	public class RalnedorActivity : AppCompatActivity
	{
		/// <summary>
		/// Only one permission request can be pending at a time. A new call replaces the previous
		/// completion source, and the earlier task never completes.
		/// </summary>
		private TaskCompletionSource<Permission> tcs;
		const int RequestId = 0;

		public Task<Permission> RequestPermissionAsync(string[] permission)
		{
			tcs = new TaskCompletionSource<Permission>();

			// From API 23 on, only permissions not yet granted are requested. If all are already
			// held, the task completes right away.
			if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
			{
				var requestPermissions = permission.Where(p => CheckSelfPermission(p) != Permission.Granted).ToArray();
				if (requestPermissions.Any())
					RequestPermissions(requestPermissions, RequestId);
				else
					tcs.TrySetResult(Permission.Granted);
			}
			else
			{
				// Pre-M permissions are always granted. So technically it is permitted. (From: https://developer.android.com/about/versions/marshmallow/android-6.0-changes.html)
				tcs.TrySetResult(Permission.Granted);
			}
			return tcs.Task;
		}

		public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
		{
			if (requestCode == RequestId && grantResults.Length > 0)
			{
				// A request for several permissions is granted only when every one of them is.
				tcs?.TrySetResult(grantResults.All(g => g == Permission.Granted) ? Permission.Granted : Permission.Denied);
				tcs = null;
			}
		}
	}
}
