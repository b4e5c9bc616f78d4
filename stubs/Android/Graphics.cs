// Stands in for Mono.Android's drawing types (Android.Graphics, .Drawables, .Drawables.Shapes) and the support library's ContextCompat: nothing is drawn, a bitmap only keeps the text drawn on it.
using Android.Content;
using AndroidHost;

namespace Android.Graphics
{
	public struct Color
	{
		private readonly int argb;
		public Color(int argb) { this.argb = argb; }

		public static Color White => new Color(unchecked((int)0xFFFFFFFF));
		public static Color WhiteSmoke => new Color(unchecked((int)0xFFF5F5F5));
		public static Color Transparent => new Color(0);
		public static Color Argb(int alpha, int red, int green, int blue) => new Color(alpha << 24 | red << 16 | green << 8 | blue);
		public static implicit operator int(Color color) => color.argb;
	}

	public class Bitmap : Java.Lang.Object
	{
		internal int Width, Height;
		/// <summary>The text drawn on it.</summary>
		internal string Text = "";
		public static Bitmap CreateBitmap(int width, int height, Config config) => new Bitmap { Width = width, Height = height };
		/// <summary>
		/// Does nothing, unlike Android, which fills the whole bitmap with the color.
		/// </summary>
		public void EraseColor(int color) { }

		public sealed class Config : Java.Lang.Object
		{
			public static Config Argb8888 { get; } = new Config();
		}
	}

	public class Canvas : Java.Lang.Object
	{
		internal readonly Bitmap Bitmap;
		public Canvas(Bitmap bitmap) { Bitmap = bitmap; }
		public void Translate(float dx, float dy) { }
		/// <summary>
		/// Draws nothing, unlike Android, which draws the line onto the bitmap.
		/// </summary>
		public void DrawLine(float startX, float startY, float stopX, float stopY, Paint paint) { }
	}

	public class Paint : Java.Lang.Object
	{
		public Color Color { get; set; }
	}
}

namespace Android.Graphics.Drawables
{
	public abstract class Drawable : Java.Lang.Object { }

	public class ShapeDrawable : Drawable
	{
		public ShapeDrawable(Shapes.Shape shape) { }
		public Paint Paint { get; } = new Paint();
	}

	public class LayerDrawable : Drawable
	{
		public LayerDrawable(Drawable[] layers) { }
		public void SetLayerInset(int index, int l, int t, int r, int b) { }
	}
}

namespace Android.Graphics.Drawables.Shapes
{
	public abstract class Shape : Java.Lang.Object { }

	public class OvalShape : Shape { }
}

namespace Android.Support.V4.Content
{
	public static class ContextCompat
	{
		/// <summary>
		/// Ignores the context, unlike Android, which resolves the color through it.
		/// </summary>
		public static int GetColor(Context context, int id) => Host.Current.Resources.ColorValue(id);
	}
}
