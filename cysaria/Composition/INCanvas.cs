/*
 * Declares the contract for a canvas that hosts framework elements. It covers adding items,
 * optionally as undoable, removing items, hit testing, selecting group canvases and handling
 * manipulation deltas, and it raises events for selection, deselection, transformation, addition,
 * removal and locked items. Implementations expose their base grid and item collection, so overlay
 * layers such as the ink layer can place their own elements on BaseGrid.
 */
using TELVAREN.QUATELOR.ScratchPad.Composition.EventArguments;
using TELVAREN.WPF.Controls.Composition;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TELVAREN.QUATELOR.ScratchPad.Composition
{
    public interface INCanvas
    {
        string GetIdentifier();

        void Add(FrameworkElement e);

        void Add(FrameworkElement e, bool isUndoable);

        /// <summary>
        /// canBroadcast defaults to true; the ink layer passes true explicitly when it removes
        /// expired elements.
        /// </summary>
        void Remove(FrameworkElement e, bool canBroadcast = true);

        ItemCanvas ItemCanvas { get; set; }

        Grid BaseGrid { get; }

        IInputElement InputHitTest(Point p);

        bool IsSelectEnabled { get; set; }
        event ItemSelectedEventHandler ItemSelected;
        event EventHandler ItemDeselected;
        event ItemTransformedEventHandler ItemTransformed;
        event ItemTransformedEventHandler ItemTransformCompleted;
        event ItemAddedEventHandler ItemAdded;
        event EventHandler ItemRemoved;
        event LockedItemSelectedEventHandler LockedItemSelected;
        Window RootWindow { get; set; }

        UIElementCollection Items { get; }

        void DeselectAll();

        void Select(GroupCanvas group);
        void Select(GroupCanvas group, bool immediately);
        FrameworkElement SelectedItem { get; set; }

        void HandleManipulation(UIElement target, ManipulationDelta delta, Point origin);

    }
}
