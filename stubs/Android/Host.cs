// Stands in for what Android itself does to run an app: the UI thread, the launch, the activity stack, layout inflation, menus, shared preferences and the phone's settings.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text.Json;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace AndroidHost
{
	/// <summary>
	/// The UI thread: one thread running posted work in order, as the SynchronizationContext of
	/// RunOnUiThread, async continuations and FromCurrentSynchronizationContext. It counts the
	/// async void methods still running on it.
	/// </summary>
	internal sealed class Looper : SynchronizationContext
	{
		private readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
		private readonly Thread thread;
		private int pending, busy;
		private long last = Environment.TickCount64;
		internal Action<Exception> Crashed;

		internal Looper()
		{
			thread = new Thread(Run) { IsBackground = true, Name = "main" };
			thread.Start();
		}

		private void Run()
		{
			SetSynchronizationContext(this);
			foreach (var work in queue.GetConsumingEnumerable())
			{
				busy = 1;
				try { work(); }
				catch (Exception e) { Crashed?.Invoke(e); }
				last = Environment.TickCount64;
				busy = 0;
			}
		}

		internal bool OnThread => Thread.CurrentThread == thread;
		/// <summary>Async void methods started on the UI thread and not yet finished.</summary>
		internal int Pending => Volatile.Read(ref pending);
		/// <summary>Milliseconds since the loop last ran anything; 0 while work is queued or running.</summary>
		internal long Quiet => queue.Count > 0 || busy == 1 ? 0 : Environment.TickCount64 - Interlocked.Read(ref last);

		public override void Post(SendOrPostCallback d, object state)
		{
			try { queue.Add(() => d(state)); }
			catch (InvalidOperationException) { }
		}

		/// <summary>Runs the work on the UI thread and waits for it; its exception is thrown here.</summary>
		public override void Send(SendOrPostCallback d, object state)
		{
			if (OnThread)
			{
				d(state);
				return;
			}
			Exception error = null;
			var done = new ManualResetEventSlim();
			Post(_ =>
			{
				try { d(state); }
				catch (Exception e) { error = e; }
				finally { done.Set(); }
			}, null);
			if (!done.Wait(TimeSpan.FromSeconds(60)))
				throw new TimeoutException("the UI thread is blocked");
			if (error != null)
				ExceptionDispatchInfo.Capture(error).Throw();
		}

		public override void OperationStarted() => Interlocked.Increment(ref pending);
		public override void OperationCompleted() => Interlocked.Decrement(ref pending);
		public override SynchronizationContext CreateCopy() => this;
		internal void Stop() => queue.CompleteAdding();
	}

	internal sealed class HostMenu : Java.Lang.Object, IMenu
	{
		internal readonly List<HostMenuItem> Items = new List<HostMenuItem>();
		internal IEnumerable<HostMenuItem> Shown => Items.Where(i => i.Visible).OrderBy(i => i.Order);

		public IMenuItem FindItem(int id) => Items.FirstOrDefault(i => i.ItemId == id);
		public void Clear() => Items.Clear();

		public IMenuItem Add(int groupId, int itemId, int order, string title)
		{
			var item = new HostMenuItem(itemId, title) { Order = order };
			Items.Add(item);
			return item;
		}
	}

	internal sealed class HostMenuItem : Java.Lang.Object, IMenuItem
	{
		/// <summary>android.R.id.home, the toolbar's home or up button.</summary>
		internal const int Home = 16908332;
		internal string Title;
		internal bool Visible = true, Checked;
		internal int Order;

		internal HostMenuItem(int id, string title) { ItemId = id; Title = title; }

		public int ItemId { get; }
		public IMenuItem SetTitle(string title) { Title = title; return this; }
		public IMenuItem SetVisible(bool visible) { Visible = visible; return this; }
		public IMenuItem SetChecked(bool @checked) { Checked = @checked; return this; }
	}

	/// <summary>The default shared preferences, kept as JSON in a file.</summary>
	internal sealed class SharedPrefs : ISharedPreferences
	{
		private readonly string file;
		private readonly Dictionary<string, List<string>> sets;

		internal SharedPrefs(string file)
		{
			this.file = file;
			sets = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, List<string>>>(File.ReadAllText(file)) : new Dictionary<string, List<string>>();
		}

		public ICollection<string> GetStringSet(string key, ICollection<string> defValues)
		{
			lock (sets)
				return sets.TryGetValue(key, out var v) ? v.ToList() : defValues;
		}

		public ISharedPreferencesEditor Edit() => new Editor(this);

		private sealed class Editor : ISharedPreferencesEditor
		{
			private readonly SharedPrefs prefs;
			private readonly Dictionary<string, List<string>> changes = new Dictionary<string, List<string>>();

			internal Editor(SharedPrefs prefs) { this.prefs = prefs; }

			public ISharedPreferencesEditor PutStringSet(string key, ICollection<string> values)
			{
				changes[key] = values?.ToList();
				return this;
			}

			public void Apply() => Commit();

			public bool Commit()
			{
				lock (prefs.sets)
				{
					foreach (var c in changes)
						if (c.Value == null)
							prefs.sets.Remove(c.Key);
						else
							prefs.sets[c.Key] = c.Value;
					if (Path.GetDirectoryName(prefs.file) is string dir && dir.Length > 0)
						Directory.CreateDirectory(dir);
					File.WriteAllText(prefs.file, JsonSerializer.Serialize(prefs.sets));
				}
				return true;
			}
		}
	}

	/// <summary>
	/// The phone's system side. Everything but Start runs on the UI thread; activity launches and
	/// finishes are posted to it, so they happen after the handler that asked for them, as on Android.
	/// </summary>
	internal sealed class Host
	{
		internal static Host Current;

		internal readonly Looper Looper = new Looper();
		internal readonly List<Activity> Stack = new List<Activity>();
		internal readonly List<string> Toasts = new List<string>(), Sent = new List<string>();
		internal readonly List<Exception> Crashes = new List<Exception>();
		private readonly Dictionary<string, Type> registered = new Dictionary<string, Type>();
		internal string Language = "de", Package, VersionName;
		internal int VersionCode;
		internal (double, double)? Location;
		internal Assembly AppAssembly;
		internal Resources Resources;
		internal SharedPrefs Prefs;
		internal Application App;
		internal AlertDialog Dialog;

		internal Activity Top => Stack.LastOrDefault();
		/// <summary>The dialog shown over the top activity; a dialog of a covered activity waits until it is on top again.</summary>
		internal AlertDialog OpenDialog => Dialog?.Owner == null || Dialog.Owner == Top ? Dialog : null;

		internal static string Attr(XElement e, string name) => e?.Attributes().FirstOrDefault(a => a.Name.LocalName == name)?.Value;

		/// <summary>Reads the app's resources and manifest, creates its Application and runs its OnCreate.</summary>
		internal void Start(Assembly app)
		{
			Current = this;
			AppAssembly = app;
			foreach (var t in typeof(Host).Assembly.GetTypes().Concat(app.GetTypes()))
				if (t.GetCustomAttribute<RegisterAttribute>(false) is RegisterAttribute r)
					registered[r.Name] = t;
			Resources = new Resources(app.GetTypes().FirstOrDefault(t => t.Name == "Resource" && t.GetNestedTypes().Length > 0));
			var manifest = new[] { "AndroidManifest.xml", "Properties/AndroidManifest.xml" }.Select(f => Path.Combine(AppContext.BaseDirectory, f)).FirstOrDefault(File.Exists);
			var root = manifest == null ? null : XDocument.Load(manifest).Root;
			Package = Attr(root, "package") ?? app.GetName().Name.ToLowerInvariant();
			VersionName = Attr(root, "versionName") ?? app.GetName().Version?.ToString(3);
			VersionCode = int.TryParse(Attr(root, "versionCode"), out var code) ? code : 1;
			// The app's personal folder exists from its first start, as on a phone.
			Prefs = new SharedPrefs(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create), Package + "_preferences.json"));
			Looper.Crashed = Crashes.Add;
			Looper.Send(_ =>
			{
				Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = CultureInfo.CreateSpecificCulture(Language);
				var type = app.GetTypes().FirstOrDefault(t => t.IsDefined(typeof(ApplicationAttribute))) ?? typeof(Application);
				App = (Application)Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
					new object[] { IntPtr.Zero, JniHandleOwnership.DoNotTransfer }, null);
				App.OnCreate();
			}, null);
		}

		/// <summary>The [Activity(MainLauncher = true)] class.</summary>
		internal void Launch() =>
			StartActivity(new Intent(App, AppAssembly.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true)));

		internal void Post(Action action) => Looper.Post(_ => action(), null);

		internal void RunOnUi(Action action)
		{
			if (Looper.OnThread)
				action();
			else
				Post(action);
		}

		/// <summary>An intent for another app is only recorded.</summary>
		internal void StartActivity(Intent intent)
		{
			if (intent.Component == null)
				RunOnUi(() => Sent.Add(intent.ToString()));
			else
				Post(() => Launch(intent));
		}

		/// <summary>
		/// Pauses the top, creates the activity (OnCreate, OnPostCreate, OnResume, stopping after a
		/// Finish) and drops a NoHistory activity it covers. ClearTask first ends the whole stack.
		/// </summary>
		private void Launch(Intent intent)
		{
			if ((intent.Flags & ActivityFlags.ClearTask) != 0)
				Stack.AsEnumerable().Reverse().ToList().ForEach(a => Remove(a, false));
			var below = Top;
			below?.Pause();
			var activity = (Activity)Activator.CreateInstance(intent.Component);
			activity.Intent = intent;
			activity.Title = Resources.Text(intent.Component.GetCustomAttribute<ActivityAttribute>()?.Label);
			Stack.Add(activity);
			activity.Create();
			if (!activity.Finishing)
				activity.PostCreate();
			if (!activity.Finishing)
				activity.Resume();
			if (below?.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true)
				Remove(below, false);
		}

		internal void Finish(Activity activity)
		{
			if (activity.Finishing)
				return;
			activity.Finishing = true;
			Post(() => Remove(activity, true));
		}

		private void Remove(Activity activity, bool resumeBelow)
		{
			if (!Stack.Contains(activity))
				return;
			var wasTop = activity == Top;
			activity.Finishing = true;
			activity.Pause();
			foreach (var f in activity.Fragments.ToList())
			{
				f.OnDestroy();
				f.OnDetach();
			}
			Stack.Remove(activity);
			if (Dialog?.Owner == activity)
				Dialog = null;
			if (resumeBelow && wasTop && Top != null && !Top.Resumed && !Top.Finishing)
				Top.Resume();
		}

		internal void ShowDialog(AlertDialog dialog) => RunOnUi(() =>
		{
			dialog.Owner ??= Top;
			Dialog = dialog;
		});

		/// <summary>Creates the fragment's view; it is told of its activity's creation and resume as they happen.</summary>
		internal View AttachFragment(Activity activity, Fragment fragment, ViewGroup container, int id)
		{
			fragment.Activity = activity;
			fragment.Id = id;
			activity.Fragments.Add(fragment);
			fragment.OnCreate(null);
			fragment.View = fragment.OnCreateView(LayoutInflater.From(activity), container, null);
			if (activity.Created)
				fragment.OnActivityCreated(null);
			if (activity.Resumed)
				fragment.OnResume();
			return fragment.View;
		}

		/// <summary>A class by its Java name ([Register]) or its C# name.</summary>
		internal Type TypeOf(string name) =>
			registered.GetValueOrDefault(name) ?? AppAssembly.GetType(name) ?? typeof(Host).Assembly.GetType(name) ?? throw new InvalidOperationException($"no class {name}");

		internal View Inflate(Context context, int layout, ViewGroup root, bool attachToRoot)
		{
			var view = Build(context, Resources.Xml(layout), root);
			if (root == null || !attachToRoot)
				return view;
			root.AddView(view);
			return root;
		}

		/// <summary>A view from its element: plain tags are android.widget/view/webkit classes, dotted ones Java names.</summary>
		private View Build(Context context, XElement e, ViewGroup parent)
		{
			var tag = e.Name.LocalName;
			var id = Resources.Ref(Attr(e, "id"));
			if (tag == "fragment")
			{
				var fragment = (Fragment)Activator.CreateInstance(TypeOf(Attr(e, "name") ?? Attr(e, "class")));
				var fragmentView = AttachFragment(context as Activity ?? throw new InvalidOperationException("<fragment> needs an activity"), fragment, parent, id);
				if (fragmentView != null && fragmentView.Id == -1)
					fragmentView.Id = id;
				return fragmentView;
			}
			var type = tag.Contains('.') ? TypeOf(tag)
				: new[] { "android.widget.", "android.view.", "android.webkit." }.Select(p => registered.GetValueOrDefault(p + tag)).FirstOrDefault(t => t != null)
				?? throw new InvalidOperationException($"layout tag <{tag}> has no stand-in");
			var view = (View)(type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) })?.Invoke(new object[] { context, null }) ?? Activator.CreateInstance(type, context));
			view.Id = id;
			view.Visibility = Attr(e, "visibility") == "gone" ? ViewStates.Gone : Attr(e, "visibility") == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
			view.LayoutParameters = parent?.NewLayoutParams() ?? new ViewGroup.LayoutParams(-1, -1);
			view.Tag = Attr(e, "tag");
			if (view is TextView text)
			{
				text.Text = Resources.Text(Attr(e, "text"));
				text.Hint = Resources.Text(Attr(e, "hint"));
				text.Password = Attr(e, "inputType")?.Contains("Password") == true;
			}
			if (view is ImageView image && Attr(e, "src") is string src)
				image.Image = src.Substring(src.IndexOf('/') + 1);
			if (view is NavigationView nav)
			{
				if (Attr(e, "headerLayout") is string header)
					nav.AddView(Build(context, Resources.Xml(Resources.Ref(header)), nav));
				if (Attr(e, "menu") is string menu)
					new MenuInflater(context).Inflate(Resources.Ref(menu), nav.Menu);
			}
			if (view is ViewGroup group)
				foreach (var child in e.Elements())
					if (Build(context, child, group) is View c && c != group)
						group.AddView(c);
			return view;
		}
	}
}
