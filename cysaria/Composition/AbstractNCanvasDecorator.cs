/*
 * Wraps another INCanvas and passes everything through to it: every property and method reads from
 * or forwards to Target, including adding and removing items, selection, hit testing and
 * manipulation. The constructor subscribes to the target's seven events and re-raises each one
 * from this object's own events, so listeners attach to the decorator rather than to the inner
 * canvas. Selection, deselection and locked selection go through protected virtual On... methods
 * that a subclass can override to intercept them. Selection changes are also written back into the
 * target's SelectedItem before listeners run.
 */
using TELVAREN.QUATELOR.ScratchPad.Composition.EventArguments;
using TELVAREN.WPF.Controls.Composition;
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;

namespace TELVAREN.QUATELOR.ScratchPad.Composition
{
    public class AbstractNCanvasDecorator : INCanvas
    {
        /// <summary>
        /// The wrapped canvas. It must be non-null when the constructor runs, because the event
        /// subscriptions dereference it at once. Subclasses can reach it directly to bypass the
        /// forwarding members.
        /// </summary>
        protected INCanvas Target;

        /// <summary>
        /// Subscribing here means the decorator hears every target event from construction onward
        /// and relays it through the handlers below.
        /// </summary>
        public AbstractNCanvasDecorator(INCanvas canvas)
        {
            Target = canvas;
            Target.ItemSelected += Target_ItemSelected;
            Target.ItemTransformed += Target_ItemTransformed;
            Target.ItemDeselected += Target_ItemDeselected;
            Target.ItemTransformCompleted += Target_ItemTransformCompleted;
            Target.ItemAdded += Target_ItemAdded;
            Target.ItemRemoved += Target_ItemRemoved;
            Target.LockedItemSelected += Target_LockedItemSelected;
        }

        private void Target_LockedItemSelected(object sender, LockedItemSelectedEventArgs args)
        {            
            OnLockedItemSelected(sender, args);
        }

        /// <summary>
        /// Reads and writes go to the target, so OnItemSelected and OnItemDeselected change the
        /// inner canvas's selection, not a value held here.
        /// </summary>
        public FrameworkElement SelectedItem
        {
            get { return Target.SelectedItem; }
            set { Target.SelectedItem = value; }
        }

        private void Target_ItemRemoved(object sender, EventArgs e)
        {
            if (ItemRemoved != null)
            {
                ItemRemoved(sender, e);
            }
        }

        /// <summary>
        /// Unlike the other relays, this one replaces the sender with the decorator, so ItemAdded
        /// listeners see this object rather than the inner canvas as sender.
        /// </summary>
        private void Target_ItemAdded(object sender, ItemAddedEventArgs args)
        {
            if (ItemAdded != null)
            {
                ItemAdded(this, args);
            }
        }

        private void Target_ItemTransformCompleted(object sender, ItemTransformedEventArgs args)
        {
            if (ItemTransformCompleted != null)
            {
                ItemTransformCompleted(sender, args);
            }
        }

        private void Target_ItemDeselected(object sender, EventArgs e)
        {
            OnItemDeselected(sender, e);
        }

        private void Target_ItemTransformed(object sender, ItemTransformedEventArgs args)
        {
            if (ItemTransformed != null)
            {
                ItemTransformed(sender, args);
            }
        }

        private void Target_ItemSelected(object sender, ItemSelectedEventArgs args)
        {
            OnItemSelected(sender, args);
        }

        public virtual void Add(FrameworkElement e)
        {
            Target.Add(e);
        }

        public virtual void Add(FrameworkElement e, bool isUndoable)
        {
            Target.Add(e, isUndoable);
        }

        public void Remove(FrameworkElement e, bool canBroadcast)
        {
            Target.Remove(e, canBroadcast);
        }

        public ItemCanvas ItemCanvas
        {
            get
            {
                return Target.ItemCanvas;
            }
            set
            {
                Target.ItemCanvas = value;
            }
        }

        /// <summary>
        /// Uses the Tag of the target's ItemCanvas as an identifier and returns an empty string
        /// when no Tag is set. ItemCanvas itself must be non-null, or the Tag read throws.
        /// </summary>
        public string GetIdentifier()
        {
            if (this.ItemCanvas.Tag == null)
            {
                return "";
            }
            else
            {
                return this.ItemCanvas.Tag.ToString();
            }
        }

        public Grid BaseGrid
        {
            get
            {
                return Target.BaseGrid;
            }
        }

        public IInputElement InputHitTest(Point p)
        {
            return Target.InputHitTest(p);
        }

        #region events

        public event ItemSelectedEventHandler ItemSelected;
        public event EventHandler ItemDeselected;
        public event ItemTransformedEventHandler ItemTransformed;
        public event ItemAddedEventHandler ItemAdded;
        public event LockedItemSelectedEventHandler LockedItemSelected;

        #region event propagation

        protected virtual void OnLockedItemSelected(object sender, LockedItemSelectedEventArgs args)
        {
            if (LockedItemSelected != null)
                LockedItemSelected(sender, args);
        }
        /// <summary>
        /// The selected item from the event args is stored on the target first, so a listener
        /// reading SelectedItem during ItemSelected already sees the new value. An override that
        /// skips the base call also skips both steps.
        /// </summary>
        protected virtual void OnItemSelected(object sender, ItemSelectedEventArgs args)
        {
            SelectedItem = args.SelectedItem;

            if (ItemSelected != null)
                ItemSelected(sender, args);
        }

        /// <summary>
        /// Clears the target's selection before notifying, mirroring OnItemSelected.
        /// </summary>
        protected virtual void OnItemDeselected(object sender, EventArgs args)
        {
            SelectedItem = null;

            if (ItemDeselected != null)
                ItemDeselected(sender, args);
        }

        #endregion
        #endregion

        public UIElementCollection Items => Target.Items;

        public Window RootWindow { get => Target.RootWindow; set => Target.RootWindow = value; }

        public bool IsSelectEnabled { get => Target.IsSelectEnabled; set => Target.IsSelectEnabled = value; }

        public event ItemTransformedEventHandler ItemTransformCompleted;
        
        public void DeselectAll()
        {
            Target.DeselectAll();
        }

        public void Select(GroupCanvas group)
        {
            Target.Select(group);
        }

        public void Select(GroupCanvas group, bool immediately)
        {
            Target.Select(group, immediately);
        }

        public void HandleManipulation(UIElement target, ManipulationDelta delta, Point origin)
        {
            Target.HandleManipulation(target, delta, origin);
        }

        public event EventHandler ItemRemoved;
    }
}
