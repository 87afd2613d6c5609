/*
 * Lets a scrollable view nested inside another scroll on its own: while the view with the given id
 * is touched, its parent is asked not to intercept, and that permission is restored on Up.
 */
using System;
using Android.Views;
using Android.Widget;

namespace ValroNix.Droid.Views
{
    public class InnerScrollableOnTouchListener : Java.Lang.Object, View.IOnTouchListener
    {
        int viewId;

        public InnerScrollableOnTouchListener(int viewId)
        {
            this.viewId = viewId;
        }

        public bool OnTouch(View v, MotionEvent ev)
        {
            if (v.Id == viewId)
            {
                (v.Parent).RequestDisallowInterceptTouchEvent(true);
                // Mask strips the pointer index bits, so Up is recognised even when those bits are
                // set.
                MotionEventActions actionEvent = ev.Action & MotionEventActions.Mask;
                if (actionEvent == MotionEventActions.Up)
                {
                    (v.Parent).RequestDisallowInterceptTouchEvent(false);
                }
            }
            return false;
        }
    }
}
