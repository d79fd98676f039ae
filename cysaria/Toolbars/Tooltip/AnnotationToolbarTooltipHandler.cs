/*
 * Shows a localized tooltip for each button of the annotation toolbox when it is clicked. The
 * constructor stores the toolbox and then calls Hook, which subscribes one click handler per
 * button. Each handler looks up a fixed language key through LangSource.Get and passes the text to
 * the shared popup of the base class, with the clicked button as the placement target. Several
 * keys differ from their button names, so a new button needs both a handler with its own key and a
 * line in Hook.
 */
using TELVAREN.QUATELOR.ScratchPad.Language;

using System.Windows;

namespace TELVAREN.QUATELOR.ScratchPad.Toolbars.Tooltip
{
    public class AnnotationToolbarTooltipHandler : AbstractTooltipHandler
    {
        /// <summary>
        /// Holds the toolbox whose buttons Hook reads, so it must be assigned before Hook runs.
        /// </summary>
        private AnnotationToolbox AnnotationBox;

        public AnnotationToolbarTooltipHandler(AnnotationToolbox ann)
        {
            AnnotationBox = ann;
            // Hook comes last because it dereferences AnnotationBox; calling it first would fail
            // on a null field.
            Hook();
        }

        /// <summary>
        /// Handlers are added with +=, so calling Hook a second time would subscribe them again and
        /// each click would run ShowTooltip twice.
        /// </summary>
        protected override void Hook()
        {
            AnnotationBox.DrawBtn.Click += new RoutedEventHandler(DrawBtn_Click);
            AnnotationBox.CopyBtn.Click += new RoutedEventHandler(CopyBtn_Click);
            AnnotationBox.EraseBtn.Click += new RoutedEventHandler(EraseBtn_Click);
            AnnotationBox.MouseBtn.Click += new RoutedEventHandler(MouseBtn_Click);
            AnnotationBox.CurtainBtn.Click += new RoutedEventHandler(CurtainBtn_Click);
            AnnotationBox.DrawingPasteBtn.Click += new RoutedEventHandler(DrawingPasteBtn_Click);
            AnnotationBox.EllipseSnapBtn.Click += new RoutedEventHandler(EllipseSnapBtn_Click);
            AnnotationBox.InkPasteBtn.Click += new RoutedEventHandler(InkPasteBtn_Click);
            AnnotationBox.LassoSnapBtn.Click += new RoutedEventHandler(LassoSnapBtn_Click);
            AnnotationBox.PasteBtn.Click += new RoutedEventHandler(PasteBtn_Click);
            AnnotationBox.RectSnapBtn.Click += new RoutedEventHandler(RectSnapBtn_Click);
            AnnotationBox.SpotlightBtn.Click += new RoutedEventHandler(SpotlightBtn_Click);
            AnnotationBox.TIPBtn.Click += new RoutedEventHandler(TIPBtn_Click);
        }

        /// <summary>
        /// The handler is attached straight to the button, so sender is that button and the cast
        /// gives the popup its placement target; the key here is "Keyboard", not the button's name.
        /// </summary>
        private void TIPBtn_Click(object sender, RoutedEventArgs e)
        {
            ShowTooltip(LangSource.Get("Keyboard"), sender as UIElement);
        }

        private void SpotlightBtn_Click(object sender, RoutedEventArgs e)
        {
            ShowTooltip(LangSource.Get("Spotlight"), sender as UIElement);
        }

        private void RectSnapBtn_Click(object sender, RoutedEventArgs e)
        {
            ShowTooltip(LangSource.Get("RectSnap"), sender as UIElement);
        }

        private void PasteBtn_Click(object sender, RoutedEventArgs e)
        {
            ShowTooltip(LangSource.Get("Paste"), sender as UIElement);
        }

        private void LassoSnapBtn_Click(object sender, RoutedEventArgs e)
        {
            ShowTooltip(LangSource.Get("LassoSnap"), sender as UIElement);
        }

        private void InkPasteBtn_Click(object sender, RoutedEventArgs e)
        {
            ShowTooltip(LangSource.Get("InkPaste"), sender as UIElement);
        }

        private void EllipseSnapBtn_Click(object sender, RoutedEventArgs e)
        {
            ShowTooltip(LangSource.Get("EllipseSnap"), sender as UIElement);
        }

        private void DrawingPasteBtn_Click(object sender, RoutedEventArgs e)
        {
            ShowTooltip(LangSource.Get("DrawingPaste"), sender as UIElement);
        }

        /// <summary>
        /// The curtain button uses the key "ScreenCurtain".
        /// </summary>
        private void CurtainBtn_Click(object sender, RoutedEventArgs e)
        {
            ShowTooltip(LangSource.Get("ScreenCurtain"), sender as UIElement);
        }

        /// <summary>
        /// The mouse button uses the key "MouseMode".
        /// </summary>
        private void MouseBtn_Click(object sender, RoutedEventArgs e)
        {
            ShowTooltip(LangSource.Get("MouseMode"), sender as UIElement);
        }

        /// <summary>
        /// The erase button uses the key "StrokeEraser".
        /// </summary>
        private void EraseBtn_Click(object sender, RoutedEventArgs e)
        {
            ShowTooltip(LangSource.Get("StrokeEraser"), sender as UIElement);
        }

        private void CopyBtn_Click(object sender, RoutedEventArgs e)
        {
            ShowTooltip(LangSource.Get("Copy"), sender as UIElement);
        }

        private void ClearBtn_Click(object sender, RoutedEventArgs e)
        {
            ShowTooltip(LangSource.Get("ClearStrokes"), sender as UIElement);
        }

        /// <summary>
        /// The draw button uses the key "DrawDesktop".
        /// </summary>
        private void DrawBtn_Click(object sender, RoutedEventArgs e)
        {
            ShowTooltip(LangSource.Get("DrawDesktop"), sender as UIElement);
        }

    }
}
