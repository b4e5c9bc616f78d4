/*
 * Makes a TextView square by enlarging its shorter side to the length of the longer one, then
 * shifts drawing so the content sits centred in the added space. OnMeasure computes the extra
 * space and OnDraw consumes it, so the offsets hold meaningful values only after a measure pass.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Widget;

namespace norsaFen.Droid.Service
{
    /// <summary>
    /// Helper class to draw perfect circles with a TextView in the middle.
    /// </summary>
    public class SquareTextView : TextView
    {
        private int offsetTop;
        private int offsetLeft;

        public SquareTextView(Context context) : base(context)
        {

        }

        /// <summary>
        /// E.g. a measured size of 40 wide and 30 high becomes 40 by 40 with offsetTop 10, and
        /// OnDraw moves the content down by 5.
        /// </summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
            var width = MeasuredWidth;
            var height = MeasuredHeight;
            var size = Math.Max(width, height);

            if (width > height)
            {
                offsetTop = width - height;
                offsetLeft = 0;
            }
            else
            {
                offsetTop = 0;
                offsetLeft = height - width;
            }

            SetMeasuredDimension(size, size);
        }

        protected override void OnDraw(Canvas canvas)
        {
            // Half of each offset centres the content; one of the two offsets is always zero.
            canvas.Translate(offsetLeft / 2f, offsetTop /2f);
            base.OnDraw(canvas);
        }
    }


}
