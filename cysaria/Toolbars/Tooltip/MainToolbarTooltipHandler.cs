/*
 * Shows a localized tooltip beside main-toolbar controls when they are clicked, and hides it when
 * the pointer leaves the toolbar. The constructor stores the toolbar and then calls Hook, which
 * attaches a handler to each button or picker event across the toolbar's sub-pickers. Most
 * handlers look up a text key through LangSource.Get and pass it, with the clicked element, to the
 * inherited ShowTooltip. The Line and Erase buttons instead read which option is checked in their
 * picker and reuse that option's handler, so the tooltip names the active mode. All handlers share
 * the inherited ToolbarPopup, which the MouseLeave handler closes.
 */
using TELVAREN.QUATELOR.ScratchPad.Toolbars.Picker;
using System.Windows.Controls.Primitives;
using TELVAREN.QUATELOR.ScratchPad.Language;
using System.Windows;
using TELVAREN.QUATELOR.ScratchPad.Helpers;
using System.Windows.Controls;
using System.Windows.Interop;
using System;
using System.Drawing.Imaging;
using System.Media;

namespace TELVAREN.QUATELOR.ScratchPad.Toolbars.Tooltip
{
    /// <summary>
    /// ShowTooltip, ToolbarPopup and the abstract Hook come from AbstractTooltipHandler; this
    /// subclass only decides which toolbar controls to listen to and which text key each one shows.
    /// </summary>
    public class MainToolbarTooltipHandler : AbstractTooltipHandler
    {
        /// <summary>
        /// The toolbar whose controls Hook subscribes to. It is set once in the constructor, and
        /// the Line and Erase handlers read its pickers' checked state at click time.
        /// </summary>
        private Toolbar MainToolbar;
        
        public MainToolbarTooltipHandler(Toolbar toolbar)
        {
            this.MainToolbar = toolbar;
            // Hook must run after MainToolbar is assigned, because every subscription dereferences
            // it; called any earlier, it would throw NullReferenceException.
            Hook();
        }

        /// <summary>
        /// Subscribes to the toolbar and its pickers. It must be called once per instance, because
        /// a second call would add every handler again and each click would then show its tooltip
        /// twice.
        /// </summary>
        protected override void Hook()
        {
            // Leaving the toolbar area is what closes the tooltip; clicks only open or replace it.
            MainToolbar.MouseLeave += MainToolbar_MouseLeave;
            MainToolbar.DrawBtn.Click += DrawBtn_Click;
            MainToolbar.EditBtn.Click += EditBtn_Click;
            MainToolbar.ShapeBtn.Click += ShapeBtn_Click;
            MainToolbar.FunctionBtn.Click += FunctionBtn_Click;
            // These three are the extras picker's own events rather than WPF Click events, so the
            // handlers take plain EventArgs, and the tooltip anchor is whatever sender that picker
            // raises them with.
            MainToolbar.ExtrasPickerTool.SpotlightBtnClicked += SpotlightBtn_Click;
            MainToolbar.ExtrasPickerTool.CurtainBtnClicked += CurtainBtn_Click;
            MainToolbar.ExtrasPickerTool.EyeSIGHTBtnClicked += EyeSIGHTBtn_Click;
            MainToolbar.BucketBtn.Click += BucketBtn_Click;
            MainToolbar.LineBtn.Click += LineBtn_Click;
            MainToolbar.ExtrasBtn.Click += ExtrasBtn_Click;
            MainToolbar.SnapShotBtn.Click += SnapShotBtn_Click;
            MainToolbar.ArrowPickerTool.OneEndArrowBtn.Click += OneEndArrowBtn_Click;
            MainToolbar.ArrowPickerTool.TwoEndArrowBtn.Click += TwoEndArrowBtn_Click;
            MainToolbar.ArrowPickerTool.NoArrowBtn.Click += NoArrowBtn_Click;
            MainToolbar.ArrowPickerTool.PolyLineBtn.Click += PolyLineBtn_Click;
            MainToolbar.ArrowPickerTool.PolyLineOneEndBtn.Click += PolyLineOneEndBtn_Click;
            MainToolbar.ArrowPickerTool.PolyLineOneStartBtn.Click += PolyLineOneStartBtn_Click;
            MainToolbar.ArrowPickerTool.PolyLineTwoEndsBtn.Click += PolyLineTwoEndsBtn_Click;
            MainToolbar.EraseBtn.Click += EraseBtn_Click;
            MainToolbar.EraserPickerTool.PointEraser.Click += PointEraser_Click;
            MainToolbar.EraserPickerTool.StrokeEraser.Click += StrokeEraser_Click;

            // These handlers declare EventArgs rather than RoutedEventArgs, yet still bind to
            // Click, because delegate parameter contravariance allows a handler taking a base-type
            // argument.
            MainToolbar.EraserPickerTool.AllEraser.Click += EraserPickerTool_EraseAllClicked;
            MainToolbar.EraserPickerTool.AllStrokeEraser.Click += EraserPickerTool_EraseStrokesClicked;
            MainToolbar.EraserPickerTool.AllObjEraser.Click += EraserPickerTool_EraseObjectsClicked;

            MainToolbar.FunctionPickerTool.CompassBtn.Click += CompassBtn_Click;
            MainToolbar.FunctionPickerTool.ProtractorBtn.Click += ProtractorBtn_Click;
            MainToolbar.FunctionPickerTool.RulerBtn.Click += RulerBtn_Click;

            MainToolbar.BackgroundPickerTool.GridBtn.Click += GridBtn_Click;
            MainToolbar.BackgroundPickerTool.LineGridBtn.Click += LineGridBtn_Click;
            MainToolbar.BackgroundPickerTool.ImportBtn.Click += ImportBtn_Click;

            MainToolbar.SelectionPickerTool.CopyBtn.Click += CopyBtn_Click;
            MainToolbar.SelectionPickerTool.CutBtn.Click += CutBtn_Click;
            MainToolbar.SelectionPickerTool.PasteBtn.Click += PasteBtn_Click;
            MainToolbar.SelectionPickerTool.PasteTextBtn.Click += PasteTextBtn_Click;

            MainToolbar.TextPickerTool.WritingRecoInputBtn.Click += WritingRecoInputBtn_Click;
            MainToolbar.TextPickerTool.KeyboardInputBtn.Click += KeyboardInputBtn_Click;

            MainToolbar.ShapePickerTool.CircleShapeInputBtn.Click += CircleShapeInputBtn_Click;
            MainToolbar.ShapePickerTool.RectShapeInputBtn.Click += RectShapeInputBtn_Click;
            MainToolbar.ShapePickerTool.HexagonShapeInputBtn.Click += HexagonShapeInputBtn_Click;
            MainToolbar.ShapePickerTool.TriangleShapeInputBtn.Click += TriangleShapeInputBtn_Click;

            MainToolbar.PenPickerTool.PenStroke.Click += PenStroke_Click;
            MainToolbar.PenPickerTool.MarkerStroke.Click += MarkerStroke_Click;
            MainToolbar.PenPickerTool.MagicStroke.Click += MagicStroke_Click;
        }

        /// <summary>
        /// Every simple handler follows this shape: a fixed text key goes through LangSource.Get
        /// for the current language, and the sender is passed as the anchor. When the sender is not
        /// a UIElement, "as" yields null, and that null reaches ShowTooltip.
        /// </summary>
        private void MagicStroke_Click(object sender, RoutedEventArgs e)
        {
            ShowTooltip(LangSource.Get("MagicStroke"), sender as UIElement);
        }

        private void MarkerStroke_Click(object sender, RoutedEventArgs e)
        {
            ShowTooltip(LangSource.Get("MarkerStroke"), sender as UIElement);
        }

        private void PenStroke_Click(object sender, RoutedEventArgs e)
        {
            ShowTooltip(LangSource.Get("PenStroke"), sender as UIElement);
        }

        /// <summary>
        /// The polyline arrow options map to the "KneeLine..." text keys, one key per arrow
        /// arrangement.
        /// </summary>
        private void PolyLineTwoEndsBtn_Click(object sender, RoutedEventArgs e)
        {
            ShowTooltip(LangSource.Get("KneeLineTwoArrow"), sender as UIElement);
        }

        private void PolyLineOneStartBtn_Click(object sender, RoutedEventArgs e)
        {
            ShowTooltip(LangSource.Get("KneeLineOneStartArrow"), sender as UIElement);
        }

        private void PolyLineOneEndBtn_Click(object sender, RoutedEventArgs e)
        {
            ShowTooltip(LangSource.Get("KneeLineOneEndArrow"), sender as UIElement);
        }

        private void PolyLineBtn_Click(object sender, RoutedEventArgs e)
        {
            ShowTooltip(LangSource.Get("KneeLineNoArrow"), sender as UIElement);
        }

        private void TriangleShapeInputBtn_Click(object sender, RoutedEventArgs e)
        {
            ShowTooltip(LangSource.Get("TriangleShape"), sender as UIElement);
        }

        private void HexagonShapeInputBtn_Click(object sender, RoutedEventArgs e)
        {
            ShowTooltip(LangSource.Get("HexagonShape"), sender as UIElement);
        }

        private void RectShapeInputBtn_Click(object sender, RoutedEventArgs e)
        {
            ShowTooltip(LangSource.Get("RectShape"), sender as UIElement);
        }

        private void CircleShapeInputBtn_Click(object sender, RoutedEventArgs e)
        {
            ShowTooltip(LangSource.Get("CircleShape"), sender as UIElement);
        }

        private void KeyboardInputBtn_Click(object sender, RoutedEventArgs e)
        {
            ShowTooltip(LangSource.Get("Keyboardinput"), sender as UIElement);
        }

        private void WritingRecoInputBtn_Click(object sender, RoutedEventArgs e)
        {
            ShowTooltip(LangSource.Get("Writingrecoinput"), sender as UIElement);
        }

        private void PasteTextBtn_Click(object sender, RoutedEventArgs e)
        {
            ShowTooltip(LangSource.Get("PasteText"), sender as UIElement);
        }

        private void PasteBtn_Click(object sender, RoutedEventArgs e)
        {
            ShowTooltip(LangSource.Get("Paste"), sender as UIElement);
        }

        private void CutBtn_Click(object sender, RoutedEventArgs e)
        {
            ShowTooltip(LangSource.Get("Cut"), sender as UIElement);
        }

        private void CopyBtn_Click(object sender, RoutedEventArgs e)
        {
            ShowTooltip(LangSource.Get("Copy"), sender as UIElement);
        }

        private void SnapShotBtn_Click(object sender, RoutedEventArgs e)
        {
            ShowTooltip(LangSource.Get("Snapshot"), sender as UIElement);
        }

        private void ExtrasBtn_Click(object sender, RoutedEventArgs e)
        {
            ShowTooltip(LangSource.Get("Extras"), sender as UIElement);
        }

        /// <summary>
        /// Maps the lasso snapshot option to its text key. Like the ellipse and rectangle variants
        /// below, it only builds and shows the tooltip text.
        /// </summary>
        private void LassoSnapBtn_Click(object sender, RoutedEventArgs e)
        {
            ShowTooltip(LangSource.Get("LassoSnapshot"), sender as UIElement);
        }

        private void EllipseSnapBtn_Click(object sender, RoutedEventArgs e)
        {
            ShowTooltip(LangSource.Get("EllipseSnapshot"), sender as UIElement);
        }

        private void RectSnapBtn_Click(object sender, RoutedEventArgs e)
        {
            ShowTooltip(LangSource.Get("RectSnapshot"), sender as UIElement);
        }

        /// <summary>
        /// The three erase-all handlers are bound to the AllObjEraser, AllStrokeEraser and
        /// AllEraser buttons. The mapping is AllObjEraser to "EraseAllObj", AllStrokeEraser to
        /// "EraseAllStrokes" and AllEraser to "EraseAll".
        /// </summary>
        private void EraserPickerTool_EraseObjectsClicked(object sender, EventArgs e)
        {
            ShowTooltip(LangSource.Get("EraseAllObj"), sender as UIElement);
        }

        private void EraserPickerTool_EraseStrokesClicked(object sender, EventArgs e)
        {
            ShowTooltip(LangSource.Get("EraseAllStrokes"), sender as UIElement);
        }

        private void EraserPickerTool_EraseAllClicked(object sender, EventArgs e)
        {
            ShowTooltip(LangSource.Get("EraseAll"), sender as UIElement);
        }

        private void ImportBtn_Click(object sender, RoutedEventArgs e)
        {
            ShowTooltip(LangSource.Get("ImgAsBg"), sender as UIElement);
        }

        private void LineGridBtn_Click(object sender, RoutedEventArgs e)
        {
            ShowTooltip(LangSource.Get("LineGrid"), sender as UIElement);
        }

        private void GridBtn_Click(object sender, RoutedEventArgs e)
        {
            ShowTooltip(LangSource.Get("SqrGrid"), sender as UIElement);
        }

        private void RulerBtn_Click(object sender, RoutedEventArgs e)
        {
            ShowTooltip(LangSource.Get("Ruler"), sender as UIElement);
        }

        private void ProtractorBtn_Click(object sender, RoutedEventArgs e)
        {
            ShowTooltip(LangSource.Get("Protractor"), sender as UIElement);
        }

        private void CompassBtn_Click(object sender, RoutedEventArgs e)
        {
            ShowTooltip(LangSource.Get("Compass"), sender as UIElement);
        }

        private void StrokeEraser_Click(object sender, RoutedEventArgs e)
        {
            ShowTooltip(LangSource.Get("StrokeEraser"), sender as UIElement);
        }

        private void PointEraser_Click(object sender, RoutedEventArgs e)
        {
            ShowTooltip(LangSource.Get("PointEraser"), sender as UIElement);
        
        }

        /// <summary>
        /// Clicking the main erase button shows the tooltip of the eraser mode that is currently
        /// selected, not a generic one. If neither point nor stroke eraser is checked, nothing is
        /// shown.
        /// </summary>
        private void EraseBtn_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, and .Value throws InvalidOperationException when it is
            // null, so both toggles must be in a checked or unchecked state here. Point eraser is
            // tested first and wins if both are checked.
            if (MainToolbar.EraserPickerTool.PointEraser.IsChecked.Value)
            {
                // The picker's own button is passed as sender, so the tooltip anchors on that
                // option and not on EraseBtn. The args are null, which is harmless because
                // PointEraser_Click never reads them.
                PointEraser_Click(MainToolbar.EraserPickerTool.PointEraser, null);
            }
            else if (MainToolbar.EraserPickerTool.StrokeEraser.IsChecked.Value)
            {
                StrokeEraser_Click(MainToolbar.EraserPickerTool.StrokeEraser, null);
            }
        }

        private void NoArrowBtn_Click(object sender, RoutedEventArgs e)
        {
            ShowTooltip(LangSource.Get("LineNoArrow"), sender as UIElement);
        }

        private void TwoEndArrowBtn_Click(object sender, RoutedEventArgs e)
        {
            ShowTooltip(LangSource.Get("LineTwoArrows"), sender as UIElement);
        }

        private void OneEndArrowBtn_Click(object sender, RoutedEventArgs e)
        {
            ShowTooltip(LangSource.Get("LineOneArrow"), sender as UIElement);
        }

        /// <summary>
        /// Clicking the line button reuses the handler of whichever straight-line arrow option is
        /// checked. For example, with OneEndArrowBtn checked, the "LineOneArrow" text is shown at
        /// that option's button.
        /// </summary>
        private void LineBtn_Click(object sender, RoutedEventArgs e)
        {
            // The options are tested in the order none, one end, two ends, and the first checked
            // one wins. When only a polyline option is checked, none of these branches match and
            // no tooltip appears. A null IsChecked makes .Value throw.
            if (MainToolbar.ArrowPickerTool.NoArrowBtn.IsChecked.Value)
            {   
                // The picker button is passed as sender so the tooltip is placed at the selected
                // option; the args are null and are not read by the target handler.
                NoArrowBtn_Click(MainToolbar.ArrowPickerTool.NoArrowBtn, null);
            }
            else if (MainToolbar.ArrowPickerTool.OneEndArrowBtn.IsChecked.Value)
            {
                OneEndArrowBtn_Click(MainToolbar.ArrowPickerTool.OneEndArrowBtn, null);
            }
            else if (MainToolbar.ArrowPickerTool.TwoEndArrowBtn.IsChecked.Value)
            {
                TwoEndArrowBtn_Click(MainToolbar.ArrowPickerTool.TwoEndArrowBtn, null);
            }
        }

        private void BucketBtn_Click(object sender, RoutedEventArgs e)
        {
            ShowTooltip(LangSource.Get("FillBucket"), sender as UIElement);
        }

        /// <summary>
        /// Bound to the extras picker's CurtainBtnClicked event. The anchor comes from that event's
        /// sender, so if it is raised with a non-UIElement sender, ShowTooltip receives null.
        /// </summary>
        private void CurtainBtn_Click(object sender, EventArgs e)
        {
            ShowTooltip(LangSource.Get("ScreenCurtain"), sender as UIElement);
        }

        private void EyeSIGHTBtn_Click(object sender, EventArgs e)
        {
            ShowTooltip(LangSource.Get("EyeSIGHT"), sender as UIElement);
        }

        private void SpotlightBtn_Click(object sender, EventArgs e)
        {
            ShowTooltip(LangSource.Get("Spotlight"), sender as UIElement);
        }

        /// <summary>
        /// The function button's tooltip uses the "GeoTools" key; the compass, protractor and ruler
        /// options each have their own keys above.
        /// </summary>
        private void FunctionBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ShowTooltip(LangSource.Get("GeoTools"), sender as UIElement);
        }

        /// <summary>
        /// The shape button's tooltip uses the "FreehandShapeRecognition" key, while each shape
        /// option in the shape picker has a separate key.
        /// </summary>
        private void ShapeBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ShowTooltip(LangSource.Get("FreehandShapeRecognition"), sender as UIElement);
        }

        /// <summary>
        /// Shows the "HandwritingRecognition" text for whichever element is passed as sender.
        /// </summary>
        private void WritingRecoBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ShowTooltip(LangSource.Get("HandwritingRecognition"), sender as UIElement);
        }

        private void EditBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ShowTooltip(LangSource.Get("SelectMode"), sender as UIElement);
        }

        private void DrawBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ShowTooltip(LangSource.Get("DigitalInk"), sender as UIElement);
        }

        /// <summary>
        /// Closes the shared popup whenever the pointer leaves the toolbar, whichever handler
        /// opened it. The next click on any hooked control opens it again through ShowTooltip.
        /// </summary>
        private void MainToolbar_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            ToolbarPopup.IsOpen = false;
        }
    }
}
