// Stands in for the phone's user and screen: the driver the launcher and the tests use to start an app on the host, read the screen and give input.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Preferences;
using Android.Support.Design.Widget;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Com.Sothree.Slidinguppanel;

namespace AndroidHost
{
	/// <summary>
	/// Runs an app on the host and uses it as a person would. Every input runs on the UI thread,
	/// then the phone settles: the UI loop has been idle for 300 ms and no async void method it
	/// started is still running (or it has been idle for 2 s, or Timeout has passed).
	/// </summary>
	public sealed class Phone : IDisposable
	{
		private static readonly HashSet<Type> Plain = new HashSet<Type> { typeof(LinearLayout), typeof(FrameLayout), typeof(ScrollView), typeof(CoordinatorLayout), typeof(CardView), typeof(SwipeRefreshLayout), typeof(DrawerLayout), typeof(Toolbar) };
		private readonly Host host = new Host();
		private int sentShown, crashesShown;

		/// <summary>The device language (Locale.Default), "de" unless set before Start.</summary>
		public string Language { get => host.Language; set => host.Language = value; }
		/// <summary>The last known GPS location; none unless set.</summary>
		public (double Latitude, double Longitude)? Location { get => host.Location; set => host.Location = value; }
		public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(10);

		public string TopActivity => Ui(() => host.Top?.GetType().Name);
		/// <summary>Intents sent to other apps (call, mail, browser), as "action data extras".</summary>
		public IReadOnlyList<string> Intents => Ui(() => host.Sent.ToList());
		/// <summary>Exceptions the app let escape on the UI thread (on a phone, crashes).</summary>
		public IReadOnlyList<Exception> Crashes => Ui(() => host.Crashes.ToList());

		/// <summary>Creates the app's Application and runs its OnCreate, then starts the launcher activity as soon as OnCreate returns, as Android does.</summary>
		public void Start(Assembly app)
		{
			host.Start(app);
			Do(host.Launch);
		}

		public void Dispose()
		{
			host.Looper.Stop();
			if (Host.Current == host)
				Host.Current = null;
		}

		/// <summary>The screen as text; toasts, intents sent and crashes since the last call included.</summary>
		public string Screen(bool options = false) => Ui(() => Render(options, true));

		/// <summary>Whether a view with this id is visible.</summary>
		public bool Shows(string idName) => Ui(() => host.Resources.Id("id", idName) is int id && id != 0 && Views().Any(v => v.Id == id));

		/// <summary>Taps the nth visible view with the id.</summary>
		public void Tap(string idName, int nth = 0) => Input(() => Click(Find(idName, nth)));

		/// <summary>Taps the visible text: an exact match first, else one that contains it.</summary>
		public void TapText(string text) => Input(() =>
		{
			var texts = Views().OfType<TextView>().ToList();
			Click(texts.FirstOrDefault(t => t.Text == text) ?? texts.FirstOrDefault(t => t.Text.Contains(text, StringComparison.OrdinalIgnoreCase))
				?? throw new ArgumentException($"no visible text '{text}' on the screen"));
		});

		public void TapRow(string listIdName, int index) => Input(() =>
		{
			var list = Find(listIdName, 0) as RecyclerView ?? throw new ArgumentException($"#{listIdName} is no list");
			Click(list.GetChildAt(index) ?? throw new ArgumentException($"#{listIdName} has {list.ChildCount} rows"));
		});

		/// <summary>Types into an EditText, or into a SearchView (which hears OnQueryTextChange).</summary>
		public void Type(string idName, string text) => Input(() =>
		{
			switch (Find(idName, 0))
			{
				case SearchView search:
					search.Query = text;
					search.Listener?.OnQueryTextChange(text);
					break;
				case EditText edit:
					edit.Text = text;
					break;
				default:
					throw new ArgumentException($"#{idName} takes no text");
			}
		});

		/// <summary>Submits a SearchView's query.</summary>
		public void Submit(string idName) => Input(() =>
		{
			var search = Find(idName, 0) as SearchView ?? throw new ArgumentException($"#{idName} is no search view");
			search.Listener?.OnQueryTextSubmit(search.Query);
		});

		/// <summary>
		/// Chooses an options menu entry, or else a drawer entry (opening the drawer), by title or id
		/// name. "home" (or "up") is the toolbar's home button.
		/// </summary>
		public void Menu(string entry) => Input(() =>
		{
			var top = Top();
			if (entry == "home" || entry == "up")
			{
				if (!top.OnOptionsItemSelected(new HostMenuItem(HostMenuItem.Home, entry)) && top.GetType().GetCustomAttribute<ActivityAttribute>()?.ParentActivity != null)
					top.Finish();
				return;
			}
			var item = Pick(Options(top), entry);
			if (item != null)
			{
				top.OnOptionsItemSelected(item);
				return;
			}
			var nav = Views().OfType<NavigationView>().FirstOrDefault();
			item = (nav == null ? null : Pick((HostMenu)nav.Menu, entry)) ?? throw new ArgumentException($"no menu entry '{entry}'");
			if (nav.Parent is DrawerLayout drawer)
				drawer.Open = true;
			nav.Listener?.OnNavigationItemSelected(item);
		});

		/// <summary>Presses a button of the open dialog; the dialog closes first.</summary>
		public void Dialog(string buttonText) => Do(() =>
		{
			var dialog = host.OpenDialog ?? throw new ArgumentException("no dialog is open");
			var button = dialog.Buttons.FirstOrDefault(b => string.Equals(b.Text, buttonText, StringComparison.OrdinalIgnoreCase));
			if (button.Text == null)
				throw new ArgumentException($"the dialog has no button '{buttonText}'");
			host.Dialog = null;
			button.Handler?.Invoke(dialog, new DialogClickEventArgs());
		});

		/// <summary>Chooses the values of a list preference on the screen: its listener hears them, and if it agrees they are stored.</summary>
		public void SetPreference(string key, params string[] values) => Input(() =>
		{
			var preference = Top().Fragments.OfType<PreferenceFragment>().Select(f => f.FindPreference(key)).FirstOrDefault(p => p != null) as MultiSelectListPreference
				?? throw new ArgumentException($"no list preference '{key}' on the screen");
			var unknown = values.Except(preference.EntryValues).ToList();
			if (unknown.Any())
				throw new ArgumentException($"{key} does not offer {string.Join(", ", unknown)}");
			var set = new Java.Util.HashSet(values);
			if (preference.OnPreferenceChangeListener?.OnPreferenceChange(preference, set) == false)
				return;
			preference.Values = set.Items.ToList();
			host.Prefs.Edit().PutStringSet(key, preference.Values).Apply();
		});

		/// <summary>Taps a map marker by its title or id (m0, m1, ...).</summary>
		public void TapMarker(string titleOrId) => Input(() =>
		{
			var map = Map();
			var marker = map.Markers.FirstOrDefault(m => m.Title == titleOrId || m.Id == titleOrId) ?? throw new ArgumentException($"no marker '{titleOrId}' on the map");
			map.MarkerListener?.OnMarkerClick(marker);
		});

		/// <summary>Moves the map as a swipe or pinch would.</summary>
		public void MoveCamera(double latitude, double longitude, float zoom) =>
			Input(() => Map().MoveCamera(CameraUpdateFactory.NewLatLngZoom(new LatLng(latitude, longitude), zoom)));

		public void TapMap(double latitude, double longitude) => Input(() => Map().ClickListener?.OnMapClick(new LatLng(latitude, longitude)));

		/// <summary>Follows a link of the shown page, by its url or text; a page the client does not take over is opened.</summary>
		public void FollowLink(string urlOrText) => Input(() =>
		{
			var web = Views().OfType<WebView>().FirstOrDefault(w => w.Html != null) ?? throw new ArgumentException("no web page on the screen");
			var url = Links(web.Html).Where(l => l.Text == urlOrText || l.Url == urlOrText).Select(l => l.Url).FirstOrDefault()
				?? (urlOrText.Contains(':') ? urlOrText : throw new ArgumentException($"no link '{urlOrText}' on the page"));
			if (web.Client?.ShouldOverrideUrlLoading(web, url) == true)
				return;
			web.Html = null;
			web.Url = url;
		});

		/// <summary>Closes a cancelable dialog or an open drawer, else the activity hears OnBackPressed.</summary>
		public void Back() => Do(() =>
		{
			if (host.OpenDialog != null)
			{
				if (host.Dialog.Cancelable)
					host.Dialog = null;
				return;
			}
			var drawer = Views().OfType<DrawerLayout>().FirstOrDefault(d => d.Open);
			if (drawer != null)
				drawer.Open = false;
			else
				host.Top?.OnBackPressed();
		});

		/// <summary>Waits until the screen shows the text, then settles; throws with the screen after the timeout.</summary>
		public void WaitFor(string text, TimeSpan? timeout = null)
		{
			string screen = null;
			if (!Until(() => (screen = Ui(() => Render(false, false))).Contains(text), timeout ?? Timeout))
				throw new TimeoutException($"'{text}' did not show within {(timeout ?? Timeout).TotalSeconds} s:\n{screen}");
			Settle();
		}

		/// <summary>Work queued for the thread pool (a task whose continuation comes back to the UI thread) is waited for too.</summary>
		public void Settle() => Until(() => host.Looper.Quiet >= 300 && ThreadPool.PendingWorkItemCount == 0 && (host.Looper.Pending == 0 || host.Looper.Quiet >= 2000), Timeout);

		private static bool Until(Func<bool> condition, TimeSpan timeout)
		{
			var end = DateTime.UtcNow + timeout;
			while (!condition())
			{
				if (DateTime.UtcNow > end)
					return false;
				Thread.Sleep(20);
			}
			return true;
		}

		private T Ui<T>(Func<T> f)
		{
			var result = default(T);
			host.Looper.Send(_ => result = f(), null);
			return result;
		}

		private void Do(Action action)
		{
			host.Looper.Send(_ => action(), null);
			Settle();
		}

		/// <summary>Input to the activity; an open dialog is modal and takes none.</summary>
		private void Input(Action action) => Do(() =>
		{
			if (host.OpenDialog is AlertDialog d)
				throw new InvalidOperationException($"the dialog {Q(d.Title)} is open");
			action();
		});

		private Activity Top() => host.Top ?? throw new InvalidOperationException("the app is closed");

		/// <summary>The visible views of the top activity: none under a Gone or Invisible view or in a hidden panel.</summary>
		private IEnumerable<View> Views() => Shown(host.Top?.Content);

		private static IEnumerable<View> Shown(View view)
		{
			if (view == null || view.Visibility != ViewStates.Visible)
				return Enumerable.Empty<View>();
			return new[] { view }.Concat(Children(view).ToList().SelectMany(Shown));
		}

		private static IEnumerable<View> Children(View view) =>
			view is SlidingUpPanelLayout panel && panel.GetPanelState() == SlidingUpPanelLayout.PanelState.Hidden ? view.Children.Take(1) : view.Children;

		private View Find(string idName, int nth)
		{
			var id = host.Resources.Id("id", idName);
			if (id == 0)
				throw new ArgumentException($"no id '{idName}' in Resource.Id");
			return Views().Where(v => v.Id == id).ElementAtOrDefault(nth) ?? throw new ArgumentException($"no visible #{idName} on the screen");
		}

		/// <summary>
		/// A view in a closed drawer opens it first. In a list, the item touch listeners see the down
		/// event at the row first and may take the tap; else the tapped view's touch listener sees it
		/// and may keep the list's listeners from the up event. A touch listener that handles the
		/// down or up event takes the tap. Otherwise the tapped view, or the nearest parent that
		/// listens, is clicked.
		/// </summary>
		private static void Click(View target)
		{
			RecyclerView list = null;
			var y = 0;
			for (var row = target; row.Parent != null && list == null; row = row.Parent)
				if (row is NavigationView && row.Parent is DrawerLayout drawer)
					drawer.Open = true;
				else if (row.Parent is RecyclerView rowList)
				{
					list = rowList;
					y = row.Top + RecyclerView.RowHeight / 2;
				}
			target.Parent?.RequestDisallowInterceptTouchEvent(false);
			bool Intercepted(bool up) => list != null && !list.DisallowIntercept &&
				list.TouchListeners.Any(l => l.OnInterceptTouchEvent(list, new MotionEvent(up, 10, y)));
			if (Intercepted(false) || target.Touched() || Intercepted(true) || target.Touched())
				return;
			for (var v = target; v != null && !v.PerformClick(); v = v.Parent) { }
		}

		private HostMenuItem Pick(HostMenu menu, string entry) =>
			menu.Shown.FirstOrDefault(i => string.Equals(i.Title, entry, StringComparison.OrdinalIgnoreCase) || host.Resources.Name(i.ItemId) == entry);

		/// <summary>The options menu, created by OnCreateOptionsMenu when first asked for.</summary>
		private static HostMenu Options(Activity activity)
		{
			if (activity.OptionsMenu == null)
			{
				activity.OptionsMenu = new HostMenu();
				activity.OnCreateOptionsMenu(activity.OptionsMenu);
			}
			return activity.OptionsMenu;
		}

		private GoogleMap Map() => Views().OfType<MapView>().FirstOrDefault(m => m.Ready)?.Map ?? throw new ArgumentException("no map on the screen");

		private static string Q(string s) => "\"" + s?.Replace("\n", " / ") + "\"";

		private static IEnumerable<(string Url, string Text)> Links(string html) =>
			Regex.Matches(html, @"<a\s[^>]*href\s*=\s*[""']([^""']*)[""'][^>]*>(.*?)</a>", RegexOptions.Singleline | RegexOptions.IgnoreCase)
				.Select(m => (WebUtility.HtmlDecode(m.Groups[1].Value), Regex.Replace(m.Groups[2].Value, "<[^>]+>", "").Trim()));

		/// <summary>The page's text, a line per block; a link as its text and [url].</summary>
		private static IEnumerable<string> PageText(string html)
		{
			html = Regex.Replace(html, @"<(script|style|head)\b.*?</\1>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
			html = Regex.Replace(html, @"<a\s[^>]*href\s*=\s*[""']([^""']*)[""'][^>]*>(.*?)</a>", "$2 [$1]", RegexOptions.Singleline | RegexOptions.IgnoreCase);
			html = Regex.Replace(html, @"<(br|/?p|/?div|/?h\d|/?li|/?tr|/?table|/?ul|/?ol)\b[^>]*>", "\n", RegexOptions.IgnoreCase);
			html = WebUtility.HtmlDecode(Regex.Replace(html, "<[^>]+>", ""));
			return html.Split('\n').Select(l => Regex.Replace(l, @"\s+", " ").Trim()).Where(l => l.Length > 0);
		}

		private string Render(bool options, bool consume)
		{
			var sb = new StringBuilder();
			var top = host.Top;
			if (top == null)
				sb.AppendLine("(no activity: the app is closed)");
			else
			{
				sb.AppendLine($"[{top.GetType().Name}] {top.Title}".TrimEnd());
				Print(sb, top.Content, 1);
				foreach (var p in top.Fragments.OfType<PreferenceFragment>().SelectMany(f => f.Preferences))
					sb.AppendLine($"  {p.GetType().Name} {p.Key} {Q(p.Title)}: {p.Summary}" + (p is MultiSelectListPreference m ? $" (choices: {string.Join(", ", m.EntryValues)})" : ""));
				if (options)
					sb.AppendLine("  options: " + string.Join(" | ", Options(top).Shown.Select(i => i.Title)));
			}
			if (host.OpenDialog is AlertDialog d)
				sb.AppendLine($"dialog {Q(d.Title)}: {d.Message} " + string.Join(" ", d.Buttons.Select(b => $"[{b.Text}]")));
			host.Toasts.ForEach(t => sb.AppendLine("toast: " + t));
			host.Sent.Skip(sentShown).ToList().ForEach(s => sb.AppendLine("sent: " + s));
			host.Crashes.Skip(crashesShown).ToList().ForEach(e => sb.AppendLine($"crash: {e.GetType().Name}: {e.Message} {e.StackTrace?.Split('\n')[0].Trim()}"));
			if (consume)
			{
				host.Toasts.Clear();
				sentShown = host.Sent.Count;
				crashesShown = host.Crashes.Count;
			}
			return sb.ToString().TrimEnd();
		}

		/// <summary>A line per view with its type, id and what it shows; plain layouts are left out, their children kept.</summary>
		private void Print(StringBuilder sb, View view, int depth)
		{
			if (view == null || view.Visibility == ViewStates.Gone)
				return;
			var flat = Plain.Contains(view.GetType()) && view.Visibility == ViewStates.Visible;
			if (!flat)
				sb.AppendLine(new string(' ', depth * 2) + Line(view));
			if (view.Visibility != ViewStates.Visible)
				return;
			var inner = flat ? depth : depth + 1;
			var pad = new string(' ', inner * 2);
			switch (view)
			{
				case RecyclerView list:
					for (var i = 0; i < list.ChildCount; i++)
						sb.AppendLine(pad + $"[{i}] " + string.Join(" | ", Shown(list.GetChildAt(i))
							.Select(v => v is TextView t ? (t.Text.Length > 0 ? t.Text.Replace("\n", " / ") : null) : v is ImageButton && v.Id > 0 ? "#" + host.Resources.Name(v.Id) : null)
							.Where(s => s != null)));
					return;
				case WebView web when web.Html != null:
					foreach (var line in PageText(web.Html))
						sb.AppendLine(pad + "| " + line);
					return;
				case MapView mapView when mapView.Ready:
					var map = mapView.Map;
					foreach (var m in map.Markers.Take(30))
						sb.AppendLine(pad + $"marker {m.Id}" + (m.Title != null ? " " + Q(m.Title) : "") + $" at {m.Position} {m.Icon?.Name ?? "red"}");
					if (map.Markers.Count > 30)
						sb.AppendLine(pad + $"... {map.Markers.Count - 30} more markers");
					foreach (var c in map.Circles.Where(c => c.Visible))
						sb.AppendLine(pad + FormattableString.Invariant($"circle at {c.Options.Center} radius {c.Options.Radius} m"));
					break;
			}
			foreach (var child in Children(view).ToList())
				Print(sb, child, inner);
			if (view is NavigationView nav)
				sb.AppendLine(pad + "menu: " + string.Join(" | ", ((HostMenu)nav.Menu).Shown.Select(i => i.Checked ? i.Title + " (checked)" : i.Title)));
		}

		private string Line(View view)
		{
			var s = view.GetType().Name + (host.Resources.Name(view.Id) is string name ? " #" + name : "");
			switch (view)
			{
				case TextView t when t.Text.Length > 0:
					s += " " + Q(t.Password ? new string('*', t.Text.Length) : t.Text);
					break;
				case TextView t when t.Hint != null:
					s += " hint " + Q(t.Hint);
					break;
				case ImageView i when i.Image != null:
					s += $" [{i.Image}]";
					break;
				case SearchView search:
					s += " " + Q(search.Query);
					break;
				case RecyclerView list:
					s += $" ({list.ChildCount} rows)";
					break;
				case MapView m when m.Ready:
					s += FormattableString.Invariant($" camera {m.Map.CameraPosition.Target} zoom {m.Map.CameraPosition.Zoom:0.##}");
					break;
				case NavigationView _:
					s += view.Parent is DrawerLayout d && d.Open ? " (drawer open)" : " (drawer closed)";
					break;
				case SlidingUpPanelLayout panel:
					s += " panel " + panel.GetPanelState();
					break;
				case WebView web when web.Html == null:
					s += " page " + web.Url;
					break;
			}
			return view.Visibility == ViewStates.Invisible ? s + " (invisible)" : s;
		}
	}
}
