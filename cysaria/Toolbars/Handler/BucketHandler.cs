/*
 * Applies the selected brush to the element a click or tap lands on inside a panel. Preview down
 * events remember the source element. The matching up event calls Handle only if it comes from
 * that same source, so a press that is dragged onto another element changes nothing. Handle
 * chooses which brush property to replace by element kind and raises BrushApplied with both the
 * new and the previous brush.
 */
using TELVAREN.QUATELOR.ScratchPad.Toolbars.Handler.EventArguments;
using TELVAREN.WPF.Controls.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace TELVAREN.QUATELOR.ScratchPad.Toolbars.Handler
{
    public class BucketHandler : IHandler
    {
        object DownObject;

        bool IsDown;

        public Panel HandledPanel { get; set; }

        public Brush SelectedBrush { get; set; }

        /// <summary>
        /// While this is false, down events are not even recorded.
        /// </summary>
        public bool IsHandling { get; set; }


        public event BrushAppliedEventHandler BrushApplied;

        public BucketHandler(Panel toHandle)
        {
            HandledPanel = toHandle;

            HandledPanel.PreviewMouseDown += HandledPanel_PreviewMouseDown;
            HandledPanel.PreviewMouseUp += HandledPanel_MouseUp;
            HandledPanel.PreviewTouchDown += HandledPanel_PreviewTouchDown;
            HandledPanel.PreviewTouchUp += HandledPanel_PreviewTouchUp;
        }

        void HandledPanel_PreviewTouchUp(object sender, TouchEventArgs e)
        {
            // Resetting the state after applying means a second up event without a new down does
            // nothing.
            if (IsHandling && IsDown && DownObject == e.Source)
            {
                Handle(e.Source, SelectedBrush);

                IsDown = false;
                DownObject = null;
            }
        }

        void HandledPanel_PreviewTouchDown(object sender, TouchEventArgs e)
        {
            if (IsHandling)
            {
                DownObject = e.Source;
                IsDown = true;
            }
        }

        void HandledPanel_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (IsHandling)
            {
                DownObject = e.Source;
                IsDown = true;
            }
        }

        void HandledPanel_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (IsHandling && IsDown && DownObject == e.Source)
            {
                Handle(e.Source, SelectedBrush);

                IsDown = false;
                DownObject = null;
            }
        }

        /// <summary>
        /// Does nothing for an element whose parent is a GroupCanvas whose top-most group is
        /// locked.
        /// </summary>
        public void Handle(object target, Brush newBrush)
        {
            Brush OldBrush = null;

            //check if element is locked
            if (target is FrameworkElement && (target as FrameworkElement).Parent != null
                && (target as FrameworkElement).Parent is GroupCanvas
                && (GroupCanvas.GetTopMostGroupParent((target as FrameworkElement).Parent as GroupCanvas).IsLocked))
                return;

            // Path is tested before Shape because a Path is also a Shape: paths get their stroke
            // replaced, other shapes their fill. An INCanvas gets its item canvas background
            // replaced, and any other Panel its own background.
            if (target is Path)
            {
                Path path = target as Path;
                OldBrush = path.Stroke;
                path.Stroke = newBrush;
            }
            else if (target is Shape)
            {
                Shape shape = target as Shape;
                OldBrush = shape.Fill;
                shape.Fill = newBrush;
            }
            else if (target is TELVAREN.QUATELOR.ScratchPad.Composition.INCanvas)
            {
                TELVAREN.QUATELOR.ScratchPad.Composition.INCanvas canvas = target as TELVAREN.QUATELOR.ScratchPad.Composition.INCanvas;
                OldBrush = canvas.ItemCanvas.Background;
                canvas.ItemCanvas.Background = newBrush;
            }
            else if (target is Panel)
            {
                Panel ele = target as Panel;
                OldBrush = ele.Background;
                ele.Background = newBrush;
            }

            // For a target of none of these kinds nothing changes, yet the event still fires with
            // a null old brush. A target that is not a FrameworkElement arrives as a null
            // TargetElement.
            if (BrushApplied != null)
                BrushApplied(this, new BrushAppliedEventArgs(newBrush, OldBrush, target as FrameworkElement));
        }
    }
}
