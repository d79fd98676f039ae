/*
 * Runs file drag and drop in a window by hooking its mouse events and drawing an orange rectangle
 * in a given panel as the indicator. A press on a drag-enabled IDragable that has a file starts a
 * drag. Moves with the left button held then outline a valid IDropTarget under the pointer, or
 * draw a small square at the pointer once it has moved far enough. A release over a target tries
 * the move and raises FileMoved. All state lives in fields shared by the three handlers and is
 * cleared on release.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using TELVAREN.LMS.Controls.Abstract;
using TELVAREN.LMS.Helper;
using TELVAREN.Tools.Maths;
using log4net;

namespace TELVAREN.LMS.Logic
{
  public class DragDropLogic
  {
    #region Fields (7)

    protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

    /// <summary>
    /// Set on any press over an IDragable, even one that cannot be dragged yet, so a later move can
    /// start the drag if it becomes enabled.
    /// </summary>
    private IDragable CurrentDragElement;
    private IDropTarget CurrentDropTarget;
    private Boolean IsDragging;
    private EVector CurrentPos;
    /// <summary>
    /// The press position; null while no drag is tracked, and CurrentPos follows the pointer from
    /// it.
    /// </summary>
    private EVector StartPoint;
    #endregion Fields

    public event FileMovedEventHandler FileMoved;

    public DragDropLogic(Window container, Panel indicatorTarget)
    {
      {
        Rectangle dropIndicator = CreateRect(Brushes.Orange);
        // A single indicator is added to the panel here and reused for every drag.
        indicatorTarget.Children.Add(dropIndicator);
        dropIndicator.Visibility = Visibility.Collapsed;
        container.MouseDown += delegate(object sender, MouseButtonEventArgs args)
        {
          Point pos = args.GetPosition(container);
          // Find resolves the hit element through TreeHelper.FindTypeInParents, and only IDragable
          // results are kept below.
          Object o = Find(container, pos, typeof(IDragable));
          if (o != null && o is IDragable)
          {
            CurrentDragElement = o as IDragable;
            if (CurrentDragElement.DragEnabled && CurrentDragElement.File != null)
            {
              dropIndicator.Stroke = Brushes.Orange;
              dropIndicator.Visibility = Visibility.Visible;
              StartPoint = new EVector(pos.X, pos.Y);
              CurrentPos = StartPoint.Clone;
              IsDragging = true;
            }
          }
        };

        container.MouseMove += delegate(object sender, MouseEventArgs args)
        {
          // Nothing is tracked while the left button is up.
          if (args.MouseDevice.LeftButton != MouseButtonState.Pressed)
          {
            return;
          }
          Point pos = args.GetPosition(container);
          if (StartPoint != null)
          {
            CurrentPos = new EVector(pos.X, pos.Y);
          }
          if (IsDragging)
          {
            Object o = Find(container, args.GetPosition(container), typeof(IDropTarget));
            // The dragged element itself never counts as a target.
            if (o != null && o is IDropTarget && o != CurrentDragElement)
            {
              CurrentDropTarget = o as IDropTarget;
              // Rejects a target folder that the file contains, the file's current parent, or a
              // folder without a path; a cleared target gets no outline.
              if (CurrentDragElement == null || CurrentDragElement.File == null || CurrentDropTarget == null ||
                CurrentDropTarget.Folder == null ||
                CurrentDragElement.File.Contains(CurrentDropTarget.Folder) ||
                CurrentDragElement.File.Parent == CurrentDropTarget.Folder ||
                CurrentDropTarget.Folder.Path == null)
              {
                CurrentDropTarget = null;
              }
            }
            else
            {
              CurrentDropTarget = null;
            }
            if (CurrentDropTarget != null)
            {
              Rect bounds = CurrentDropTarget.GetBounds(indicatorTarget);
              dropIndicator.Margin = new Thickness(bounds.X, bounds.Y, 0, 0);
              dropIndicator.Width = bounds.Width;
              dropIndicator.Height = bounds.Height;
            }
            else
            {
              // The length of StartPoint.Sub(CurrentPos) is taken as the distance moved: from a
              // press at (100,100), the pointer at (106,108) gives exactly 10 and draws nothing,
              // while (107,108) gives about 10.6 and draws a 10×10 square centred on the pointer.
              if (StartPoint.Sub(CurrentPos).Length > 10)
              {
                pos = args.GetPosition(indicatorTarget);
                dropIndicator.Margin = new Thickness(pos.X - 5, pos.Y - 5, 0, 0);
                dropIndicator.Width = 10;
                dropIndicator.Height = 10;
              }
            }
          }
          else
          {
            // Starts the drag late when the element under the press only becomes draggable after
            // the press.
            if (CurrentDragElement != null && CurrentDragElement.DragEnabled && CurrentDragElement.File != null)
            {
              dropIndicator.Stroke = Brushes.Orange;
              dropIndicator.Visibility = Visibility.Visible;
              StartPoint = new EVector(pos.X, pos.Y);
              CurrentPos = StartPoint.Clone;
              IsDragging = true;
            }
          }
        };

        container.MouseUp += delegate(object sender, MouseButtonEventArgs args)
        {
          if (IsDragging)
          {
            Object o = Find(container, args.GetPosition(container), typeof(IDropTarget));
            if (o != null && o is IDropTarget && o != CurrentDragElement)
            {
              CurrentDropTarget = o as IDropTarget;
              if (HandleDrop())
              {
                // Green marks a successful drop, though the indicator is collapsed at the end of
                // this same handler.
                dropIndicator.Stroke = Brushes.Green;
              }
            }
            IsDragging = false;
            CurrentDragElement = null;
            CurrentDropTarget = null;
            dropIndicator.Width = 0;
            dropIndicator.Height = 0;
            // Parks the empty indicator outside the panel so it starts from nothing on the next
            // drag.
            dropIndicator.Margin = new Thickness(-100, -100, 0, 0);
            StartPoint = null;
            CurrentPos = null;
          }
          // Hidden after every release, whether or not a drag was in progress.
          dropIndicator.Visibility = Visibility.Collapsed;
        };
      }
    }

    #region Methods (3)

    private Rectangle CreateRect(Brush b)
    {
      return new Rectangle()
      {
        StrokeThickness = 2,
        Width = 0,
        Height = 0,
        HorizontalAlignment = HorizontalAlignment.Left,
        VerticalAlignment = VerticalAlignment.Top,
        Stroke = b,
        Visibility = Visibility.Collapsed
      };
    }

    // Private Methods (3) 

    private Object Find(Window container, Point position, Type t)
    {
      // InputHitTest returns the topmost hit-testable element at the point, or null.
      IInputElement o = container.InputHitTest(position);
      if (o != null && o is FrameworkElement)
      {
        return TreeHelper.FindTypeInParents(o as FrameworkElement, t);
      }
      return null;
    }

    /// <summary>
    /// Rechecks only null references and containment before moving. Any exception from the move is
    /// logged at debug level and returns false, so FileMoved fires only after a move that did not
    /// throw.
    /// </summary>
    private Boolean HandleDrop()
    {
      if (CurrentDragElement != null && CurrentDragElement.File != null && CurrentDropTarget != null &&
        CurrentDropTarget.Folder != null && !CurrentDragElement.File.Contains(CurrentDropTarget.Folder))
      {
        try
        {
          CurrentDragElement.File.Move(CurrentDropTarget.Folder);
          if (FileMoved != null)
          {
            FileMoved(this, new FileMovedEventArgs(CurrentDragElement.File, CurrentDropTarget.Folder));
          }
          return true;
        }
        catch (Exception ex)
        {
          log.Debug(ex.Message);
          log.Debug(ex.StackTrace);
        }
      }
      return false;
    }

    #endregion Methods
  }
}
