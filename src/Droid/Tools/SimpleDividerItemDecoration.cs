using Android.Content;
using Android.Graphics;
using Android.Support.V4.Content;
using Android.Support.V7.Widget;

namespace norsaFen.Droid.Tools
{
	/// <summary>
	/// Draws a line in the divider colour under every row but the last.
	/// </summary>
	public class SimpleDividerItemDecoration : RecyclerView.ItemDecoration
	{
		private readonly Paint paint;

		public SimpleDividerItemDecoration(Context context)
		{
			paint = new Paint { Color = new Color(ContextCompat.GetColor(context, Resource.Color.divider)) };
		}

		public override void OnDrawOver(Canvas canvas, RecyclerView parent, RecyclerView.State state)
		{
			for (var i = 0; i < parent.ChildCount - 1; i++)
			{
				var bottom = parent.GetChildAt(i).Bottom;
				canvas.DrawLine(parent.PaddingLeft, bottom, parent.Width - parent.PaddingRight, bottom, paint);
			}
		}
	}
}
