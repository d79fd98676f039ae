/*
 * Fades WPF elements in and out by animating Opacity over 250 ms with an exponential ease, and
 * slides their Margin over 350 ms. The static methods start an animation right away. The instance
 * methods instead queue elements, so each fade starts only when the previous one raises Completed.
 * The head of each queue is the element currently animating, and it is removed only when its
 * animation completes. Appearing and disappearing use separate queues, so one chain of each kind
 * can run at the same time.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Windows;

namespace TELVAREN.LMS
{
    public class AnimationHelper
    {
        public void AppearSmoothlyOneByOne(FrameworkElement e)
        {
            // If the queue was empty before this call, the count is now 1 and no chain is running,
            // so the chain is started here. A null sender tells AppearCompleted not to dequeue,
            // because nothing has finished yet. With a larger count, the running chain reaches
            // this element later.
            AppearQ.Enqueue(e);
            e.Opacity = 0;

            if (AppearQ.Count == 1)
            {
                AppearCompleted(null, null);
            }
        }

        /// <summary>
        /// A non-null sender means a real animation finished, because Completed passes its clock,
        /// so the finished head is dequeued before the new head is started. Fading in A then B
        /// looks like this: enqueue A, start A; enqueue B (count 2) and wait; A completes, so
        /// dequeue A and start B; B completes, so dequeue B and the queue is empty.
        /// </summary>
        private void AppearCompleted(object sender, EventArgs args)
        {
            if (sender != null)
            {
                AppearQ.Dequeue();
            }

            if (AppearQ.Count > 0)
            {
                AppearSmoothly(AppearQ.Peek(), new EventHandler(AppearCompleted));
            }
        }

        public void DisappearSmoothlyOneByOne(FrameworkElement e)
        {
            DisappearQ.Enqueue(e);
            e.Opacity = 1;
            if (DisappearQ.Count == 1)
            {
                DisappearCompleted(null, null);
            }
        }

        /// <summary>
        /// Works like AppearCompleted: the head is removed only after its fade-out completes, and
        /// then the next element starts.
        /// </summary>
        private void DisappearCompleted(object sender, EventArgs args)
        {
            if (sender != null)
            {
                DisappearQ.Dequeue();
            }

            if (DisappearQ.Count > 0)
            {
                DisappearSmoothly(DisappearQ.Peek(), new EventHandler(DisappearCompleted));
            }
        }

        /// <summary>
        /// Each queue's head is the element being animated; it stays in the queue until its own
        /// Completed callback runs.
        /// </summary>
        private Queue<FrameworkElement> AppearQ = new Queue<FrameworkElement>();
        private Queue<FrameworkElement> DisappearQ = new Queue<FrameworkElement>();

        public static void AppearSmoothly(FrameworkElement e, EventHandler completed)
        {
            // Makes the element visible first, because DisappearSmoothly leaves elements Collapsed
            // and a collapsed element would not show its fade.
            e.Visibility = Visibility.Visible;

            DoubleAnimation anim = new System.Windows.Media.Animation.DoubleAnimation(0, 1, new Duration(TimeSpan.FromMilliseconds(250)));
            anim.EasingFunction = new ExponentialEase();
            if (completed != null)
            {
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
            // After the fade ends the element is collapsed, so it takes no layout space and gets
            // no input while invisible.
            anim.Completed += new EventHandler(
                delegate(object o, EventArgs t)
                {
                    e.Visibility = Visibility.Collapsed;
                });

            e.BeginAnimation(FrameworkElement.OpacityProperty, anim);
        }

        public static void SlideTo(FrameworkElement e, Thickness to)
        {
            // Only a target value is given, so the slide starts from the current Margin.
            ThicknessAnimation anim = new ThicknessAnimation(to, new Duration(TimeSpan.FromMilliseconds(350)));
            anim.EasingFunction = new ExponentialEase() { EasingMode = EasingMode.EaseOut };
            anim.Completed += new EventHandler(
                delegate(object o, EventArgs t)
                {
                    // Removing the animation and then setting the local Margin keeps the element
                    // at its target. While the animation holds its end value, later Margin
                    // assignments would have no visible effect.
                    e.BeginAnimation(FrameworkElement.MarginProperty, null);
                    e.Margin = to;
                });
            e.BeginAnimation(FrameworkElement.MarginProperty, anim);
        }
    }
}
