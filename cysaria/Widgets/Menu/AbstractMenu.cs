/*
 * A menu that stays hidden until an item is selected on its canvas and then follows that item.
 * Assigning MenuCanvas subscribes it to the canvas's select, deselect and transform events.
 * Selecting records the item, subscribes to Closed on the item or on the group's videos so that
 * closing a video also hides the menu, then positions and shows the menu. Deselecting reverses
 * those subscriptions, hides the menu and clears the item. ApplyPosition moves the menu to the
 * item's origin plus Offset and, unless CanGetOutOfView is set, clamps it to the screen.
 */
using TELVAREN.QUATELOR.ScratchPad.Composition;
using TELVAREN.QUATELOR.ScratchPad.Composition.EventArguments;
using TELVAREN.WPF.Controls.Composition;
using TELVAREN.WPF.Controls.Helpers;
using TELVAREN.WPF.Controls.Images;
using TELVAREN.WPF.Controls.Interfaces;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace TELVAREN.QUATELOR.ScratchPad.Widgets.Menu {
  public class AbstractMenu: UserControl {
    public Point Offset;
    /// <summary>
    /// Margin for clamping, set only by the canvas constructor: with ResizedWidth 2120 and
    /// ScreenWidth 1920, X is -(200)/2 = -100. The parameterless constructor leaves it at (0,0).
    /// </summary>
    private Point InternalOffset;
    protected bool CanGetOutOfView;

    private INCanvas _MenuCanvas;
    public INCanvas MenuCanvas {
      get {
        return _MenuCanvas;
      }
      // Each assignment adds another set of handlers, so assigning the same canvas twice doubles
      // them, and assigning null throws when subscribing.
      set {
        _MenuCanvas = value;
        value.ItemSelected += canvas_ItemSelected;
        value.ItemDeselected += canvas_ItemDeselected;
        value.ItemTransformed += canvas_ItemTransformed;
      }
    }

    public FrameworkElement SelectedItem {
      get; set;
    }
    public AbstractMenu() {
      Visibility = Visibility.Hidden;
    }

    /// <summary>
    /// Unlike the parameterless constructor, this one wires the canvas events, so only menus built
    /// this way react to selection.
    /// </summary>
    public AbstractMenu(INCanvas canvas) {
      MenuCanvas = canvas;
      Visibility = Visibility.Hidden;
      InternalOffset = new Point(-(StaticHelper.ResizedWidth - StaticHelper.ScreenWidth) / 2, 0);
    }

    private void canvas_ItemTransformed(object sender, ItemTransformedEventArgs args) {
      HandleTransformed();
    }

    private void canvas_ItemDeselected(object sender, EventArgs e) {
      HandleDeselected();
    }

    private void canvas_ItemSelected(object sender, ItemSelectedEventArgs args) {
      HandleSelected(args);
    }

    protected virtual void HandleSelected(ItemSelectedEventArgs args) {
      SelectedItem = args.SelectedItem;

      // Subscriptions here must match the unsubscriptions in HandleDeselected, which reads the
      // same SelectedItem to find them.
      if (SelectedItem is GroupCanvas) {
          foreach (FrameworkElement video in (SelectedItem as GroupCanvas).Contains<IVideo>()) {
            (video as IVideo).Closed += AbstractMenu_Closed;
          }
      } else if (SelectedItem is IVideo) {
        (SelectedItem as IVideo).Closed += AbstractMenu_Closed;
      }
      ApplyPosition();
      Visibility = Visibility.Visible;
    }

    private void AbstractMenu_Closed(object sender, EventArgs e) {
      HandleDeselected();
    }

    protected virtual void HandleDeselected() {
      if (SelectedItem is GroupCanvas) {
        foreach (FrameworkElement video in (SelectedItem as GroupCanvas).Contains<IVideo>()) {
          (video as IVideo).Closed -= AbstractMenu_Closed;
        }
      } else if (SelectedItem is IVideo) {
        (SelectedItem as IVideo).Closed -= AbstractMenu_Closed;
      }
      Visibility = Visibility.Hidden;
      // Cleared only after unsubscribing, because the branches above need the item to locate its
      // videos.
      SelectedItem = null;
    }

    protected virtual void HandleTransformed() {
      ApplyPosition();
    }

    public virtual void ApplyPosition() {
      if (SelectedItem != null) {
        FrameworkElement baseSelectedItem = SelectedItem;
        // An item nested in groups is positioned by its outermost group, so the menu lines up with
        // the whole group.
        if(baseSelectedItem.Parent!=null && baseSelectedItem.Parent is GroupCanvas) {
          baseSelectedItem = GroupCanvas.GetTopMostGroupParent(baseSelectedItem.Parent as GroupCanvas);
        }

        Point selectedItemPt, containerPt;

        if (baseSelectedItem is GroupCanvas) {
          NRect rc = (baseSelectedItem as GroupCanvas).BaseRect;
          selectedItemPt = new Point(rc.X, rc.Y);
        } else {
          // Applying the item's render transform to (0,0) gives its origin in canvas space.
          selectedItemPt = baseSelectedItem.RenderTransform.Transform(new Point());
        }

        containerPt = this.RenderTransform.Transform(new Point());

        // These are deltas from the menu's current origin, for example item X 500, menu X 200 and
        // Offset.X 20 give moveX 320.
        double moveX = selectedItemPt.X - containerPt.X + Offset.X;
        double moveY = selectedItemPt.Y - containerPt.Y + Offset.Y;

        if (!CanGetOutOfView) {
          // With InternalOffset.X -100, containerPt.X 0 and moveX -150, the left edge would reach
          // -150, so moveX becomes -100 and the edge stops at -100.
          if (containerPt.X + moveX < InternalOffset.X) {
            moveX = -(containerPt.X - InternalOffset.X);
          }
          // The right limit is ScreenWidth minus InternalOffset.X, for example 1920 - (-100) =
          // 2020. ActualWidth is 0 before the first layout pass.
          if (containerPt.X + moveX + ActualWidth > StaticHelper.ScreenWidth - InternalOffset.X) {
            moveX = StaticHelper.ScreenWidth - InternalOffset.X - containerPt.X - ActualWidth;
          }
          if (containerPt.Y + moveY < InternalOffset.Y) {
            moveY = -(containerPt.Y - InternalOffset.Y);
          }
          if (containerPt.Y + moveY + ActualHeight > StaticHelper.ScreenHeight - InternalOffset.Y) {
            moveY = StaticHelper.ScreenHeight - containerPt.Y - ActualHeight;
          }
        }
        TransformHelper.Transform(this, moveX, moveY);
      }
    }
  }
}
