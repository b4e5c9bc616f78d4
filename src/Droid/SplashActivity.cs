/*
 * Launcher activity shown with the splash theme. On each resume it starts an empty task and, when
 * that task completes, opens MainActivity. NoHistory keeps the splash out of the back stack.
 */
using Android.App;
using Android.OS;
using Android.Support.V7.App;
using norsaFen.Shared;
using Android.Content;
using Android.Runtime;
using System.Threading.Tasks;

namespace norsaFen.Droid
{
	[Activity(Theme = "@style/Theme.Ralnedor.Launcher", MainLauncher = true, NoHistory = true)]
	public class SplashActivity : AppCompatActivity
	{
		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			ApplicationLog.Track("SplashActivity.OnCreate");
		}

		protected override void OnResume()
		{
			base.OnResume();

			// The task body is empty, so its continuation runs as soon as the task is started.
			Task startupWork = new Task(() =>
			{
            });

			// Continue with resume when Task continues
			startupWork.ContinueWith(t =>
			{
				// The continuation runs on the UI thread's synchronization context captured in
				// OnResume.
				StartActivity(new Intent(Application.Context, typeof(MainActivity)));
			}, TaskScheduler.FromCurrentSynchronizationContext());

			// Start the work defined in the Task
			startupWork.Start();
		}
	}
}
