// Stands in for Mono.Android's views and widgets and the support libraries' widgets: Android.Views, Android.Widget, Android.Webkit, Android.Support.Design/V4/V7 widgets and SlidingUpPanel.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidHost;

namespace Android.Views
{
	public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

	public enum MeasureSpecMode { Unspecified = 0 }

	[Flags]
	public enum GravityFlags { Left = 3 }

	[Register("android.view.View")]
	public class View : Java.Lang.Object
	{
		internal readonly List<View> Children = new List<View>();
		internal ViewGroup Parent;
		internal int Left, Top, Right, PaddingTop, PaddingBottom;
		private IOnClickListener clickListener;

		/// <summary>
		/// Attrs are ignored here, unlike Android's View, which reads id, padding and other
		/// attributes from them.
		/// </summary>
		public View(Context context, IAttributeSet attrs = null) { Context = context; }

		public Context Context { get; }
		public Resources Resources => Context.Resources;
		public int Id { get; set; } = -1;
		public ViewStates Visibility { get; set; }
		public object Tag { get; set; }
		public float Alpha { get; set; } = 1;
		public ViewGroup.LayoutParams LayoutParameters { get; set; }
		public Drawable Background { get; set; }
		public int Bottom { get; private set; }
		public int Width => Right - Left;
		public int PaddingLeft { get; private set; }
		public int PaddingRight { get; private set; }
		public int MeasuredWidth { get; private set; }
		public int MeasuredHeight { get; private set; }

		public event EventHandler Click;
		public event EventHandler<TouchEventArgs> Touch;

		/// <summary>True when a touch listener handled the event, so the view does not click.</summary>
		internal bool Touched()
		{
			var e = new TouchEventArgs();
			Touch?.Invoke(this, e);
			return Touch != null && e.Handled;
		}

		/// <summary>
		/// Here this listener and Click handlers both run; in Mono.Android the Click event is
		/// itself the click listener, so each replaces the other.
		/// </summary>
		public void SetOnClickListener(IOnClickListener l) => clickListener = l;

		/// <summary>False when nothing listens for clicks on this view.</summary>
		internal bool PerformClick()
		{
			if (clickListener == null && Click == null)
				return false;
			clickListener?.OnClick(this);
			Click?.Invoke(this, EventArgs.Empty);
			return true;
		}

		public T FindViewById<T>(int id) where T : View => (T)Find(id);

		internal View Find(int id) => Id == id ? this : Children.Select(c => c.Find(id)).FirstOrDefault(v => v != null);

		public void SetPadding(int left, int top, int right, int bottom)
		{
			PaddingLeft = left; PaddingTop = top; PaddingRight = right; PaddingBottom = bottom;
		}

		/// <summary>
		/// Empty here: Background is left as it was, whereas Android sets a background of that
		/// color.
		/// </summary>
		public void SetBackgroundColor(Color color) { }

		public void Measure(int widthMeasureSpec, int heightMeasureSpec) => OnMeasure(widthMeasureSpec, heightMeasureSpec);

		/// <summary>Wraps the content: the largest child, or a text of 8 x 19 dp a character.</summary>
		protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
		{
			// The specs pass to children unchanged and never bound the size, whereas Android
			// honours an exact or at-most spec.
			Children.ForEach(c => c.Measure(widthMeasureSpec, heightMeasureSpec));
			var text = (this as TextView)?.Text.Length ?? 0;
			SetMeasuredDimension(PaddingLeft + PaddingRight + Math.Max(text * 21, Children.Select(c => c.MeasuredWidth).DefaultIfEmpty().Max()),
				PaddingTop + PaddingBottom + Math.Max(text > 0 ? 50 : 0, Children.Select(c => c.MeasuredHeight).DefaultIfEmpty().Max()));
		}

		protected void SetMeasuredDimension(int measuredWidth, int measuredHeight)
		{
			MeasuredWidth = measuredWidth;
			MeasuredHeight = measuredHeight;
		}

		public void Layout(int l, int t, int r, int b)
		{
			// Children are not positioned here, whereas Android's layout calls OnLayout so groups
			// place their children.
			Left = l; Top = t; Right = r; Bottom = b;
		}

		public void Draw(Canvas canvas)
		{
			OnDraw(canvas);
			// Children are drawn whatever their Visibility, whereas an Android group skips
			// children that are not visible.
			Children.ForEach(c => c.Draw(canvas));
		}

		protected virtual void OnDraw(Canvas canvas) { }
		protected virtual IParcelable OnSaveInstanceState() => null;
		protected virtual void OnRestoreInstanceState(IParcelable state) { }

		public interface IOnClickListener
		{
			void OnClick(View v);
		}

		public class TouchEventArgs : EventArgs
		{
			public bool Handled { get; set; } = true;
		}

		public static class MeasureSpec
		{
			public static int MakeMeasureSpec(int size, MeasureSpecMode mode) => (size & 0x3FFFFFFF) | (int)mode;
		}
	}

	public abstract class ViewGroup : View
	{
		protected ViewGroup(Context context, IAttributeSet attrs = null) : base(context, attrs) { }

		internal bool DisallowIntercept;

		public int ChildCount => Children.Count;

		/// <summary>Until the tap ends, this group and its parents let the touched child have it.</summary>
		public void RequestDisallowInterceptTouchEvent(bool disallowIntercept)
		{
			for (ViewGroup group = this; group != null; group = group.Parent)
				group.DisallowIntercept = disallowIntercept;
		}

		public View GetChildAt(int index) => index >= 0 && index < Children.Count ? Children[index] : null;

		public void AddView(View child)
		{
			// A child that already has a parent is taken without a check and stays in the old
			// parent's list; Android throws instead.
			child.Parent = this;
			Children.Add(child);
		}

		public void RemoveAllViews()
		{
			Children.ForEach(c => c.Parent = null);
			Children.Clear();
		}

		/// <summary>The layout params a child inflated into this group gets.</summary>
		internal virtual LayoutParams NewLayoutParams() => new LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);

		public class LayoutParams : Java.Lang.Object
		{
			public const int MatchParent = -1;
			public const int WrapContent = -2;
			/// <summary>
			/// Width and height are dropped; Android's LayoutParams keep them.
			/// </summary>
			public LayoutParams(int width, int height) { }
		}
	}

	public interface IMenu
	{
		IMenuItem FindItem(int id);
		void Clear();
		IMenuItem Add(int groupId, int itemId, int order, string title);
	}

	public interface IMenuItem
	{
		int ItemId { get; }
		IMenuItem SetTitle(string title);
		IMenuItem SetVisible(bool visible);
		IMenuItem SetChecked(bool @checked);
	}

	public class MenuInflater : Java.Lang.Object
	{
		public MenuInflater(Context context) { }

		/// <summary>Items of groups and submenus are flattened in file order.</summary>
		public void Inflate(int menuRes, IMenu menu)
		{
			var res = Host.Current.Resources;
			// Group ids and orders are always 0 and other item attributes are not read; Android's
			// inflater reads them.
			foreach (var e in res.Xml(menuRes).Descendants().Where(e => e.Name.LocalName == "item"))
				menu.Add(0, res.Ref(Host.Attr(e, "id")), 0, res.Text(Host.Attr(e, "title"))).SetVisible(Host.Attr(e, "visible") != "false");
		}
	}

	public class LayoutInflater : Java.Lang.Object
	{
		private readonly Context context;
		private LayoutInflater(Context context) { this.context = context; }

		public static LayoutInflater From(Context context) => new LayoutInflater(context);
		public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);
		public View Inflate(int resource, ViewGroup root, bool attachToRoot) => Host.Current.Inflate(context, resource, root, attachToRoot);
	}

	public class MotionEvent : Java.Lang.Object
	{
		internal readonly bool Up;
		private readonly float x, y;
		internal MotionEvent(bool up, float x, float y) { Up = up; this.x = x; this.y = y; }
		public float GetX() => x;
		public float GetY() => y;
	}

	/// <summary>Reports a down followed by an up at the same place as a single tap.</summary>
	public class GestureDetector : Java.Lang.Object
	{
		private readonly IOnGestureListener listener;
		private MotionEvent down;

		public GestureDetector(Context context, IOnGestureListener listener) { this.listener = listener; }

		public bool OnTouchEvent(MotionEvent e)
		{
			if (!e.Up)
			{
				down = e;
				return false;
			}
			var tap = down != null && Math.Abs(down.GetX() - e.GetX()) < 20 && Math.Abs(down.GetY() - e.GetY()) < 20;
			down = null;
			return tap && listener.OnSingleTapUp(e);
		}

		public interface IOnGestureListener
		{
			bool OnSingleTapUp(MotionEvent e);
		}

		public class SimpleOnGestureListener : Java.Lang.Object, IOnGestureListener
		{
			public virtual bool OnSingleTapUp(MotionEvent e) => false;
		}
	}
}

namespace Android.Widget
{
	[Register("android.widget.TextView")]
	public class TextView : View
	{
		private string text = "";
		internal string Hint;
		internal bool Password;

		public TextView(Context context, IAttributeSet attrs = null) : base(context, attrs) { }

		public string Text { get => text; set => text = value ?? ""; }
		public void SetTextColor(Color color) { }

		protected override void OnDraw(Canvas canvas)
		{
			if (canvas.Bitmap != null)
				canvas.Bitmap.Text += Text;
		}
	}

	[Register("android.widget.EditText")]
	public class EditText : TextView
	{
		public EditText(Context context, IAttributeSet attrs = null) : base(context, attrs) { }
	}

	[Register("android.widget.Button")]
	public class Button : TextView
	{
		public Button(Context context, IAttributeSet attrs = null) : base(context, attrs) { }
	}

	[Register("android.widget.ImageView")]
	public class ImageView : View
	{
		internal string Image;
		public ImageView(Context context, IAttributeSet attrs = null) : base(context, attrs) { }
		public void SetImageResource(int resId) => Image = Resources.Name(resId);
	}

	[Register("android.widget.ImageButton")]
	public class ImageButton : ImageView
	{
		public ImageButton(Context context, IAttributeSet attrs = null) : base(context, attrs) { }
	}

	[Register("android.widget.RatingBar")]
	public class RatingBar : View
	{
		public RatingBar(Context context, IAttributeSet attrs = null) : base(context, attrs) { }
	}

	[Register("android.widget.LinearLayout")]
	public class LinearLayout : ViewGroup
	{
		public LinearLayout(Context context, IAttributeSet attrs = null) : base(context, attrs) { }
	}

	[Register("android.widget.FrameLayout")]
	public class FrameLayout : ViewGroup
	{
		public FrameLayout(Context context, IAttributeSet attrs = null) : base(context, attrs) { }
	}

	[Register("android.widget.ScrollView")]
	public class ScrollView : FrameLayout
	{
		public ScrollView(Context context, IAttributeSet attrs = null) : base(context, attrs) { }
	}

	public enum ToastLength { Short = 0, Long = 1 }

	/// <summary>The host prints a shown toast once.</summary>
	public class Toast : Java.Lang.Object
	{
		private readonly string text;
		private Toast(string text) { this.text = text; }
		public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);
		public void Show() => Host.Current.RunOnUi(() => Host.Current.Toasts.Add(text));
	}
}

namespace Android.Webkit
{
	/// <summary>Keeps the page; the host prints its text and follows its links.</summary>
	[Register("android.webkit.WebView")]
	public class WebView : View
	{
		internal string Html, Url;
		internal WebViewClient Client;

		public WebView(Context context, IAttributeSet attrs = null) : base(context, attrs) { }

		/// <summary>
		/// Mime type, encoding and history URL are ignored and nothing is rendered; Android renders
		/// the page.
		/// </summary>
		public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl)
		{
			Html = data;
			Url = baseUrl;
			Host.Current.Post(() => Client?.OnPageFinished(this, baseUrl));
		}

		public void SetWebViewClient(WebViewClient client) => Client = client;
	}

	public class WebViewClient : Java.Lang.Object
	{
		public virtual void OnPageFinished(WebView view, string url) { }
		public virtual bool ShouldOverrideUrlLoading(WebView view, string url) => false;
	}
}

namespace Android.Support.Design.Widget
{
	/// <summary>The drawer: its header layout as child 0, its menu in Menu.</summary>
	[Register("android.support.design.widget.NavigationView")]
	public class NavigationView : FrameLayout
	{
		internal IOnNavigationItemSelectedListener Listener;

		public NavigationView(Context context, IAttributeSet attrs = null) : base(context, attrs) { }

		public IMenu Menu { get; } = new HostMenu();
		public void SetNavigationItemSelectedListener(IOnNavigationItemSelectedListener listener) => Listener = listener;
		public View GetHeaderView(int index) => GetChildAt(index);

		public interface IOnNavigationItemSelectedListener
		{
			bool OnNavigationItemSelected(IMenuItem menuItem);
		}
	}

	[Register("android.support.design.widget.FloatingActionButton")]
	public class FloatingActionButton : ImageButton
	{
		public FloatingActionButton(Context context, IAttributeSet attrs = null) : base(context, attrs) { }
	}

	[Register("android.support.design.widget.CoordinatorLayout")]
	public class CoordinatorLayout : ViewGroup
	{
		public CoordinatorLayout(Context context, IAttributeSet attrs = null) : base(context, attrs) { }

		internal override ViewGroup.LayoutParams NewLayoutParams() => new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);

		public new class LayoutParams : ViewGroup.LayoutParams
		{
			public LayoutParams(int width, int height) : base(width, height) { }
			public int AnchorId { get; set; } = -1;
		}
	}
}

namespace Android.Support.V4.Widget
{
	[Register("android.support.v4.widget.DrawerLayout")]
	public class DrawerLayout : ViewGroup
	{
		internal bool Open;

		public DrawerLayout(Context context, IAttributeSet attrs = null) : base(context, attrs) { }

		/// <summary>
		/// Empty: the listener is not kept, whereas Android calls it as drawers slide, open and
		/// close.
		/// </summary>
		public void SetDrawerListener(IDrawerListener listener) { }
		/// <summary>
		/// The gravity is ignored, whereas Android closes only the drawer at that edge.
		/// </summary>
		public void CloseDrawer(int gravity) => Open = false;
		public void CloseDrawers() => Open = false;

		public interface IDrawerListener { }
	}

	[Register("android.support.v4.widget.SwipeRefreshLayout")]
	public class SwipeRefreshLayout : ViewGroup
	{
		public SwipeRefreshLayout(Context context, IAttributeSet attrs = null) : base(context, attrs) { }

		public bool Refreshing { get; set; }

		public interface IOnRefreshListener
		{
			void OnRefresh();
		}
	}
}

namespace Android.Support.V7.Widget
{
	[Register("android.support.v7.widget.Toolbar")]
	public class Toolbar : ViewGroup
	{
		public Toolbar(Context context, IAttributeSet attrs = null) : base(context, attrs) { }
	}

	[Register("android.support.v7.widget.CardView")]
	public class CardView : FrameLayout
	{
		public CardView(Context context, IAttributeSet attrs = null) : base(context, attrs) { }
	}

	/// <summary>Typing calls OnQueryTextChange, submitting OnQueryTextSubmit.</summary>
	[Register("android.support.v7.widget.SearchView")]
	public class SearchView : ViewGroup
	{
		internal IOnQueryTextListener Listener;

		public SearchView(Context context, IAttributeSet attrs = null) : base(context, attrs) { }

		public string Query { get; internal set; } = "";
		public void SetOnQueryTextListener(IOnQueryTextListener listener) => Listener = listener;

		public interface IOnQueryTextListener
		{
			bool OnQueryTextChange(string newText);
			bool OnQueryTextSubmit(string query);
		}
	}

	public class LinearLayoutManager : RecyclerView.LayoutManager
	{
		public LinearLayoutManager(Context context) { }
	}

	/// <summary>
	/// Lays out a row for every item of its adapter, row i at y = i * 100 .. i * 100 + 99, on the
	/// UI loop after the adapter is set or reports a change.
	/// </summary>
	[Register("android.support.v7.widget.RecyclerView")]
	public class RecyclerView : ViewGroup
	{
		internal const int RowHeight = 100;
		internal readonly List<IOnItemTouchListener> TouchListeners = new List<IOnItemTouchListener>();
		private readonly List<ItemDecoration> decorations = new List<ItemDecoration>();
		private Adapter adapter;
		private bool layoutPending;

		/// <summary>
		/// Bounds are fixed here, whereas on Android the parent's layout sizes the list.
		/// </summary>
		public RecyclerView(Context context, IAttributeSet attrs = null) : base(context, attrs) { Layout(0, 0, 1080, 1920); }

		/// <summary>
		/// Empty: rows stay stacked at RowHeight whatever the manager, which on Android arranges
		/// them.
		/// </summary>
		public void SetLayoutManager(LayoutManager layout) { }
		public void AddItemDecoration(ItemDecoration decor) => decorations.Add(decor);
		public void AddOnItemTouchListener(IOnItemTouchListener listener) => TouchListeners.Add(listener);

		public void SetAdapter(Adapter adapter)
		{
			this.adapter?.Lists.Remove(this);
			this.adapter = adapter;
			adapter?.Lists.Add(this);
			RequestLayout();
		}

		public View FindChildViewUnder(float x, float y) =>
			Children.LastOrDefault(c => x >= c.Left && x < c.Right && y >= c.Top && y < c.Bottom);

		internal void RequestLayout()
		{
			if (layoutPending)
				return;
			layoutPending = true;
			Host.Current.Post(LayoutRows);
		}

		private void LayoutRows()
		{
			layoutPending = false;
			RemoveAllViews();
			for (var i = 0; i < (adapter?.ItemCount ?? 0); i++)
			{
				// Each layout creates a holder for every item with view type 0; Android recycles
				// holders, asks each item's view type and binds only rows on screen.
				var holder = adapter.OnCreateViewHolder(this, 0);
				holder.AdapterPosition = i;
				adapter.OnBindViewHolder(holder, i);
				holder.ItemView.Layout(0, i * RowHeight, Width, i * RowHeight + RowHeight);
				AddView(holder.ItemView);
			}
			// OnDrawOver runs once per layout here, whereas Android calls it on every frame.
			decorations.ForEach(d => d.OnDrawOver(new Canvas(null), this, new State()));
		}

		public abstract class Adapter : Java.Lang.Object
		{
			internal readonly List<RecyclerView> Lists = new List<RecyclerView>();
			public abstract int ItemCount { get; }
			public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);
			public abstract void OnBindViewHolder(ViewHolder holder, int position);
			public void NotifyDataSetChanged() => Host.Current.RunOnUi(() => Lists.ForEach(l => l.RequestLayout()));
		}

		public abstract class ViewHolder : Java.Lang.Object
		{
			public ViewHolder(View itemView) { ItemView = itemView; }
			public View ItemView { get; }
			public int AdapterPosition { get; internal set; } = -1;
		}

		public abstract class LayoutManager : Java.Lang.Object { }

		public class State : Java.Lang.Object { }

		public abstract class ItemDecoration : Java.Lang.Object
		{
			public virtual void OnDrawOver(Canvas c, RecyclerView parent, State state) { }
		}

		public interface IOnItemTouchListener
		{
			bool OnInterceptTouchEvent(RecyclerView rv, MotionEvent e);
		}

		public class SimpleOnItemTouchListener : Java.Lang.Object, IOnItemTouchListener
		{
			public virtual bool OnInterceptTouchEvent(RecyclerView rv, MotionEvent e) => false;
		}
	}
}

namespace Com.Sothree.Slidinguppanel
{
	/// <summary>First child the main content, second the panel; a hidden panel is not on screen.</summary>
	[Register("com.sothree.slidinguppanel.SlidingUpPanelLayout")]
	public class SlidingUpPanelLayout : ViewGroup
	{
		private PanelState state = PanelState.Collapsed;

		public SlidingUpPanelLayout(Context context, IAttributeSet attrs = null) : base(context, attrs) { }

		public float AnchorPoint { get; set; } = 1;
		public event EventHandler<PanelSlideEventArgs> PanelSlide;
		public void SetParallaxOffset(int val) { }
		public PanelState GetPanelState() => state;

		/// <summary>Reports the panel's new slide offset: 0 collapsed, below 0 hidden.</summary>
		public void SetPanelState(PanelState state)
		{
			this.state = state;
			// One event is raised at once; the library animates the panel and reports offsets as
			// it slides.
			PanelSlide?.Invoke(this, new PanelSlideEventArgs(state == PanelState.Hidden ? -1f : 0f));
		}

		public enum PanelState { Collapsed, Hidden }

		public class PanelSlideEventArgs : EventArgs
		{
			internal PanelSlideEventArgs(float p1) { P1 = p1; }
			public float P1 { get; }
		}
	}
}
