/*
 * Turns a tap on a contact card into a confirm-then-call dialog. Each touch event over the list is
 * matched to the card under the finger and fed to a GestureDetector whose listener reports single
 * taps. On a tap, the card's Tag is read as a phone number string and formatted into a question
 * and a cost note. Yes starts the call to that number.
 */
using Android.App;
using Android.Content;
using Android.Support.V7.Widget;
using Android.Views;
using Formatter = norsaFen.Shared.PhoneNumber.Formatter;
using Java.Util;

namespace norsaFen.Droid.Contact
{
    public class ContactCardTouchListener : RecyclerView.SimpleOnItemTouchListener
    {
        private readonly GestureDetector gestureDetector;
        private readonly Context context;

        public ContactCardTouchListener(Context context)
        {
            this.context = context;
            gestureDetector = new GestureDetector(context, new GestureListener());
        }

        public override bool OnInterceptTouchEvent(RecyclerView rv, MotionEvent e)
        {
            // The && order means the detector only sees events over a CardView. It returns true
            // for the up event of a single tap, so scrolling over cards does not open the dialog.
            if (rv.FindChildViewUnder(e.GetX(), e.GetY()) is CardView cardView && gestureDetector.OnTouchEvent(e))
            {
                // Question and cost text are built from the number and the device's language
                // code.
                var message = Formatter.Do((string) cardView.Tag, Locale.Default.Language);
                var builder = new AlertDialog.Builder(context, Resource.Style.Theme_Quamedex_AlertDialog);
                builder.SetTitle(message.Question);
                builder.SetMessage(message.CostInfo);
                // The dialog is not cancelable, so it closes only through Yes or No; No does
                // nothing else.
                builder.SetCancelable(false);
                builder.SetPositiveButton(context.GetString(Resource.String.yes),
                    delegate { context.StartCall((string)cardView.Tag); });
                builder.SetNegativeButton(context.GetString(Resource.String.no), delegate {});
                builder.Create().Show();
                return true;
            }

            return false;
        }

        private class GestureListener : GestureDetector.SimpleOnGestureListener
        {
            public override bool OnSingleTapUp(MotionEvent e)
            {
                return true;
            }
        }
    }
}
