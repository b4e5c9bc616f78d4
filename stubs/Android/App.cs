// Stands in for Mono.Android's application layer: Android.App, Android.Content(.PM/.Res), Android.OS, Android.Preferences, Android.Locations, Android.Telephony, Android.Net, Play services availability and the AppCompat activity.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.App;
using Android.Runtime;
using Android.Util;
using Android.Views;
using AndroidHost;

namespace Android.App
{
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ActivityAttribute : Attribute
	{
		public string Label { get; set; }
		public string Theme { get; set; }
		public Type ParentActivity { get; set; }
		public bool MainLauncher { get; set; }
		public bool NoHistory { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ApplicationAttribute : Attribute { }

	public class Application : ContextWrapper
	{
		protected Application(IntPtr javaReference, JniHandleOwnership transfer) { }

		/// <summary>The running application.</summary>
		public static Context Context => Host.Current?.App;

		public virtual void OnCreate() { }
		public virtual void OnLowMemory() { }
	}

	/// <summary>One screen. The host runs its lifecycle; see Host.Launch.</summary>
	public class Activity : ContextWrapper
	{
		internal bool Finishing, Created, Resumed;
		internal View Content;
		internal HostMenu OptionsMenu;
		internal readonly List<Fragment> Fragments = new List<Fragment>();

		public Intent Intent { get; internal set; }
		public string Title { get; set; }
		/// <summary>Null: an AppCompat theme has no framework action bar.</summary>
		public ActionBar ActionBar => null;
		public MenuInflater MenuInflater => new MenuInflater(this);
		public FragmentManager FragmentManager => new FragmentManager(this);

		protected virtual void OnCreate(Bundle savedInstanceState) { }
		protected virtual void OnPostCreate(Bundle savedInstanceState) { }
		protected virtual void OnResume() { }
		protected virtual void OnPause() { }
		public virtual void OnConfigurationChanged(Configuration newConfig) { }
		public virtual bool OnCreateOptionsMenu(IMenu menu) => true;
		public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
		public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults) { }
		public virtual void OnBackPressed() => Finish();

		public void Finish() => Host.Current.Finish(this);
		public void SetContentView(int layoutResID) => Content = LayoutInflater.From(this).Inflate(layoutResID, null);
		public T FindViewById<T>(int id) where T : View => (T)Content?.Find(id);
		public void RunOnUiThread(Action action) => Host.Current.RunOnUi(action);

		/// <summary>Every permission is granted; the answer comes on the UI loop as on a phone.</summary>
		public void RequestPermissions(string[] permissions, int requestCode) =>
			Host.Current.Post(() => OnRequestPermissionsResult(requestCode, permissions, permissions.Select(p => Permission.Granted).ToArray()));

		internal void Create()
		{
			// Saved state is always null in this stub, so an activity never sees itself as
			// recreated; Android passes the saved bundle after a restart.
			OnCreate(null);
			Created = true;
			foreach (var f in Fragments.ToList())
				f.OnActivityCreated(null);
		}

		internal void PostCreate() => OnPostCreate(null);

		internal void Resume()
		{
			OnResume();
			Resumed = true;
			foreach (var f in Fragments.ToList())
				f.OnResume();
		}

		internal void Pause()
		{
			if (!Resumed)
				return;
			foreach (var f in Fragments.ToList())
				f.OnPause();
			OnPause();
			Resumed = false;
		}
	}

	public class Fragment : Java.Lang.Object
	{
		internal int Id = -1;
		internal View View;

		public Activity Activity { get; internal set; }
		public Context Context => Activity;

		public virtual void OnCreate(Bundle savedInstanceState) { }
		public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
		public virtual void OnActivityCreated(Bundle savedInstanceState) { }
		public virtual void OnResume() { }
		public virtual void OnPause() { }
		public virtual void OnDestroy() { }
		public virtual void OnDetach() { }
		public void StartActivity(Intent intent) => Activity.StartActivity(intent);
	}

	public class FragmentManager : Java.Lang.Object
	{
		private readonly Activity activity;
		internal FragmentManager(Activity activity) { this.activity = activity; }
		public T FindFragmentById<T>(int id) where T : Fragment => (T)activity.Fragments.FirstOrDefault(f => f.Id == id);
	}

	public abstract class ActionBar : Java.Lang.Object
	{
		public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) { }
	}

	/// <summary>Shown by the host as the open dialog until a button or back closes it.</summary>
	public class AlertDialog : Java.Lang.Object
	{
		internal string Title, Message;
		internal bool Cancelable = true;
		internal Activity Owner;
		internal readonly List<(string Text, EventHandler<DialogClickEventArgs> Handler)> Buttons = new List<(string, EventHandler<DialogClickEventArgs>)>();

		public void Show() => Host.Current.ShowDialog(this);

		public class Builder : Java.Lang.Object
		{
			private readonly AlertDialog dialog = new AlertDialog();

			public Builder(Context context) : this(context, 0) { }
			/// <summary>
			/// The theme id is ignored in this stub.
			/// </summary>
			public Builder(Context context, int themeResId) { dialog.Owner = context as Activity; }

			public Builder SetTitle(string title) { dialog.Title = title; return this; }
			public Builder SetMessage(string message) { dialog.Message = message; return this; }
			public Builder SetCancelable(bool cancelable) { dialog.Cancelable = cancelable; return this; }
			public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { dialog.Buttons.Add((text, handler)); return this; }
			/// <summary>
			/// Buttons are kept in call order with no positive or negative role, unlike Android,
			/// where each kind has one slot and a second call replaces the first.
			/// </summary>
			public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { dialog.Buttons.Add((text, handler)); return this; }
			public AlertDialog Create() => dialog;
		}
	}
}

namespace Android.Content
{
	public abstract class Context : Java.Lang.Object
	{
		public const string LocationService = "location";
		public const string TelephonyService = "phone";

		public Resources Resources => Host.Current.Resources;
		public Resources.Theme Theme => new Resources.Theme();
		public string PackageName => Host.Current.Package;
		public PackageManager PackageManager => new PackageManager();
		public Context ApplicationContext => Host.Current.App;
		public AssetManager Assets => new AssetManager();

		public string GetString(int resId) => Resources.GetString(resId);

		/// <summary>
		/// Any service but location and phone gives null here, where Android returns a manager for
		/// many more names.
		/// </summary>
		public Java.Lang.Object GetSystemService(string name) =>
			name == LocationService ? new Android.Locations.LocationManager() : name == TelephonyService ? new Android.Telephony.TelephonyManager() : null;

		/// <summary>The stand-in grants every permission.</summary>
		public Permission CheckSelfPermission(string permission) => Permission.Granted;

		public void StartActivity(Type type) => StartActivity(new Intent(this, type));
		public void StartActivity(Intent intent) => Host.Current.StartActivity(intent);
	}

	public class ContextWrapper : Context
	{
		/// <summary>
		/// Gives the wrapper itself; Android returns the context it wraps.
		/// </summary>
		public Context BaseContext => this;
	}

	[Flags]
	public enum ActivityFlags { ClearTask = 0x8000, NewTask = 0x10000000 }

	public class DialogClickEventArgs : EventArgs
	{
		internal DialogClickEventArgs() { }
	}

	/// <summary>An activity of the app (Component) or a request to another app (Action, Data).</summary>
	public class Intent : Java.Lang.Object
	{
		public const string ActionCall = "android.intent.action.CALL";
		public const string ActionSend = "android.intent.action.SEND";
		public const string ActionSendto = "android.intent.action.SENDTO";
		public const string ActionView = "android.intent.action.VIEW";
		public const string ExtraEmail = "android.intent.extra.EMAIL";
		public const string ExtraSubject = "android.intent.extra.SUBJECT";
		public const string ExtraText = "android.intent.extra.TEXT";

		internal readonly Type Component;
		internal readonly string Action;
		internal readonly Android.Net.Uri Data;
		internal string MimeType;
		internal ActivityFlags Flags;
		private readonly Dictionary<string, object> extras = new Dictionary<string, object>();

		public Intent(Context context, Type type) { Component = type; }
		public Intent(string action) { Action = action; }
		public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }

		public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
		public Intent SetType(string type) { MimeType = type; return this; }
		public Intent PutExtra(string name, string value) { extras[name] = value; return this; }
		public Intent PutExtra(string name, string[] value) { extras[name] = value; return this; }
		public Intent PutExtra(string name, int value) { extras[name] = value; return this; }

		public int GetIntExtra(string name, int defaultValue) => extras.TryGetValue(name, out var v) && v is int i ? i : defaultValue;
		public string GetStringExtra(string name) => extras.TryGetValue(name, out var v) ? v as string : null;
		public Bundle Extras => extras.Count == 0 ? null : new Bundle(extras);

		public override string ToString() =>
			string.Join(" ", new[] { Action, Data?.ToString(), MimeType }.Where(s => s != null)
				.Concat(extras.Select(e => e.Key.Substring(e.Key.LastIndexOf('.') + 1) + "=" + (e.Value is string[] a ? string.Join(",", a) : e.Value))));
	}

	public interface ISharedPreferences
	{
		ICollection<string> GetStringSet(string key, ICollection<string> defValues);
		ISharedPreferencesEditor Edit();
	}

	public interface ISharedPreferencesEditor
	{
		ISharedPreferencesEditor PutStringSet(string key, ICollection<string> values);
		void Apply();
		bool Commit();
	}
}

namespace Android.Content.PM
{
	public enum Permission { Granted = 0, Denied = -1 }

	public class PackageManager : Java.Lang.Object
	{
		internal PackageManager() { }
		/// <summary>
		/// Package name and flags are ignored: an unknown package gives this app's version here,
		/// where Android throws NameNotFoundException.
		/// </summary>
		public PackageInfo GetPackageInfo(string packageName, int flags) =>
			new PackageInfo { VersionName = Host.Current.VersionName, VersionCode = Host.Current.VersionCode };
	}

	public class PackageInfo : Java.Lang.Object
	{
		public string VersionName { get; internal set; }
		public int VersionCode { get; internal set; }
	}
}

namespace Android.Content.Res
{
	public class Configuration : Java.Lang.Object { }

	public class AssetManager : Java.Lang.Object
	{
		internal AssetManager() { }
		public Stream Open(string fileName) => File.OpenRead(Path.Combine(AppContext.BaseDirectory, "Assets", fileName));
	}

	/// <summary>
	/// The app's resources: ids from its generated Resource class, files read as plain XML from the
	/// Resources folder beside the app, texts and colors from Resources/values.
	/// </summary>
	public class Resources : Java.Lang.Object
	{
		private readonly Dictionary<string, int> ids = new Dictionary<string, int>();
		private readonly Dictionary<int, (string Kind, string Name)> names = new Dictionary<int, (string, string)>();
		private readonly Dictionary<string, string> values = new Dictionary<string, string>();
		private readonly string dir = Path.Combine(AppContext.BaseDirectory, "Resources");

		internal Resources(Type resourceClass)
		{
			foreach (var kind in resourceClass?.GetNestedTypes() ?? Type.EmptyTypes)
				foreach (var f in kind.GetFields().Where(f => f.IsLiteral && f.FieldType == typeof(int) && kind.Name != "Styleable"))
				{
					var id = (int)f.GetRawConstantValue();
					ids[kind.Name.ToLowerInvariant() + "/" + f.Name] = id;
					names.TryAdd(id, (kind.Name.ToLowerInvariant(), f.Name));
				}
			var folder = Path.Combine(dir, "values");
			foreach (var file in Directory.Exists(folder) ? Directory.GetFiles(folder, "*.xml") : new string[0])
				foreach (var e in XDocument.Load(file).Root.Elements())
					values[e.Name.LocalName + "/" + (string)e.Attribute("name")] = e.Value;
		}

		public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics();

		public string GetString(int id) => Text("@string/" + Name(id)) ?? throw new InvalidOperationException($"no string resource 0x{id:x}");
		public int GetIdentifier(string name, string defType, string defPackage) => Id(defType, name);
		public Android.Graphics.Color GetColor(int id, Theme theme) => new Android.Graphics.Color(ColorValue(id));

		public sealed class Theme : Java.Lang.Object { internal Theme() { } }

		/// <summary>0 when the Resource class has no such name.</summary>
		internal int Id(string kind, string name) => ids.TryGetValue(kind + "/" + name, out var id) ? id : 0;
		internal string Name(int id) => names.TryGetValue(id, out var n) ? n.Name : null;

		/// <summary>"@+id/x" or "@id/x" to the id (0 when unknown), anything else to -1 (no id).</summary>
		internal int Ref(string value) => value == null || !value.StartsWith("@") ? -1 : Id(value.Substring(1, value.IndexOf('/') - 1).TrimStart('+'), value.Substring(value.IndexOf('/') + 1));

		/// <summary>The file of a layout, menu or xml resource; the name is looked up lowercased, as aapt wants it.</summary>
		internal XElement Xml(int id)
		{
			var n = names.TryGetValue(id, out var x) ? x : throw new InvalidOperationException($"no resource 0x{id:x}");
			var file = Path.Combine(dir, n.Kind, n.Name + ".xml");
			return XDocument.Load(File.Exists(file) ? file : Path.Combine(dir, n.Kind, n.Name.ToLowerInvariant() + ".xml")).Root;
		}

		/// <summary>Resolves "@string/x" (null when missing); a literal comes back as it is.</summary>
		internal string Text(string value)
		{
			if (value == null || !value.StartsWith("@string/"))
				return value;
			if (!values.TryGetValue(value.Substring(1), out var s))
				return null;
			s = s.Trim();
			s = s.Length > 1 && s[0] == '"' && s[s.Length - 1] == '"' ? s.Substring(1, s.Length - 2) : System.Text.RegularExpressions.Regex.Replace(s, @"\s+", " ");
			return System.Text.RegularExpressions.Regex.Replace(s, @"\\(.)", m => m.Groups[1].Value == "n" ? "\n" : m.Groups[1].Value == "t" ? "\t" : m.Groups[1].Value);
		}

		internal int ColorValue(int id)
		{
			var s = values.TryGetValue("color/" + Name(id), out var v) ? v.Trim() : throw new InvalidOperationException($"no color resource 0x{id:x}");
			if (s.StartsWith("@color/"))
				return ColorValue(Id("color", s.Substring(7)));
			s = s.TrimStart('#');
			if (s.Length <= 4)
				s = string.Concat(s.Select(c => new string(c, 2)));
			var argb = Convert.ToUInt32(s, 16);
			return unchecked((int)(s.Length == 6 ? argb | 0xFF000000 : argb));
		}
	}
}

namespace Android.OS
{
	public interface IParcelable : IJavaObject { }

	public class Bundle : Java.Lang.Object, IParcelable
	{
		private readonly Dictionary<string, object> map;

		public Bundle() : this(new Dictionary<string, object>()) { }
		internal Bundle(Dictionary<string, object> map) { this.map = map; }

		private T Get<T>(string key, T defaultValue) => map.TryGetValue(key, out var v) && v is T t ? t : defaultValue;
		public bool GetBoolean(string key, bool defaultValue) => Get(key, defaultValue);
		public Bundle GetBundle(string key) => Get<Bundle>(key, null);
		public double GetDouble(string key) => Get(key, 0d);
		public float GetFloat(string key) => Get(key, 0f);
		public Java.Lang.Object GetParcelable(string key) => Get<Java.Lang.Object>(key, null);
		public void PutDouble(string key, double value) => map[key] = value;
		public void PutFloat(string key, float value) => map[key] = value;
		public void PutParcelable(string key, IParcelable value) => map[key] = value;
	}

	public enum BuildVersionCodes { M = 23, O = 26 }

	public static class Build
	{
		public static string Manufacturer => "Stand-in";
		public static string Model => "Phone";

		public static class VERSION
		{
			public static string Release => "8.0";
			/// <summary>
			/// Fixed at API 26 whatever runs the host.
			/// </summary>
			public static string Sdk => "26";
			public static BuildVersionCodes SdkInt => BuildVersionCodes.O;
		}
	}
}

namespace Android.Preferences
{
	public static class PreferenceManager
	{
		/// <summary>Kept as JSON in the personal folder.</summary>
		public static ISharedPreferences GetDefaultSharedPreferences(Context context) => Host.Current.Prefs;
	}

	/// <summary>Opens the fragment of its first header when it is created, as a phone does on choosing it.</summary>
	public class PreferenceActivity : Activity
	{
		public virtual void OnBuildHeaders(IList<Header> target) { }
		protected virtual bool IsValidFragment(string fragmentName) => false;

		public void LoadHeadersFromResource(int headersResId, IList<Header> target)
		{
			foreach (var e in Resources.Xml(headersResId).Elements())
				target.Add(new Header { Fragment = Host.Attr(e, "fragment"), Title = Resources.Text(Host.Attr(e, "title")) });
		}

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			var headers = new List<Header>();
			OnBuildHeaders(headers);
			var name = headers.FirstOrDefault()?.Fragment;
			if (name != null && IsValidFragment(name))
				Host.Current.AttachFragment(this, (Fragment)Activator.CreateInstance(Host.Current.TypeOf(name)), null, -1);
		}

		public class Header : Java.Lang.Object
		{
			internal string Fragment, Title;
		}
	}

	public class PreferenceFragment : Fragment
	{
		internal readonly List<Preference> Preferences = new List<Preference>();

		/// <summary>Every element with a key becomes a preference; a list preference gets its stored values.</summary>
		public void AddPreferencesFromResource(int preferencesResId)
		{
			var res = Host.Current.Resources;
			foreach (var e in res.Xml(preferencesResId).Descendants().Where(e => Host.Attr(e, "key") != null))
			{
				var key = Host.Attr(e, "key");
				var p = e.Name.LocalName == nameof(MultiSelectListPreference)
					? new MultiSelectListPreference { Values = Host.Current.Prefs.GetStringSet(key, new List<string>()) }
					: new Preference();
				p.Key = key;
				p.Title = res.Text(Host.Attr(e, "title"));
				p.Summary = res.Text(Host.Attr(e, "summary"));
				Preferences.Add(p);
			}
		}

		public Preference FindPreference(string key) => Preferences.FirstOrDefault(p => p.Key == key);
	}

	public class Preference : Java.Lang.Object
	{
		internal string Title;
		public string Key { get; internal set; }
		public string Summary { get; set; }
		public IOnPreferenceChangeListener OnPreferenceChangeListener { get; set; }

		public interface IOnPreferenceChangeListener
		{
			bool OnPreferenceChange(Preference preference, Java.Lang.Object newValue);
		}
	}

	public class MultiSelectListPreference : Preference
	{
		internal string[] Entries = new string[0], EntryValues = new string[0];
		public void SetEntries(string[] entries) => Entries = entries;
		public void SetEntryValues(string[] entryValues) => EntryValues = entryValues;
		public ICollection<string> Values { get; internal set; }
	}
}

namespace Android.Support.V7.App
{
	public class AppCompatActivity : Android.App.Activity
	{
		private ActionBar supportActionBar;
		public void SetSupportActionBar(Android.Support.V7.Widget.Toolbar toolbar) => supportActionBar = toolbar == null ? null : new ActionBar();
		/// <summary>Null until a toolbar is set, as with a NoActionBar theme.</summary>
		public ActionBar SupportActionBar => supportActionBar;
	}

	public class ActionBar : Java.Lang.Object
	{
		internal ActionBar() { }
		/// <summary>
		/// Does nothing here; on Android the up arrow appears.
		/// </summary>
		public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) { }
	}

	/// <summary>The drawer's hamburger: the home item opens and closes the drawer.</summary>
	public class ActionBarDrawerToggle : Java.Lang.Object, Android.Support.V4.Widget.DrawerLayout.IDrawerListener
	{
		private readonly Android.Support.V4.Widget.DrawerLayout drawer;

		public ActionBarDrawerToggle(Android.App.Activity activity, Android.Support.V4.Widget.DrawerLayout drawerLayout, int openDrawerContentDescRes, int closeDrawerContentDescRes)
		{
			drawer = drawerLayout;
		}

		public bool DrawerIndicatorEnabled { get; set; } = true;
		/// <summary>
		/// Does nothing here; on Android it updates the hamburger to the drawer's state.
		/// </summary>
		public void SyncState() { }
		public void OnConfigurationChanged(Configuration newConfig) { }

		public bool OnOptionsItemSelected(IMenuItem item)
		{
			if (item.ItemId != HostMenuItem.Home || !DrawerIndicatorEnabled)
				return false;
			drawer.Open = !drawer.Open;
			return true;
		}
	}
}

namespace Android.Gms.Common
{
	/// <summary>Play services are always there.</summary>
	public class GoogleApiAvailability : Java.Lang.Object
	{
		public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();
		public int IsGooglePlayServicesAvailable(Context context) => ConnectionResult.Success;
		public bool IsUserResolvableError(int errorCode) => false;
	}

	public class ConnectionResult : Java.Lang.Object
	{
		public const int Success = 0;
	}
}

namespace Android.Locations
{
	public class LocationManager : Java.Lang.Object
	{
		public const string GpsProvider = "gps";

		/// <summary>The host's location setting; null when it has none.</summary>
		public Location GetLastKnownLocation(string provider) =>
			Host.Current.Location is (double lat, double lng) ? new Location { Latitude = lat, Longitude = lng } : null;
	}

	public class Location : Java.Lang.Object
	{
		public double Latitude { get; internal set; }
		public double Longitude { get; internal set; }
	}
}

namespace Android.Telephony
{
	public enum PhoneType { None = 0, Gsm = 1 }

	public class TelephonyManager : Java.Lang.Object
	{
		/// <summary>
		/// Always GSM here, so code that checks for a phone never meets a device without one.
		/// </summary>
		public PhoneType PhoneType => PhoneType.Gsm;
	}
}

namespace Android.Net
{
	public class Uri : Java.Lang.Object
	{
		private readonly string text;
		private Uri(string text) { this.text = text; }
		public static Uri Parse(string uriString) => new Uri(uriString);
		/// <summary>
		/// EscapeDataString also encodes ! ' ( ) *, which Android's Uri.encode leaves as they are.
		/// </summary>
		public static string Encode(string s) => System.Uri.EscapeDataString(s);
		public override string ToString() => text;
	}
}
