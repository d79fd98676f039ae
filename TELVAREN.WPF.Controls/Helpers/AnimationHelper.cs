/*
 * Fades elements in or out by animating Opacity over 250 ms with an exponential ease, optionally
 * calling a handler when the fade ends; fading out also collapses the element.
 */
using System;
using System.Windows.Media.Animation;
using System.Windows;

namespace TELVAREN.WPF.Controls.Helpers
{
    public class AnimationHelper
    {
        public static void AppearSmoothly(FrameworkElement e, EventHandler completed)
        {
            // Visibility is set before the animation starts, because a collapsed element would not
            // show the fade.
            e.Visibility = Visibility.Visible;

            DoubleAnimation anim = new System.Windows.Media.Animation.DoubleAnimation(0, 1, new Duration(TimeSpan.FromMilliseconds(250)));
            anim.EasingFunction = new ExponentialEase();
            if (completed != null)
            {
                // Wrapping completed.Invoke makes the caller's handler run with the animation's
                // sender and arguments.
                anim.Completed += new EventHandler(completed.Invoke);
            }


            e.BeginAnimation(FrameworkElement.OpacityProperty, anim);
        }

        public static void AppearSmoothly(FrameworkElement e)
        {
            AppearSmoothly(e, null);
        }

        public static void DisappearSmoothly(FrameworkElement e)
        {
            DisappearSmoothly(e, null);
        }

        public static void DisappearSmoothly(FrameworkElement e, EventHandler completed)
        {
            DoubleAnimation anim = new DoubleAnimation(1, 0, new Duration(TimeSpan.FromMilliseconds(250)));
            anim.EasingFunction = new ExponentialEase() { EasingMode = EasingMode.EaseOut };
            if (completed != null)
            {
                anim.Completed += new EventHandler(completed.Invoke);
            }
            // Added after the caller's handler, so the element collapses only after that handler
            // has run; once collapsed it takes no layout space and no input.
            anim.Completed += new EventHandler(
                delegate(object o, EventArgs t)
                {
                    e.Visibility = Visibility.Collapsed;
                });

            e.BeginAnimation(FrameworkElement.OpacityProperty, anim);
        }
    }
}
