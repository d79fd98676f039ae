/*
 * Provides copy, cut, paste and paste-text for whatever item the attached INCanvas reports as
 * selected. The SelectionCanvas setter subscribes to the canvas's selection events, which keep
 * SelectedItem current and switch Copy and Cut on or off. CopyCut_Click stores a copy of the
 * selected item in CopiedItems and enables Paste; a cut also removes the item and raises
 * ItemDeleted. Paste hands CopiedItems to ItemsCopied listeners and then copies again. Paste-text
 * turns clipboard text into a centred TextBlock raised through PasteDropped.
 */
using TELVAREN.QUATELOR.ScratchPad.Composition;
using TELVAREN.QUATELOR.ScratchPad.Composition.EventArguments;
using TELVAREN.QUATELOR.ScratchPad.Helpers;
using TELVAREN.QUATELOR.ScratchPad.Widgets.Menu.EventArguments;
using TELVAREN.WPF.Controls.Buttons;
using TELVAREN.WPF.Controls.Composition;
using TELVAREN.WPF.Controls.DropLayer;
using TELVAREN.WPF.Controls.Helpers;
using TELVAREN.WPF.Controls.IO;
using TELVAREN.WPF.Controls.Player;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace TELVAREN.QUATELOR.ScratchPad.Toolbars.Picker
{
    /// <summary>
    /// Interaction logic for SelectionPicker.xaml
    /// </summary>
    public partial class SelectionPicker : AnimationPicker       
    {
        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(SelectionPicker));

        public event ItemsCopiedEventHandler ItemsCopied;
        public event ItemDeletedEventHandler ItemDeleted;
        public event DropLayerEventHandler PasteDropped;

        /// <summary>
        /// Set only by CopyCut_Click and reset to null when a copy fails; paste does nothing while
        /// it is null or empty.
        /// </summary>
        private IList<FrameworkElement> CopiedItems = null;
        private FrameworkElement SelectedItem = null;

        #region Dependency Properties 

        private INCanvas _SelectionCanvas;
        public INCanvas SelectionCanvas
        {
            get
            {
                return this._SelectionCanvas;
            }
            set
            {
                // Handlers are detached from the previous canvas first, so reassigning the same
                // canvas does not subscribe twice. The new value must not be null, since its
                // events are subscribed to unconditionally.
                if (this._SelectionCanvas != null)
                {
                    this._SelectionCanvas.ItemSelected -= new ItemSelectedEventHandler(_SelectionCanvas_ItemSelected);
                    this._SelectionCanvas.ItemDeselected -= new EventHandler(_SelectionCanvas_ItemDeselected);
                }

                this._SelectionCanvas = value;
                this._SelectionCanvas.ItemSelected += new ItemSelectedEventHandler(_SelectionCanvas_ItemSelected);
                this._SelectionCanvas.ItemDeselected += new EventHandler(_SelectionCanvas_ItemDeselected);
            }
        }

        #endregion Dependency Properties 


        #region Constructor

        public SelectionPicker()
        {
            this.InitializeComponent();
        }

        #endregion Constructor 

        #region Events

        #region Selection Canvas Events 

        private void _SelectionCanvas_ItemDeselected(object sender, System.EventArgs e)
        {
            this.SelectedItem = null;
            this.CopyBtn.IsEnabled = false;
            this.CutBtn.IsEnabled = false;
        }

        private void _SelectionCanvas_ItemSelected(object sender, ItemSelectedEventArgs args)
        {
            this.SelectedItem = args.SelectedItem;
            if (this.SelectedItem != null)
            {                
                // A group whose subtree holds any ClosableVideo returns early, leaving Cut and
                // Copy unchanged on this path; SelectedItem is still updated.
                if (this.SelectedItem is GroupCanvas)
                {
                    var allChildren = GroupCanvas.GetAllTreeChildren(this.SelectedItem as GroupCanvas);
                    foreach (var item in allChildren)
                    {
                        if (item is ClosableVideo)
                        {
                            return;
                        }
                    }
                }
                    this.CutBtn.IsEnabled = true;
                    this.CopyBtn.IsEnabled = true;
            }  

        }

        #endregion Selection Canvas Events 

        private void CopyCut_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.SelectedItem != null)
                {
                    try
                    {
                        // Only a group is also put on the system clipboard as a bitmap; a failure
                        // there is logged and the internal copy still goes ahead.
                        if (this.SelectedItem is GroupCanvas)
                        {
                            Clipboard.SetImage(UIConverter.ConvertToBitmapSource(this.SelectedItem));
                        }
                    }
                    catch (Exception ex)
                    {
                        log.Debug(ex.Message + "\n" + ex.StackTrace);
                    }
                    this.CopiedItems = CopyHelper.Copy(this.SelectedItem);
                    this.PasteBtn.IsEnabled = true;
                    // Copy and Cut share this handler, told apart by sender; a cut removes the
                    // item only after it has been copied.
                    if (sender == this.CutBtn)
                    {
                        this.SelectionCanvas.Remove(this.SelectedItem, false);
                        if (this.ItemDeleted != null)
                        {
                            this.ItemDeleted(this, new ItemDeletedEventArgs(this.SelectedItem, (Panel)this.SelectionCanvas.ItemCanvas));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure in copying or cutting discards CopiedItems, so a later paste does
                // nothing even if Paste stays enabled.
                log.Debug(ex.Message);
                log.Debug(ex.StackTrace);
                this.CopiedItems = null;
            }
        }

        private void PasteBtn_Click(object sender, RoutedEventArgs e)
        {
            if (this.CopiedItems != null && this.CopiedItems.Count > 0)
            {
                if (this.ItemsCopied != null)
                {
                    this.ItemsCopied(this, new ItemsCopiedEventArgs(this.CopiedItems));
                }
                // CopyBtn as sender forces the copy branch. It copies the current SelectedItem
                // into CopiedItems again; with no selection, the list just passed to listeners
                // stays stored and would be raised again on the next paste.
                this.CopyCut_Click(this.CopyBtn, null);// To create copy of items pasted before
            }
        }

        private void PasteTextBtn_Click(object sender, RoutedEventArgs e)
        {
            string txt = Clipboard.GetText();
            if (!string.IsNullOrEmpty(txt))
            {
                TextBlock textBlock = new TextBlock();
                textBlock.LineStackingStrategy = LineStackingStrategy.BlockLineHeight;
                textBlock.LineHeight = 16;
                textBlock.Text = txt;
                textBlock.FontSize = 16;
                // FindResource throws if no resource with this key is found.
                textBlock.FontFamily = Application.Current.FindResource("Poppins") as FontFamily;
                textBlock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                // Width is capped at 70% of the screen width, e.g. 1344 on a 1920-wide screen;
                // narrower text keeps its natural width, so wrapping only matters once the cap is
                // applied.
                double maxWidth = (StaticHelper.ScreenWidth * 0.7);
                if (textBlock.DesiredSize.Width > maxWidth)
                {
                    textBlock.Width = maxWidth;
                }
                textBlock.TextWrapping = TextWrapping.Wrap;
                TransformHelper.TransformToCenter(textBlock, new Size(StaticHelper.ScreenWidth, StaticHelper.ScreenHeight));
                if (this.PasteDropped != null)
                {
                    this.PasteDropped(this, new DropLayerEventArgs(textBlock));
                }
            }
        }
        #endregion Events
    }
}
