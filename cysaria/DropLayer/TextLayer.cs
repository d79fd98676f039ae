/*
 * Lets the user create and edit text on the canvas through an overlay layer. A mouse-up on the
 * layer that is not on the editing toolbox calls HandleUp, which hit-tests ItemCanvas: on an
 * existing TextBlock it puts the block's inlines into the RichTextBox TBox, matches its font,
 * transform and size and hides the block; elsewhere it starts from an empty TBox. TBox is offset
 * to the point, added to the layer, and its document is handed to a new TextEditingToolbox for
 * editing. When the toolbox reports Done or Closed, the document is moved back and FinishTexting
 * rebuilds it as a new TextBlock, raises OnDropped and, for an edited block, TextModified, then
 * resets TBox.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using TELVAREN.QUATELOR.ScratchPad.Composition;
using TELVAREN.QUATELOR.ScratchPad.Widgets.Controls;
using TELVAREN.WPF.Controls.DropLayer;
using TELVAREN.WPF.Controls.Helpers;
using log4net;
using TELVAREN.WPF.Controls.Composition;
using System.Windows.Media;
using System.Collections.Generic;
using TELVAREN.WPF.Controls.JSONParser;

namespace TELVAREN.QUATELOR.ScratchPad.DropLayer
{
    public class TextLayer : AbstractDropLayer
    {
        protected static readonly ILog log = LogManager.GetLogger(typeof(TextLayer));

        public event TextChangedEventHandler TextChanged;
        public event EventHandler WritingRecoClicked;
        public event EventHandler CloseSubMenuEvent;
        /// <summary>
        /// Raised with the new TextBlock when an existing tagged block was edited.
        /// </summary>
        public event EventHandler<FrameworkElement> TextModified;


        /// <summary>
        /// Staging box that carries the document, transform and size of the text being edited;
        /// while it is in Children an edit is in progress.
        /// </summary>
        protected RichTextBox TBox;
        /// <summary>
        /// Last block opened for editing or produced by FinishTexting.
        /// </summary>
        protected TextBlock LastEdited;
        private TextEditingToolbox TextToolBox;
        /// <summary>
        /// TBox height at the last check, compared in TBox_TextChanged.
        /// </summary>
        private double BufferHeight;

        public INCanvas QUATELORCanvas { get; set; }
        /// <summary>
        /// Tag of the block being edited, copied to the replacement block; empty means new text.
        /// </summary>
        public String ElementTag = string.Empty;

        /// <summary>
        /// Page value of the edited block, copied to the replacement together with ElementTag.
        /// </summary>
        public string PageId = string.Empty;

        public TextLayer(INCanvas canvas)
        {
            QUATELORCanvas = canvas;

            // The layer starts hidden; ResetTextBox applies TBox's default look.
            Visibility = System.Windows.Visibility.Hidden;
            MouseUp += TextLayer_MouseUp;
            TBox = new RichTextBox();

            TBox.Visibility = System.Windows.Visibility.Hidden;

            ResetTextBox();
        }

        /// <summary>
        /// Touch counterpart of TextLayer_MouseUp: ignores touches on the toolbox and passes the
        /// touch id and its position relative to this layer to HandleUp.
        /// </summary>
        private void TBox_TouchUp(Object sender, TouchEventArgs e)
        {
            bool isInteraction = e.Source is TextEditingToolbox;
            if (isInteraction)
                return;

            HandleUp(e.TouchDevice.Id, e.GetTouchPoint(this).Position, isInteraction);
        }

        /// <summary>
        /// Opens a text edit at pos, or closes the open toolbox if TBox is already on the layer.
        /// </summary>
        private void HandleUp(int id, Point pos, bool isInteraction)
        {
            if (!isInteraction)
            {
                // A second up while TBox is shown closes the toolbox instead of opening another
                // editor.
                if (Children.Contains(TBox))
                {
                    if (TextToolBox != null)
                        TextToolBox.Close();
                    return;
                }
                else
                {
                    if (QUATELORCanvas != null)
                    {

                        // InputHitTest returns the topmost input element at the point; a click on
                        // a run inside a TextBlock gives an Inline rather than the block.
                        dynamic src = QUATELORCanvas.ItemCanvas.InputHitTest(pos);

                        if (src is TextBlock || src is System.Windows.Documents.Inline)
                        {
                            if (src is System.Windows.Documents.Inline && (src as System.Windows.Documents.Inline).Parent != null)
                            {
                                src = (src as System.Windows.Documents.Inline).Parent;
                                if (src != null)
                                {
                                    int counter = 0;
                                    // Inlines can be nested inside spans, so parents are followed
                                    // up to the owning TextBlock; if the chain ends in null the
                                    // edit is abandoned.
                                    while (!(src is TextBlock))
                                    {
                                        src = (src as FrameworkContentElement).Parent;

                                        if (src == null)
                                        {
                                            return;
                                        }

                                        counter++;
                                    }
                                    // The block's Tag and page value are recorded so FinishTexting
                                    // can give them to the replacement block.
                                    ElementTag = (src as TextBlock).Tag.ToString();
                                    PageId = UIElementProperties.GetPageProperty(src as TextBlock);
                                }
                            }
                            else
                            {
                                if (src is TextBlock)
                                {
                                    ElementTag = (src as TextBlock).Tag.ToString();
                                    PageId = UIElementProperties.GetPageProperty(src as TextBlock);
                                }
                            }
                            TextBlock tBlock = src as TextBlock;
                            if (tBlock != null)
                            {

                                // pos is replaced by the block's transformed origin, so the editor
                                // opens over the block rather than where the user clicked.
                                pos = tBlock.RenderTransform.Transform(new Point(0, 0));

                                Paragraph para = new Paragraph();
                                para.LineStackingStrategy = tBlock.LineStackingStrategy;
                                para.LineHeight = tBlock.LineHeight;

                                // The inlines are snapshotted into an array and added to a fresh
                                // paragraph, carrying the block's formatted runs and line spacing
                                // into TBox.
                                Inline[] bufInline = new Inline[tBlock.Inlines.Count];
                                tBlock.Inlines.CopyTo(bufInline, 0);
                                para.Inlines.AddRange(bufInline);

                                TBox.Document.Blocks.Add(para);
                                TBox.Document.LineHeight = 1;
                                TBox.FontFamily = tBlock.FontFamily;
                                TBox.FontSize = tBlock.FontSize;
                                TBox.FontStyle = tBlock.FontStyle;

                                TBox.RenderTransform = tBlock.RenderTransform.Clone();

                                // Without an explicit width the rendered width is used. Example:
                                // ActualWidth 120 and 2 units of padding on each side give 120 + 2
                                // + 2 + 16 = 140.
                                double width = tBlock.Width;
                                
                                if (width == 0 || double.IsNaN(width))
                                    width = tBlock.ActualWidth;
                                TBox.Width = width + TBox.Padding.Left + TBox.Padding.Right + 16;
                                // Height follows the same pattern with the vertical padding and 4
                                // extra units.
                                TBox.Height = tBlock.ActualHeight + TBox.Padding.Top + TBox.Padding.Bottom + 4;
                                LastEdited = tBlock;

                                // The original block is only hidden; the edited text comes back as
                                // a new TextBlock from FinishTexting.
                                tBlock.Visibility = System.Windows.Visibility.Hidden;
                            }
                        }
                        else
                        {
                            // A click on empty space clears ElementTag, so FinishTexting treats
                            // the result as new text.
                            ElementTag = string.Empty;
                        }
                    }
                    // create new, empty textbox

                    Rect bounds = TBox.RenderTransform.TransformBounds(new Rect(0, 0, 1, 1));
                    // bounds.X and bounds.Y are where TBox's origin currently maps to; correction
                    // is the padding offset (7 + left, 2 + top) scaled and rotated like TBox.
                    // Subtracting both from pos places the start of the box's text at pos;
                    // FinishTexting adds the same correction back.
                    Vector scale = GeometryHelper.GetScaleFrom(TBox);
                    Point correction = GeometryHelper.RotateVector(GeometryHelper.GetAngleFrom(TBox), new Vector((7 + TBox.Padding.Left) * scale.X, (2 + TBox.Padding.Top) * scale.Y));
                    TransformHelper.Transform(TBox, pos.X - bounds.X - correction.X, pos.Y - bounds.Y - correction.Y);
                    bounds = TBox.RenderTransform.TransformBounds(new Rect(0, 0, 1, 1));

                    Children.Add(TBox);
                    // Any earlier toolbox is closed before a new one is created and wired.
                    if (TextToolBox != null)
                        TextToolBox.Close();
                    TextToolBox = new TextEditingToolbox();
                    TextToolBox.Closed += new EventHandler(TextToolBox_Closed);
                    TextToolBox.EditBlock = TextToolBox.richTextBox;
                    TextToolBox.richTextBox.TextChanged += new System.Windows.Controls.TextChangedEventHandler(TBox_TextChanged);
                    TextToolBox.freehandBtn.Click += new RoutedEventHandler(WritingRecoTool_Clicked);
                    TextToolBox.Done += TextEdit_Done;
                    TextToolBox.VerticalAlignment = VerticalAlignment.Center;
                    TextToolBox.HorizontalAlignment = HorizontalAlignment.Center;

                    // Moves TBox's document, including the paragraph from a hit block, into the
                    // toolbox editor and puts the caret at its end.
                    CopyDocument(TBox, TextToolBox.richTextBox);
                    TextToolBox.richTextBox.CaretPosition = TextToolBox.richTextBox.CaretPosition.DocumentEnd;
                    AdaptThumbsToTBox();
                    TextToolBox.Margin = new Thickness(0, 0, 0, 0);

                    Children.Add(TextToolBox);

                    // Baseline for TBox_TextChanged.
                    BufferHeight = TBox.DesiredSize.Height;

                    // When editing an existing block, the toolbox starts with that block's font
                    // size, copied into TBox above.
                    if (!String.IsNullOrEmpty(ElementTag))
                    {
                        TextToolBox.SetFormat(TextElement.FontSizeProperty, TBox.FontSize);
                        TextToolBox.HandleSelectionChange();
                    }

                    // The editor is focused once it has loaded and applied its template; the
                    // toolbox itself takes focus right away.
                    TextToolBox.richTextBox.Loaded += (s, e) => {
                        TextToolBox.richTextBox.ApplyTemplate();
                        TextToolBox.richTextBox.Focus();              
                    };
                    TextToolBox.Focus();
                }

            }
        }
        /// <summary>
        /// Moves the edited document back into TBox, sizes TBox to the editor's content extent, and
        /// converts it to a TextBlock.
        /// </summary>
        private void TextEdit_Done(object sender, EventArgs e)
        {
            CopyDocument(TextToolBox.richTextBox, TBox);
            TBox.Height = TextToolBox.richTextBox.ExtentHeight;
            TBox.Width = TextToolBox.richTextBox.ExtentWidth;
            FinishTexting();
        }

        /**
         * Copies document from Src (RichTextBox) to Dst (RichTextBox) by swapping. 
         **/
        private static void CopyDocument(RichTextBox Src, RichTextBox Dst)
        {
            // The move happens only when Src has blocks; otherwise Dst keeps its document. Src
            // gets a new FlowDocument first because one FlowDocument cannot belong to two
            // RichTextBoxes at once.
            if (Src.Document.Blocks.Count != 0)
            {
                Dst.Document.Blocks.Clear();

                //unlink blocks from Src
                FlowDocument document = Src.Document;
                Src.Document = new FlowDocument();

                //set blocks to Dst
                Dst.Document = document;
            }
        }

        /// <summary>
        /// Runs on every change in the toolbox editor, but calls AdaptThumbsToTBox only when TBox's
        /// height differs from the recorded one, then records the new height.
        /// </summary>
        private void TBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            if (TBox.ActualHeight != BufferHeight)
            {
                AdaptThumbsToTBox();
                BufferHeight = TBox.ActualHeight;
            }

        }
        private void WritingRecoTool_Clicked(object sender, RoutedEventArgs e)
        {
            if (WritingRecoClicked != null)
                WritingRecoClicked(this, null);
        }
        public override void DeActivate()
        {
            // Any open toolbox is closed before the base deactivation.
            if (TextToolBox != null)
                TextToolBox.Close();
            base.DeActivate();
        }

        /// <summary>
        /// Every mouse-up raises CloseSubMenuEvent, even on the toolbox; only ups elsewhere go on
        /// to HandleUp, with id 0 for the mouse.
        /// </summary>
        private void TextLayer_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (CloseSubMenuEvent != null)
                CloseSubMenuEvent(this, null);

            bool isInteraction = e.Source is TextEditingToolbox;
            if (isInteraction)
                return;

            HandleUp(0, e.GetPosition(this), isInteraction);
        }

        /// <summary>
        /// Measures TBox with unbounded space so DesiredSize follows its content, and falls back to
        /// that height when Height is 0 or unset.
        /// </summary>
        private void AdaptThumbsToTBox()
        {
            TBox.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));

            double height = TBox.Height;

            if (height == 0 || double.IsNaN(height))
                height = TBox.DesiredSize.Height;


            double angle = GeometryHelper.GetAngleFrom(TBox);
        }

        /// <summary>
        /// Same steps as TextEdit_Done, and it also detaches itself; removing a new delegate for
        /// the same method on this instance works because delegates compare by target and method.
        /// </summary>
        private void TextToolBox_Closed(object sender, EventArgs e)
        {
                CopyDocument(TextToolBox.richTextBox, TBox);
                TBox.Height = TextToolBox.richTextBox.ExtentHeight;
                TBox.Width = TextToolBox.richTextBox.ExtentWidth;
                TextToolBox.Closed -= new EventHandler(TextToolBox_Closed);
                FinishTexting();
            
        }

        /// <summary>
        /// Turns TBox's document into a new TextBlock on the canvas and resets TBox; when the
        /// document has no blocks it only removes and resets TBox.
        /// </summary>
        public void FinishTexting()
        {
            if (TBox != null)
            {
                Children.Remove(TBox);

                if (TBox.Document.Blocks.Count > 0)
                {
                    // The TextBlock is placed at TBox's origin plus the same rotated, scaled
                    // padding offset HandleUp subtracted, so the text stays where it was edited.
                    Point position = TBox.RenderTransform.Transform(new Point(0, 0));
                    Vector scale = GeometryHelper.GetScaleFrom(TBox);
                    double tangle = GeometryHelper.GetAngleFrom(TBox);

                    Point correction = GeometryHelper.RotateVector(tangle, new Vector((7 + TBox.Padding.Left) * scale.X, (2 + TBox.Padding.Top) * scale.Y));

                    position = new Point(position.X + correction.X, position.Y + correction.Y);

                    TextBlock tBlock = new TextBlock();
                    tBlock.LineStackingStrategy = LineStackingStrategy.BlockLineHeight;
                    tBlock.TextWrapping = TextWrapping.Wrap;
                    // Only an edited block's tag and page value are carried over; new text has
                    // neither.
                    if (!String.IsNullOrEmpty(ElementTag))
                    {
                        tBlock.Tag = ElementTag;
                        UIElementProperties.SetPageProperty(tBlock, PageId);
                    }
                    TransformHelper.Transform(tBlock, position.X, position.Y);


                    try
                    {
                        if (tBlock != null)
                        {
                            // Only Paragraph blocks are copied; other block types are skipped.
                            for (Block block = TBox.Document.Blocks.FirstBlock; block != null; block = block.NextBlock)
                            {
                                Paragraph para = block as Paragraph;
                                if (para != null)
                                {
                                    // end every paragraph but the last one with a line break
                                    if (TBox.Document.Blocks.Count > 1 && block != TBox.Document.Blocks.LastBlock)
                                    {
                                        // The newline run is added unless the paragraph already
                                        // ends with a Run whose text ends in Environment.NewLine,
                                        // so no extra blank line appears.
                                        if (para.Inlines.Count == 0 || !(para.Inlines.LastInline is Run) || !(para.Inlines.LastInline as Run).Text.EndsWith(Environment.NewLine))
                                        {
                                            para.Inlines.Add(new Run(Environment.NewLine));
                                        } 
                                    }

                                    Inline[] inlines = new Inline[para.Inlines.Count];
                                    para.Inlines.CopyTo(inlines, 0);

                                    // The block has one set of font properties, so each inline
                                    // overwrites them and the last inline of the last paragraph
                                    // decides size, color, style and weight; decorations
                                    // accumulate across all inlines.
                                    foreach (Inline line in inlines)
                                    {
                                        tBlock.FontSize = line.FontSize;
                                        tBlock.Foreground = line.Foreground;
                                        tBlock.FontStyle = line.FontStyle;
                                        tBlock.FontWeight = line.FontWeight;

                                        foreach (System.Windows.TextDecoration item in line.TextDecorations)
                                        {
                                            if (item.Location == System.Windows.TextDecorationLocation.Underline)
                                                tBlock.TextDecorations.Add(System.Windows.TextDecorations.Underline);
                                            else if (item.Location == System.Windows.TextDecorationLocation.Strikethrough)
                                                tBlock.TextDecorations.Add(System.Windows.TextDecorations.Strikethrough);
                                        }
                                    }

                                    // The inlines themselves are added, so their per-run
                                    // formatting is kept inside the block.
                                    tBlock.Inlines.AddRange(inlines);
                                }
                            }

                            // Example: a last font size of 16 gives a line height of 24.
                            tBlock.LineHeight = tBlock.FontSize * 1.5;

                            tBlock.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
                            
                            // Width is capped at 30% of StaticHelper.ScreenWidth before
                            // conversion. Example: with a screen width of 1920 the cap is 576, so
                            // a block measuring 800 wide is set from 576.
                            double maxw = StaticHelper.ScreenWidth * 0.3;
                            double newWidth = DispUtil.DevicePixelsToDisplayPixelsText(tBlock.DesiredSize.Width > maxw ? maxw : tBlock.DesiredSize.Width);

                            tBlock.Width = newWidth;
                            tBlock.Arrange(new Rect(0, 0, tBlock.Width, tBlock.Width));
                            // Height is the measured content height truncated to a whole number.
                            tBlock.Height = (int)tBlock.DesiredSize.Height;

                            LastEdited = tBlock;
                            // Nothing is dropped when the block has no text, and TextModified is
                            // raised only for an edited block.
                            if (!String.IsNullOrEmpty(tBlock.Text)) {

                                OnDropped(this, new DropLayerEventArgs(tBlock));

                                if (!String.IsNullOrEmpty(ElementTag))
                                    TextModified(this, tBlock);
                            }
                             
                        }
                    }
                    catch (Exception e) {
                        // Any failure while building the block is logged at debug level and
                        // reported to the user in a message box; TBox is still reset afterwards.
                        log.Debug(e.Message);
                        log.Debug(e.StackTrace);
                        System.Windows.MessageBox.Show("Please input plain text.", "Invalid Input", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    // The transform is cleared so the next HandleUp starts positioning from the
                    // origin.
                    TBox.RenderTransform = Transform.Identity;
                    
                }

                // Runs whether or not text was produced.
                ResetTextBox();
            }
        }

        /// <summary>
        /// Clears TBox's document and restores auto size with 30 by 10 minimums and the default
        /// border, colors, font weight, style and alignment.
        /// </summary>
        private void ResetTextBox()
        {
            if (TBox != null)
            {
                TBox.Document.Blocks.Clear();
                TBox.MinWidth = 30;
                TBox.Width = double.NaN;
                TBox.MinHeight = 10;
                TBox.Height = double.NaN;
                TBox.BorderBrush = Brushes.Gray;
                TBox.Foreground = Brushes.Black;
                TBox.FontWeight = FontWeights.Normal;
                TBox.FontStyle = FontStyles.Normal;
                TBox.VerticalAlignment = VerticalAlignment.Top;
                TBox.HorizontalAlignment = HorizontalAlignment.Left;
                TBox.Background = Brushes.Transparent;
            }
        }
    }
}
