/*
 * Turns horizontal flings on a view into left or right swipe calls on a SwipeListener. OnTouch
 * feeds each touch event to a GestureDetector built on this object, which calls back into OnFling.
 * OnFling checks distance and speed and forwards the swipe to the listener given at construction.
 */
using System;
using Android.Views;
namespace Android
{
    interface SwipeListener
    {
         void onSwipeLeft();
        void onSwipeRight();
    }
    class OnSwipeTouchListener : GestureDetector.SimpleOnGestureListener, View.IOnTouchListener
    {
        GestureDetector gestureDector;
        SwipeListener c;
        public OnSwipeTouchListener(SwipeListener context)
        {
            this.gestureDector = new GestureDetector(this);
            c = context;
        }

        public bool OnTouch(View v, MotionEvent e)
        {
            // The detector's result tells the view whether the touch was consumed.
            return this.gestureDector.OnTouchEvent(e);
        }

        public void onSwipeLeft()
        {
            c.onSwipeLeft();
        }

        public void onSwipeRight()
        {
            c.onSwipeRight();
        }
        public override bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY)
        {
            // Either event can be null, and such flings are ignored.
            if (e1 == null || e2 == null)
                return false;
            System.Console.WriteLine("Pointer Count:" + e1.PointerCount);
            try
            {


                // A swipe needs vertical drift under 200 pixels, horizontal travel over 100, and a
                // horizontal speed over 800 pixels per second. Going from x=500 to x=300 with a y
                // change of 50 and velocityX of -1200 counts as a left swipe.
                if (Math.Abs(e1.GetY() - e2.GetY()) < 200)
                {
                    if (e1.GetX() - e2.GetX() > 100 && Math.Abs(velocityX) > 800)
                    {
                        this.onSwipeLeft();
                        return true;
                    }
                    if (e2.GetX() - e1.GetX() > 100 && Math.Abs(velocityX) > 800)
                    {
                        this.onSwipeRight();
                        return true;
                    }
                }
            }
            catch (Exception)
            {
            }
            // Flings that fail the checks, or that throw, return false and are left unconsumed.
            return false;
        }
    }
}
