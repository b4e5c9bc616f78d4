/*
 * Draws a text label into a bitmap shaped as a theme-colored circle with a light rim. The
 * constructor builds a container holding one square text view and sets its layered oval
 * background. Each MakeIcon call sets the text, measures and lays out the container at its natural
 * size, then draws it onto a transparent bitmap. All calls reuse the same views.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Graphics.Drawables.Shapes;
using Android.OS;
using Android.Support.V4.Content;
using Android.Views;
using Android.Widget;

namespace norsaFen.Droid.Service
{
	public class ClusterIconGenerator
	{
		private readonly Context context;
		private readonly TextView textView;
        private readonly ViewGroup container;
		public ClusterIconGenerator(Context context)
		{
			this.context = context;

			container = LayoutInflater.From(context).Inflate(Resource.Layout.map_cluster_item_image, null) as ViewGroup;

			textView = new SquareTextView(context)
			{
				LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent),
				Id = Resource.Id.amu_text
			};
			// This clears whatever the inflated layout held, so the text view is the container's
			// only child.
			container.RemoveAllViews();

			// Based on the scale used
			int px = (int)(12 * context.Resources.DisplayMetrics.Density);

			// For example, a density of 2.0 gives 24 px of padding on each side.
			textView.SetPadding(px, px, px, px);
			textView.SetTextColor(Color.White);

			// used to show number of markers
			container.AddView(textView);
			SetBackground();
		}

		private void SetBackground() {
			// from API 23 on resolve the color with the activity theme
			Color color = Build.VERSION.SdkInt >= BuildVersionCodes.M ? context.Resources.GetColor(Resource.Color.primary_dark, context.Theme) : new Color(ContextCompat.GetColor(context, Resource.Color.primary_dark));

			var shape = new ShapeDrawable(new OvalShape());
			shape.Paint.Color = color;

			// background
			var background = new ShapeDrawable(new OvalShape());
			background.Paint.Color = Android.Graphics.Color.WhiteSmoke;
			var drawable = new LayerDrawable(new Drawable[] { background, shape });

			int padding = (int)(context.Resources.DisplayMetrics.Density * 3);
			// Layer 1 is the colored oval. Insetting it by about 3 dp leaves a ring of the
			// WhiteSmoke oval visible around it.
			drawable.SetLayerInset(1, padding, padding, padding, padding);

			container.Background = drawable;
		}

		public Bitmap MakeIcon(string text)
		{
			textView.Text = text;
			return MakeIcon();
		}

		public Bitmap MakeIcon()
		{
			// An unspecified mode with size 0 puts no limit on the container, so it takes the size
			// its content asks for.
			int measureSpec = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
			container.Measure(measureSpec, measureSpec);

			int measuredWidth = container.MeasuredWidth;
			int measuredHeight = container.MeasuredHeight;

			container.Layout(0, 0, measuredWidth, measuredHeight);
			Bitmap bitmap = Bitmap.CreateBitmap(measuredWidth, measuredHeight, Bitmap.Config.Argb8888);
			bitmap.EraseColor(Color.Transparent);
			Canvas canvas = new Canvas(bitmap);
			container.Draw(canvas);
			return bitmap;
		}
	}
}
