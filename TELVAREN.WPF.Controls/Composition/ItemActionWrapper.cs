/*
 * A fixed group that wraps a target element or group and runs an ItemAction when that content is
 * double-pressed. Setting Target moves the content out of its current panel, puts the wrapper in
 * its place and takes the content as its own children. OnVisualChildrenChanged hooks each child's
 * MouseDown into a 220 ms double-press detector.
 */
using TELVAREN.WPF.Controls.Helpers;
using TELVAREN.WPF.Controls.Interfaces;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace TELVAREN.WPF.Controls.Composition
{
    public class ItemActionWrapper : GroupCanvas
    {
        private ItemAction _Action;

        /// <summary>
        /// Set by the first press and cleared only when DoubleClickTimer ticks.
        /// </summary>
        private bool IsClickedOnce;
        private DispatcherTimer DoubleClickTimer;
        public ItemAction Action
        {
            get
            {
                return _Action;
            }
            set
            {
                _Action = value;
            }
        }

        public FrameworkElement Target
        {
            get
            {
                if (this.Children.Count > 0)
                {
                    return this.Children[0] as FrameworkElement;
                }
                else
                {
                    return null;
                }
            }
            set
            {
                // Unhooks the old target explicitly. The Clear below also unhooks it through
                // OnVisualChildrenChanged, and removing a handler twice is harmless.
                if (Target != null)
                {
                    Target.MouseDown -= ItemActionWrapper_MouseDown;
                }
                Children.Clear();
                FrameworkElement e = value;
                if (e is GroupCanvas)
                {
                    GroupCanvas gc = ((GroupCanvas)e);
                    IList<FrameworkElement> buffer = new List<FrameworkElement>();
                    // Strips single-child group layers and takes the real content out of its group
                    // into buffer, so the old group is replaced rather than nested inside the
                    // wrapper.
                    GroupCanvas.FilterSingleElementTopLayers(gc, buffer);

                    if (gc.Parent != null)
                    {
                        Panel parent = ((GroupCanvas)e).Parent as Panel;
                        parent.Children.Remove(gc);
                        // The wrapper is appended at the end of the parent's Children, not at the
                        // group's former index.
                        parent.Children.Add(this);
                    }

                    foreach (FrameworkElement fe in buffer)
                    {
                        Children.Add(fe);
                    }
                }
                else if (e != null)
                {
                    Panel parent = e.Parent as Panel;
                    if (parent != null)
                    {
                        // The element must leave its old panel before Children.Add, because WPF
                        // throws when an element that already has a parent is added again.
                        parent.Children.Remove(e);
                        parent.Children.Add(this);
                    }
                    Children.Add(e);
                }
            }
        }

        public ItemActionWrapper()
        {
            IsFixedGroup = true;
            DoubleClickTimer = new DispatcherTimer();
            DoubleClickTimer.Interval = new TimeSpan(0, 0, 0, 0, 220);
            DoubleClickTimer.Tick += DoubleClickTimer_Tick;
        }

        protected override void OnVisualChildrenChanged(DependencyObject visualAdded, DependencyObject visualRemoved)
        {
            if (visualAdded != null && visualAdded is FrameworkElement)
            {
                (visualAdded as FrameworkElement).MouseDown += ItemActionWrapper_MouseDown;
            }
            if (visualRemoved != null && visualRemoved is FrameworkElement)
            {
                (visualRemoved as FrameworkElement).MouseDown -= ItemActionWrapper_MouseDown;
            }
            base.OnVisualChildrenChanged(visualAdded, visualRemoved);
        }

        private void DoubleClickTimer_Tick(object sender, EventArgs e)
        {
            IsClickedOnce = false;
            DoubleClickTimer.Stop();
        }

        /// <summary>
        /// this() runs first, so the timer exists and IsFixedGroup is set before Target rewires the
        /// tree.
        /// </summary>
        public ItemActionWrapper(ItemAction action, FrameworkElement target) : this()
        {
            this.Target = target;
            this.Action = action;
        }

        private void ItemActionWrapper_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The first press opens a 220 ms window. Any later press while the flag is still set
            // runs Action and marks the event handled so it goes no further.
            if (!IsClickedOnce)
            {
                DoubleClickTimer.Start();
                IsClickedOnce = true;
            }
            else
            {
                if (Action != null)
                {
                    Action.Execute();
                }
                e.Handled = true;
            }
        }
    }
}
