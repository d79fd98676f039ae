/*
 * Event payloads that NCanvas raises: a locked group being touched, an item being added to the
 * item canvas, an item being moved, rotated or scaled, and an item being selected. The transform
 * payload comes in two shapes: a list of before/after transforms from a finished touch gesture, or
 * a single item with one delta.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using TELVAREN.WPF.Controls.Interfaces;
using System.Windows.Controls;
using TELVAREN.WPF.Controls.Composition;
using System.Windows.Input;
using TELVAREN.QUATELOR.ScratchPad.Helpers;

namespace TELVAREN.QUATELOR.ScratchPad.Composition.EventArguments
{
	public class LockedItemSelectedEventArgs : EventArgs
	{
		/// <summary>
		/// NCanvas.HandleDown sets this to the top-most locked group that a press landed on.
		/// </summary>
		public ILockable LockedItem;
		public LockedItemSelectedEventArgs(ILockable lockedItem)
		{
			LockedItem = lockedItem;
		}
	}
    public class ItemAddedEventArgs : EventArgs
    {
        /// <summary>
        /// NCanvas.Add passes the wrapping GroupCanvas here rather than the element it was given,
        /// and passes the item canvas as ParentPanel.
        /// </summary>
        public FrameworkElement AddedItem { get; set; }
        public Panel ParentPanel { get; set; }
        public bool IsUndoable { get; set; }

        public ItemAddedEventArgs(FrameworkElement item, Panel parent, bool isUndoable)
        {
            AddedItem = item;
            ParentPanel = parent;
            IsUndoable = isUndoable;
        }
    }

    public class ItemTransformedEventArgs : EventArgs
    {
        /// <summary>
        /// The list constructor sets this with before/after render transforms of each element moved
        /// in one touch gesture; the other constructors leave it null.
        /// </summary>
        public IList<TransformBeforeAfter> MultiTransformList;
		public Point Origin { get; set; }
        public FrameworkElement TransformedItem { get; set; }
        public ManipulationDelta Delta { get; set; }
        public Point PointerPos { get; set; }

        public ItemTransformedEventArgs(IList<TransformBeforeAfter> multiTransformList)
        {
            MultiTransformList = multiTransformList;
        }

        /// <summary>
        /// Origin defaults to (0,0) here.
        /// </summary>
        public ItemTransformedEventArgs(FrameworkElement item, ManipulationDelta delta, Point pointerPos) : this(item, delta, new Point(), pointerPos){}
        public ItemTransformedEventArgs(FrameworkElement item, ManipulationDelta delta, Point origin, Point pointPos)
        {
            TransformedItem = item;
            Delta = delta;
            Origin = origin;
            PointerPos = pointPos;
        }

        /// <summary>
        /// Builds a translation-only delta with rotation 0 and scale and expansion both (1,1); for
        /// example, transX 4 and transY -2 give translation (4,-2).
        /// </summary>
        public ItemTransformedEventArgs(FrameworkElement item, double transX, double transY, Point pointerPos) : this(item, new ManipulationDelta(new Vector(transX, transY), 0, new Vector(1, 1), new Vector(1, 1)), pointerPos)
        {
        }
    }

    public class ItemSelectedEventArgs : EventArgs
    {
        public FrameworkElement SelectedItem { get; set; }
        /// <summary>
        /// SelectedItem holds the top-most group, while this holds the element that was actually
        /// pressed, which can be a child inside that group.
        /// </summary>
        public FrameworkElement OriginalSelectedItem { get; set; }
        public bool SelectImmediately { get; set; }

        public ItemSelectedEventArgs(FrameworkElement item, FrameworkElement original)
        {
            SelectedItem = item;
            OriginalSelectedItem = original;
        }
    }
    
}
