/*
 * Routes events from the main toolbar, the extras and EyeSIGHT toolbars, the background bar and
 * the item canvas to handlers that pick which input layer is active, restyle selected items, and
 * record undo commands through MainWindow.AddDone. Canvas add, remove and transform events are
 * also turned into JSON and sent with Main.BroadcastObject, but only when the user is logged in
 * and the board is not local. Nearly all state is read through MainWindow each time it is used.
 * SelectedItem and LineStyleBuffer are shared between the selection, colour and line-style
 * handlers. Most tool handlers call DeActivateAllLayers before turning on one tool.
 */
using TELVAREN.QUATELOR.ScratchPad.Composition;
using TELVAREN.QUATELOR.ScratchPad.Composition.EventArguments;
using TELVAREN.QUATELOR.ScratchPad.DropLayer;
using TELVAREN.QUATELOR.ScratchPad.Extensions;
using TELVAREN.QUATELOR.ScratchPad.Helpers;
using TELVAREN.QUATELOR.ScratchPad.Toolbars;
using TELVAREN.QUATELOR.ScratchPad.Toolbars.Handler;
using TELVAREN.QUATELOR.ScratchPad.Toolbars.Picker.EventArguments;
using TELVAREN.QUATELOR.ScratchPad.UndoRedo;
using TELVAREN.QUATELOR.ScratchPad.UndoRedo.Commands;
using TELVAREN.QUATELOR.ScratchPad.Widgets;
using TELVAREN.QUATELOR.ScratchPad.Widgets.Menu;
using TELVAREN.QUATELOR.ScratchPad.Widgets.Menu.EventArguments;
using TELVAREN.QUATELOR.ScratchPad.Widgets.Tools;
using TELVAREN.Utils.Recognition;
using TELVAREN.WPF.Controls;
using TELVAREN.WPF.Controls.Arrow;
using TELVAREN.WPF.Controls.Composition;
using TELVAREN.WPF.Controls.Dialogs;
using TELVAREN.WPF.Controls.DropLayer;
using TELVAREN.WPF.Controls.Helpers;
using TELVAREN.WPF.Controls.Images;
using TELVAREN.WPF.Controls.Interfaces;
using TELVAREN.WPF.Controls.JSONParser;
using TELVAREN.WPF.Controls.Player;
using log4net;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Path = System.Windows.Shapes.Path;
using Shape = System.Windows.Shapes.Shape;
using TextBlock = System.Windows.Controls.TextBlock;

namespace TELVAREN.QUATELOR.ScratchPad.EventManager
{
    /// <summary>
    /// Keeps little state of its own: the toolbars, the current selection, the shared line-style
    /// buffer, an arrow flag and a paste buffer. Every layer, handler and history it touches
    /// belongs to MainWindow.
    /// </summary>
    public class ToolbarManager
    {
        /// <summary>
        /// Used only when building or sending a transform message fails; the error is logged at
        /// debug level and not rethrown.
        /// </summary>
        protected static readonly ILog log = LogManager.GetLogger(typeof(ToolbarManager));

        /// <summary>
        /// The main toolbar. Most events are subscribed on it, and TriggerSelectButton and
        /// TriggerDrawButton call back into it to change its visible state.
        /// </summary>
        private KToolbar KTools;
        private KExtrasToolbar KExtraTools;
        private KEyeSIGHTToolbar KEyeSIGHTTools;
        /// <summary>
        /// Must be set before any of the forwarding properties below are read, because each of them
        /// goes through Main.
        /// </summary>
        private MainWindow Main;
        /// <summary>
        /// Current stroke settings (colour, thickness, tip, highlighter flag).
        /// Tools_LineStyleSelected and Tools_BrushSelected write to it and shape activation reads
        /// it. This class never creates the instance; it comes in through the setter.
        /// </summary>
        public LineStyleSelectedEventArgs LineStyleBuffer { get; set; }

        /// <summary>
        /// Supplies LastSetBackgroundType, which is copied onto the page whenever a brush is
        /// chosen.
        /// </summary>
        private KBackgroundBar KBackgroundBar;

        /// <summary>
        /// Raised first in Tools_FunctionSelected, before the chosen tool is placed.
        /// </summary>
        public event System.EventHandler CloseSubMenuEvent;

        /// <summary>
        /// Raised with the index of the new page after a paste created that page.
        /// </summary>
        public event System.EventHandler<int> UpdateThumbEvent;

        /// <summary>
        /// Set by Tools_ArrowSelected and cleared by DeActivateAllLayers. This class does not read
        /// it anywhere else.
        /// </summary>
        bool IsArrowHandling = false;

        /// <summary>
        /// Follows the canvas selection through ItemSelected and ItemDeselected. Brush and
        /// line-style changes use it when nothing is lassoed.
        /// </summary>
        public FrameworkElement SelectedItem { get; set; }

        /// <summary>
        /// These forwarding properties read MainWindow on every access, so if MainWindow replaces a
        /// layer, the new one is used here without resubscribing.
        /// </summary>
        public LassoSelectionDecorator LassoSelector { get { return Main.LassoSelector; } }

        private INCanvas QUATELORCanvas { get { return this.Main.QUATELORCanvas; } }

        private InkLayer InkOverlay { get { return this.Main.InkOverlay; } }

        private StampLayer StampOverlay { get { return Main.StampOverlay; } }

        private BucketHandler FillBucket { get { return this.Main.FillBucket; } }

        /// <summary>
        /// Undo history for each page panel. The conference logger takes the entry for the current
        /// ItemCanvas.
        /// </summary>
        public IDictionary<Panel, AbstractHistoryWorker> History { get { return Main.History; } }

        public EraseHandler Eraser { get { return this.Main.Eraser; } }

        public InkRecognitionLayer InkReco { get { return Main.InkReco; } }

        public ShapeLayer ShapeOverlay { get { return Main.ShapeOverlay; } }

        public TextLayer TextOverlay { get { return this.Main.TextOverlay; } }

        public Panel ViewGrid { get { return Main.ViewGrid; } }

        /// <summary>
        /// Paste buffer. ItemsCopied clears it, ManageGroup fills it, and ItemsCopied then adds its
        /// contents to the canvas.
        /// </summary>
        List<FrameworkElement> elementsToBeAdded = new List<FrameworkElement>();

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="main"></param>
        /// <param name="tools"></param>
        /// <param name="eyeSIGHTTools"></param>
        /// <param name="extrasToolbar"></param>
        /// <param name="backgroundBar"></param>
        public ToolbarManager(MainWindow main, KToolbar tools, KEyeSIGHTToolbar eyeSIGHTTools, KExtrasToolbar extrasToolbar, KBackgroundBar backgroundBar)
        {
            #region KToolbar part

            this.KTools = tools;
            // Main is assigned here, before the canvas subscriptions at the end, because
            // QUATELORCanvas reads through Main.
            this.Main = main;
            this.KBackgroundBar = backgroundBar;
            KTools.RootWindow = this.Main;

            // All three toolbars send object drops to Item_Dropped, which adds the element to the
            // canvas.
            KTools.ObjectDropped += Item_Dropped;
            KTools.PenBtnClicked += Tools_PenBtnClicked;
            KTools.BrushBtnClicked += Tools_BrushBtnClicked;
            KTools.HighlightBtnClicked += Tools_HighlightBtnClicked;
            KTools.SelectBtnClicked += Tools_SelectBtnClicked;
            KTools.FunctionSelected += Tools_FunctionSelected;
            // Pen, brush and highlighter share one colour handler and one thickness handler. The
            // three pen kinds differ only in the event arguments and the buffer state that come
            // with them.
            KTools.PenColorSelected += Tools_BrushSelected;
            KTools.PenThicknessSelected += Tools_LineStyleSelected;
            KTools.BrushColorSelected += Tools_BrushSelected;
            KTools.BrushThicknessSelected += Tools_LineStyleSelected;
            KTools.HighlightColorSelected += Tools_BrushSelected;
            KTools.HighlightThicknessSelected += Tools_LineStyleSelected;
            // Selecting an eraser calls DeActivateAllLayers, so any drawing or selection mode
            // stops.
            KTools.PointEraserSelected += Tools_PointEraserSelected;
            KTools.StrokeEraserSelected += Tools_StrokeEraserSelected;
            KTools.EraseAllClicked += Tools_EraseAllClicked;
            KTools.PathRendered += KTools_PathRendered;
            // Extra toolbar

            KExtraTools = extrasToolbar;
            KExtraTools.RootWindow = this.Main;
            KExtraTools.ObjectDropped += Item_Dropped;
            KExtraTools.FunctionSelected += Tools_FunctionSelected;
            // Web widget and image drops go through Screenshot_Dropped, which switches to the
            // select tool before adding the element.
            KExtraTools.WebWidgetDropped += Screenshot_Dropped;
            KExtraTools.EyeSIGHTImageDropped += Screenshot_Dropped;

            // EyeSIGHT Toolbar

            KEyeSIGHTTools = eyeSIGHTTools;
            KEyeSIGHTTools.RootWindow = this.Main;
            KEyeSIGHTTools.ObjectDropped += Item_Dropped;
            KEyeSIGHTTools.FunctionSelected += Tools_FunctionSelected;
            KEyeSIGHTTools.EyeSIGHTImageDropped += Screenshot_Dropped;

            //Background bar
            KBackgroundBar.FillBucketBtnClicked += Tools_FillBucketBtnClicked;
            KBackgroundBar.FillBucketBtnUnchecked += Tools_FillBucketBtnUnchecked;
            // Background choices use the same brush handler. A brush that is not a SolidColorBrush
            // ends up as the page background in SetBrush.
            KBackgroundBar.BackgroundSelected += Tools_BrushSelected;
            KTools.WritingRecognitionClicked += Tools_WritingRecognitionClicked;
            KTools.TextToolSelected += Tools_TextToolSelected;
            KTools.PathRefDropped += Tools_RefDropped;
            KTools.ShapeSelected += Tools_ShapeSelected;
            KTools.ShapeRecognitionClicked += Tools_ShapeRecognitionClicked;
            KTools.ArrowSelected += Tools_ArrowSelected;
            // Screenshots are passed straight to MainWindow and do not go through this class.
            KTools.ScreenShotDropped += Main.BottomMenu_ScreenShotDropped;
            KTools.FileImportSelected += Tools_FileImportSelected;

            // These canvas events drive undo recording and broadcasting: additions, removals and
            // finished transforms are recorded, and live transforms only redraw.
            QUATELORCanvas.ItemSelected += QUATELORCanvas_ItemSelected;
            QUATELORCanvas.ItemDeselected += QUATELORCanvas_ItemDeselected;
            QUATELORCanvas.ItemTransformCompleted += QUATELORCanvas_ItemTransformCompleted;
            QUATELORCanvas.ItemAdded += QUATELORCanvas_ItemAdded;
            QUATELORCanvas.ItemRemoved += QUATELORCanvas_ItemRemoved;
            QUATELORCanvas.ItemTransformed += QUATELORCanvas_ItemTransformed;
            #endregion
        }

        /// <summary>
        /// The select tool is triggered first so the dropped element can be handled as a selectable
        /// item right away.
        /// </summary>
        private void Screenshot_Dropped(object sender, DropLayerEventArgs args)
        {
            TriggerSelectButton();
            Item_Dropped(sender, args);
        }

        /// <summary>
        /// Arrow paths are broadcast from here once rendering has finished. The rendered element's
        /// parent group is passed on to the same checks that other additions go through.
        /// </summary>
        private void KTools_PathRendered(object sender, FrameworkElement e)
        {
            GroupCanvas item = e.Parent as GroupCanvas;
            ValidateBroadcastElement(item);
        }

        private void Tools_FileImportSelected(object sender, System.EventArgs args)
        {
            
        }

        public ToolbarManager(MainWindow main, Toolbar tools)
        {
        }

        #region Ribbon/Toolbar handlers

        /// <summary>
        /// Hosts the conference dialog inside an EmptyDialog2 added to ViewGrid. The dialog's
        /// ConferenceStarted event starts the session.
        /// </summary>
        private void Tools_ConferenceClicked(object sender, EventArgs e)
        {
            ConferenceDialog conDialog = new ConferenceDialog();
            conDialog.ConferenceStarted += conDialog_ConferenceStarted;

            EmptyDialog2 diag = new EmptyDialog2();
            diag.SetMainAreaChild(conDialog);
            this.ViewGrid.Children.Add(diag);
        }

        private void conDialog_ConferenceStarted(object sender, EventArgs e)
        {
            // Opens a client with the session and user IDs from the dialog that raised the event.
            ConferenceClient.ISendReceive con = new ConferenceClient.ConClient(((ConferenceDialog)sender).SessionID, 1986, ((ConferenceDialog)sender).UserID.ToString());

            // Links the current page's history and item canvas to the connection.
            var logger = new HistoryLogger(this.History[QUATELORCanvas.ItemCanvas], this.QUATELORCanvas.ItemCanvas, con);
        }

        /// <summary>
        /// The sender is the removed element. The RemoveCommand holds it as a UIElement, which is
        /// null when the sender is not one. The removal is broadcast only when GetRemoveJSON
        /// produces a message.
        /// </summary>
        public void QUATELORCanvas_ItemRemoved(object sender, EventArgs e)
        {
            this.AddDone(new RemoveCommand(this.QUATELORCanvas.ItemCanvas, sender as UIElement));

            if(sender != null)
            {
                JObject removeJSON = ElementConverter.GetRemoveJSON(sender as GroupCanvas);
                
                if(removeJSON != null)
                {
                    this.Main.BroadcastObject(removeJSON, null, false);
                }                
            }
        }

        /// <summary>
        /// Post-smoothing is turned on only after pre-smoothing is turned off, so the ink layer
        /// never has both modes on.
        /// </summary>
        private void Tools_PostSmoothingSelected(object sender, EventArgs e)
        {
            this.InkOverlay.IsPreSmoothingEnabled = false;
            this.InkOverlay.IsPostSmoothingEnabled = true;
        }

        /// <summary>
        /// The reverse of the handler above: post-smoothing off, then pre-smoothing on.
        /// </summary>
        private void Tools_PreSmoothingSelected(object sender, EventArgs e)
        {
            this.InkOverlay.IsPostSmoothingEnabled = false;
            this.InkOverlay.IsPreSmoothingEnabled = true;
        }

        /// <summary>
        /// During a live transform only the visuals are refreshed. Undo and broadcasting wait for
        /// ItemTransformCompleted.
        /// </summary>
        private void QUATELORCanvas_ItemTransformed(object sender, ItemTransformedEventArgs args)
        {
            this.InvalidateItems(args.TransformedItem);
        }

        private void QUATELORCanvas_ItemAdded(object sender, ItemAddedEventArgs args)
        {
            // Additions that undo itself replays are flagged not undoable, so they are not
            // recorded a second time.
            if (args.IsUndoable)
            {
                this.AddDone(new AddCommand(args.AddedItem, this.QUATELORCanvas.ItemCanvas));
            }

            // Only GroupCanvas wrappers are considered for broadcasting, because the broadcast
            // code reads the wrapper's first child.
            if(args.AddedItem != null && args.AddedItem is GroupCanvas)
            {
                Console.WriteLine("QUATELORCanvas_ItemAdded tag:" + GroupCanvas.GetElementID(args.AddedItem as GroupCanvas));

                ValidateBroadcastElement(args.AddedItem as GroupCanvas);
            }            
        }

        /// <summary>
        /// Decides whether and when a newly added group is broadcast. Nothing is sent when logged
        /// out or on a local board. Unrendered arrows and other unrendered elements are skipped,
        /// and the arrow case is picked up again in KTools_PathRendered. An image that is not yet
        /// rendered is sent from its render event. Office images are not sent from here. Everything
        /// else goes straight to BroadcastElement.
        /// </summary>
        private void ValidateBroadcastElement(GroupCanvas groupCanvas)
        {
            if(!this.Main.LoggedIn || this.Main.IsLocalBoard)
            {
                return;
            }

            // The first child of the wrapper is treated as the content element.
            var element = groupCanvas.Get(0);

            //If the element is an Arrow...
            if (element is ArrowPolyline && !((ArrowPolyline)(element as ArrowPolyline)).IsArrowRendered || !element.GetIsElementRendered())
            {
                //Don't do anything - the arrow path will get broadcast when rendered
                return;
            }
            //If the element is a NRectImage...
            else if (element is NRectImage)
            {
                NRectImage img = element as NRectImage;

                //If it hasn't been rendered...
                if (!img.IsImageRendered)
                {
                    //Subscribe to the rendered event and broadcast
                    img.ImageRenderedEvent += (s, ev) => {

                        // The parent is read when the event fires, so the group the image sits in
                        // at that moment is the one that gets broadcast.
                        var parent = element.Parent as GroupCanvas;

                        BroadcastElement(parent);
                    };

                    return;
                }
                //If this is an office image...
                else if(img.IsOfficeImage)
                {
                    // An Office image returns without a broadcast. A rendered image that is not an
                    // Office image falls through to the default broadcast.
                    return;
                }                
            }

            //Default
            this.BroadcastElement(groupCanvas);
        }

        /// <summary>
        /// Sends the first child of the group only when it is flagged local, which AddStroke does
        /// for the strokes it creates. The third argument is true for web images (non-cloud
        /// NRectImage), ellipse and free-form images, videos, and Office and PDF viewers.
        /// </summary>
        private void BroadcastElement(GroupCanvas groupCanvas)
        {
            var element = groupCanvas.Get(0);

            if (element != null && element.GetIsLocalElement())
            {
                System.Console.WriteLine("QUATELORCanvas_ItemAdded local true");
                JObject obj = ElementConverter.GetJSON(groupCanvas, 0);

                if(obj != null)
                {
                    //Web images, ellipse/free form images, videos and documents are flagged
                    this.Main.BroadcastObject(obj, element, (element is NRectImage && !((NRectImage) element).IsCloudImage) || element is NEllipseImage || element is NFreeFormImage || element is NVideo || element is OfficeViewer || element is PDFViewer);
                }  
            }
        }

        /// <summary>
        /// Handler for ItemTransformCompleted.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void QUATELORCanvas_ItemTransformCompleted(object sender, ItemTransformedEventArgs args)
        {
            // When several items were transformed together, one AltTransformCommand per item is
            // bundled into one CommandList, so a single undo reverts them all.
            if (args.MultiTransformList != null && args.MultiTransformList.Count > 0)
            {
                CommandList list = new CommandList();
                foreach (TransformBeforeAfter t in args.MultiTransformList)
                {
                    list.Add(new AltTransformCommand(t));
                }

                this.AddDone(list);
            }
            // Moving the toolbar, resource library or main menu is neither recorded nor broadcast.
            if (args.TransformedItem != null && !(args.TransformedItem is Toolbar) && !(args.TransformedItem is ResourceLibrary) && !(args.TransformedItem is MainMenu))
            {
                this.HandleTransform(args);
            }
        }

        /// <summary>
        /// Broadcasts the transformation to the server for other VBs to use
        /// </summary>
        /// <param name="args"></param>
        private void TransformationtoServer(ItemTransformedEventArgs args)
        {
            // Sorts the gesture by its delta. No rotation with a scale of exactly (1,1) is a move.
            // Any rotation is a rotate, even with scaling. Anything else is a scale. For example,
            // Rotation 0 with Scale (1.2, 1.2) is sent as "scale", and Rotation 15 with Scale
            // (1.2, 1.2) is sent as "rotate".
            ManipulationDelta delta = args.Delta;
            ManipulationElements e2 = null;
            try
            {
                if (delta.Rotation == 0 && delta.Scale.X == 1 && delta.Scale.Y == 1)
                {
                    e2 = PrepareTransformationElement(args, "move");
                }
                else if (delta.Rotation != 0)
                {
                    e2 = PrepareTransformationElement(args, "rotate");
                }
                else
                {
                    e2 = PrepareTransformationElement(args, "scale");
                }

                // A null result means there is nothing to send: the item is not a group, or it is
                // media that non-move gestures skip.
                if (e2 != null)
                {
                    JObject e1 = JObject.FromObject(e2);

                    if(e1 != null)
                    {
                        this.Main.BroadcastObject(e1, null, false);
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure while building or sending the message is logged and swallowed. The
                // undo entry recorded earlier in HandleTransform stays in place.
                log.Debug("ToolbarManager::TransformationtoServer:An error occured while processing transformations");
                log.Debug(e.Message);
                log.Debug(e.StackTrace);
            }
        }

        /// <summary>
        /// Builds a "manipulation" message with parallel arrays of ids, angles, scales and
        /// device-pixel positions, indexed by child. There are three layouts: an outer group with
        /// several children, one child that is itself a group of several elements, or a single
        /// element. Rotate and scale also write the new angle or scale back onto the elements, so
        /// later move messages report those values.
        /// </summary>
        private ManipulationElements PrepareTransformationElement(ItemTransformedEventArgs args, string mType)
        {
            var x = args.TransformedItem as GroupCanvas;

            if(x == null)
            {
                return null;
            }

            var element = x.Get(0);
        
            // For rotate and scale only, a nested group whose first element is a video, YouTube or
            // HTTPS video, PDF or Office viewer produces no message.
            if (!mType.Equals("move")) //multi finger touch
            {
                if (element is GroupCanvas)
                { // if group
                    element = (element as GroupCanvas).Get(0) as FrameworkElement; //get sketch, if any.

                    if (element != null)
                    {
                        if (element is NVideo || element is YoutubeVideo || element is HttpsVideo || element is PDFViewer || element is OfficeViewer)
                        {
                            return null;
                        }
                    }
                }
            }

            // The arrays are sized to the outer group's children. The nested-group branch below
            // returns its own message and does not use them.
            int count = ((Panel)x).Children.Count;

            var elementIds = new string[count];
            var elementAngles = new double[count];
            var elementScales = new Scale[count];
            var elementBounds = new ElementBounds[count];            
            ManipulationElements thisE = new ManipulationElements();
            thisE.Type = "manipulation";
            // Holds the tuple returned by DispUtil.DisplayPixelsToDevicePixels. Item1 and Item2
            // become the X and Y bounds.
            dynamic absoluteValue = null;
            if (count > 1)
            {
                if (mType == "move")
                {
                    // Move: for each child, the id comes from its Tag. Angle and scale come from
                    // the child's first element when the child is a group, or from the child
                    // itself otherwise. The position comes from the child group's BasePosition, or
                    // from the outer group's position when the child is not a group.
                    for (int i = 0; i < ((GroupCanvas)x).Children.Count; i++)
                    { //adjusting position for each enclosed sketch or web object
                        elementIds[i] = ((GroupCanvas)x).Get(i).Tag.ToString();
                        FrameworkElement movedElement = ((GroupCanvas)x).Get(i) is GroupCanvas ? ((GroupCanvas)((GroupCanvas)x).Get(i)).Get(0) : ((GroupCanvas)x).Get(i);
                        elementAngles[i] = movedElement.BaseAngle();
                        elementScales[i] = new Scale()
                        { X = movedElement.BaseScaleX(), Y = movedElement.BaseScaleY() };
                        if (((GroupCanvas)x).Get(i) is GroupCanvas)
                        {
                            absoluteValue = DispUtil.DisplayPixelsToDevicePixels(((GroupCanvas)((GroupCanvas)x).Get(i)).BasePosition.X, ((GroupCanvas)((GroupCanvas)x).Get(i)).BasePosition.Y);
                        }
                        else if (((GroupCanvas)x).Get(i) != null)
                        {
                            absoluteValue = DispUtil.DisplayPixelsToDevicePixels(x.BasePosition.X, x.BasePosition.Y);
                        }
                        elementBounds[i] = new ElementBounds()
                        { X = absoluteValue.Item1, Y = absoluteValue.Item2 };
                    }
                }
                else if (mType == "rotate")
                {
                    // Rotate: every child gets the gesture's rotation as its angle, and that angle
                    // is stored on the child's first element. These casts expect each child to be
                    // a GroupCanvas; otherwise they throw, and TransformationtoServer catches the
                    // exception.
                    for (int i = 0; i < ((GroupCanvas)x).Children.Count; i++)
                    { //adjusting position for each enclosed sketch or web object
                        elementIds[i] = ((GroupCanvas)x).Get(i).Tag.ToString();
                        elementAngles[i] = ((ManipulationDelta)args.Delta).Rotation;
                        ((GroupCanvas)((GroupCanvas)x).Get(i)).Get(0).SetBaseAngle((double)((ManipulationDelta)args.Delta).Rotation);
                        elementScales[i] = new Scale()
                        { X = ((GroupCanvas)((GroupCanvas)x).Get(i)).Get(0).BaseScaleX(), Y = ((GroupCanvas)((GroupCanvas)x).Get(i)).Get(0).BaseScaleY() };
                        if (((GroupCanvas)x).Get(i) is GroupCanvas)
                        {
                            absoluteValue = DispUtil.DisplayPixelsToDevicePixels(((GroupCanvas)((GroupCanvas)x).Get(i)).BasePosition.X, ((GroupCanvas)((GroupCanvas)x).Get(i)).BasePosition.Y);
                        }
                        else if (((GroupCanvas)x).Get(i) != null)
                        {
                            absoluteValue = DispUtil.DisplayPixelsToDevicePixels(x.BasePosition.X, x.BasePosition.Y);
                        }
                        elementBounds[i] = new ElementBounds()
                        { X = absoluteValue.Item1, Y = absoluteValue.Item2 };
                    }
                }
                else
                {
                    // Scale: each child's scale is recomputed by CalculateAbsoluteScale from its
                    // bounding rectangle, and the result is also stored as the base scale.
                    for (int i = 0; i < ((GroupCanvas)x).Children.Count; i++)
                    { //adjusting position for each enclosed sketch or web object
                        elementIds[i] = x.Get(i).Tag.ToString();

                        elementAngles[i] = ((GroupCanvas)((GroupCanvas)x).Get(i)).Get(0).BaseAngle();

                        Tuple<double, double> absoluteScale = CalculateAbsoluteScale(x.Get(i) as GroupCanvas);

                        elementScales[i] = new Scale()
                        { X = absoluteScale.Item1, Y = absoluteScale.Item2 };

                        if (((GroupCanvas)x).Get(i) is GroupCanvas)
                        {
                            absoluteValue = DispUtil.DisplayPixelsToDevicePixels(((GroupCanvas)((GroupCanvas)x).Get(i)).BasePosition.X, ((GroupCanvas)((GroupCanvas)x).Get(i)).BasePosition.Y);
                        }
                        else if (((GroupCanvas)x).Get(i) != null)
                        {
                            absoluteValue = DispUtil.DisplayPixelsToDevicePixels(x.BasePosition.X, x.BasePosition.Y);
                        }
                        elementBounds[i] = new ElementBounds()
                        { X = absoluteValue.Item1, Y = absoluteValue.Item2 };
                    }
                }
            }
            else if (((GroupCanvas)x).Get(0) is GroupCanvas && ((GroupCanvas)((GroupCanvas)x).Get(0)).Children.Count > 1) //new shapes - update to accomodate multiple children
            {
                ManipulationElements thisManipulation = new ManipulationElements();

                GroupCanvas thisElement = ((GroupCanvas)x).Get(0) as GroupCanvas;

                if (thisElement != null)
                {
                    thisManipulation.Type = "manipulation";
                    var ids = new string[((Panel)thisElement).Children.Count];
                    var angles = new double[((Panel)thisElement).Children.Count];
                    var scales = new Scale[((Panel)thisElement).Children.Count];
                    var bounds = new ElementBounds[((Panel)thisElement).Children.Count];
                    if (mType == "move")
                    {
                        for (int i = 0; i < ((Panel)thisElement).Children.Count; i++)
                        { //adjusting position for each enclosed sketch or web object
                            FrameworkElement searchElement = (FrameworkElement)thisElement.Get(i);
                            ids[i] = searchElement.Tag.ToString();
                            angles[i] = searchElement.BaseAngle();
                            scales[i] = new Scale()
                            { X = searchElement.BaseScaleX(), Y = searchElement.BaseScaleY() };
                            if (i == 0)
                            {
                                absoluteValue = DispUtil.DisplayPixelsToDevicePixels(thisElement.BasePosition.X, thisElement.BasePosition.Y);
                            }
                            else
                            {
                                var pos = GetElementPosition(searchElement);

                                absoluteValue = DispUtil.DisplayPixelsToDevicePixels(pos.X, pos.Y);
                            }
                            bounds[i] = new ElementBounds()
                            { X = absoluteValue.Item1, Y = absoluteValue.Item2 };
                        }
                    }
                    else if (mType == "rotate")
                    {
                        for (int i = 0; i < ((Panel)thisElement).Children.Count; i++)
                        { //adjusting position for each enclosed sketch or web object
                            FrameworkElement searchElement = (FrameworkElement)thisElement.Get(i);
                            ids[i] = searchElement.Tag.ToString();
                            // The gesture's rotation is written as the base angle of each element.
                            angles[i] = args.Delta.Rotation;
                            searchElement.SetBaseAngle((double)args.Delta.Rotation);
                            scales[i] = new Scale()
                            { X = searchElement.BaseScaleX(), Y = searchElement.BaseScaleY() };
                            if (i == 0)
                            {
                                absoluteValue = DispUtil.DisplayPixelsToDevicePixels(thisElement.BasePosition.X, thisElement.BasePosition.Y);
                            }
                            else
                            {
                                var pos = GetElementPosition(searchElement);

                                absoluteValue = DispUtil.DisplayPixelsToDevicePixels(pos.X, pos.Y);
                            }
                            bounds[i] = new ElementBounds()
                            { X = absoluteValue.Item1, Y = absoluteValue.Item2 };
                        }
                    }
                    else
                    {
                        for (int i = 0; i < ((Panel)thisElement).Children.Count; i++)
                        { //adjusting position for each enclosed sketch or web object
                            FrameworkElement searchElement = (FrameworkElement)thisElement.Get(i);
                            ids[i] = searchElement.Tag.ToString();
                            angles[i] = searchElement.BaseAngle();
                            // Every element gets the scale of the inner group as a whole, which is
                            // computed from that group's first child.
                            Tuple<double, double> absoluteScale = CalculateAbsoluteScale(thisElement);

                            scales[i] = new Scale()
                            { X = absoluteScale.Item1, Y = absoluteScale.Item2 };

                            if (i == 0)
                            {
                                absoluteValue = DispUtil.DisplayPixelsToDevicePixels(thisElement.BasePosition.X,thisElement.BasePosition.Y);
                            }
                            else
                            {
                                var pos = GetElementPosition(searchElement);

                                absoluteValue = DispUtil.DisplayPixelsToDevicePixels(pos.X, pos.Y);
                            }
                            bounds[i] = new ElementBounds()
                            { X = absoluteValue.Item1, Y = absoluteValue.Item2 };
                        }
                    }

                    thisManipulation.ElementIds = ids;
                    thisManipulation.ElementAngles = angles;
                    thisManipulation.ElementBounds = bounds;
                    thisManipulation.ElementScales = scales;
                }

                return thisManipulation;
            }
            else
            {
                // The single-element case. A missing Tag gives a null id rather than an exception.
                elementIds[0] = ((FrameworkElement) x.Get(0)).Tag?.ToString();


                // A direct element uses the outer group's position. A nested group uses its own
                // BasePosition.
                if (!(x.Get(0) is GroupCanvas))
                {
                    absoluteValue = DispUtil.DisplayPixelsToDevicePixels(x.BasePosition.X, x.BasePosition.Y);
                }
                else
                {
                    absoluteValue = DispUtil.DisplayPixelsToDevicePixels(((GroupCanvas)x.Get(0)).BasePosition.X, ((GroupCanvas)x.Get(0)).BasePosition.Y);
                }
                
                elementBounds[0] = new ElementBounds()
                { X = absoluteValue.Item1, Y = absoluteValue.Item2 };
                if (mType == "move")
                {
                    elementAngles[0] = ((FrameworkElement)x.Get(0)).BaseAngle();
                    elementScales[0] = new Scale()
                    { X = ((FrameworkElement)x.Get(0)).BaseScaleX(), Y = ((FrameworkElement)x.Get(0)).BaseScaleY() };
                }
                else if (mType == "rotate")
                {
                    // As in the other branches, a rotate both reports and stores the gesture
                    // rotation as the element's base angle.
                    elementAngles[0] = (double)args.Delta.Rotation;
                    x.Get(0).SetBaseAngle((double)args.Delta.Rotation);
                    elementScales[0] = new Scale()
                    { X = ((FrameworkElement)x.Get(0)).BaseScaleX(), Y = ((FrameworkElement)x.Get(0)).BaseScaleY() };
                }
                else
                {
                    elementAngles[0] = x.Get(0).BaseAngle();
                    Tuple<double, double> absoluteScale = CalculateAbsoluteScale(x);

                    elementScales[0] = new Scale()
                    { X = absoluteScale.Item1, Y = absoluteScale.Item2 };
                }
            }
            thisE.ElementIds = elementIds;
            thisE.ElementAngles = elementAngles;
            thisE.ElementBounds = elementBounds;
            thisE.ElementScales = elementScales;
            return thisE;
        }

        /// <summary>
        /// Returns where the element's local origin lands after its RenderTransform. For a Shape,
        /// the point is moved back by half the stroke thickness so it matches the outer edge of the
        /// stroke. For example, a translation of (100, 50) with a stroke of 4 gives (98, 48).
        /// </summary>
        private Point GetElementPosition(FrameworkElement ele)
        {
            Point topLeft = ele.RenderTransform.Transform(new Point(0, 0));

            if(ele is Shape)
            {
                var strokeThickness = (ele as Shape).StrokeThickness;

                topLeft = new Point(topLeft.X - (strokeThickness / 2), topLeft.Y - (strokeThickness / 2));
            }

            return topLeft;
        }

        /// <summary>
        /// Scale equals the bounding rectangle's size divided by the first child's base size, and
        /// the result is also stored as that child's base scale. For example, a BaseRect width of
        /// 300 over a base width of 150 gives 2.0. The division is in double, so a base size of
        /// zero gives infinity and no exception.
        /// </summary>
        private Tuple<double, double> CalculateAbsoluteScale(GroupCanvas element)
        {
            dynamic ratioWidthToX = null;
            dynamic ratioHeightToY = null;

            if (element != null)
            {
                //Divide the width/height of the bounding rectangle by the base width/height
                //to calculate the scale factor
                ratioWidthToX = (element.BaseRect.Width) / (double)element.Get(0).BaseWidth();
                ratioHeightToY = (element.BaseRect.Height) / (double)element.Get(0).BaseHeight();

                UIElementProperties.SetBaseScaleX(element.Get(0), ratioWidthToX);
                UIElementProperties.SetBaseScaleY(element.Get(0), ratioHeightToY);
            }

            return new Tuple<double, double>(ratioWidthToX, ratioHeightToY);
        }

        public void HandleTransform(ItemTransformedEventArgs args)
        {
            if (args.TransformedItem != null)
            {
                // For a menu, the item the menu has selected is transformed and recorded in its
                // place, and that item can be null.
                if (args.TransformedItem is AbstractMenu)
                {
                    args.TransformedItem = ((AbstractMenu)args.TransformedItem).SelectedItem;
                }

                // Compass, protractor and ruler moves are not put in the undo history, but they
                // still reach TransformationtoServer below.
                if (args.TransformedItem != null && !(args.TransformedItem is Compass) && !(args.TransformedItem is Protractor) && !(args.TransformedItem is Ruler))
                {
                    if (args.TransformedItem is GroupCanvas)
                    {
                        // Each descendant of the group gets its own TransformCommand with the same
                        // delta and origin, bundled so one undo reverts the whole group.
                        IList<FrameworkElement> children = GroupCanvas.GetAllTreeChildren(args.TransformedItem as GroupCanvas);
                        CommandList list = new CommandList();
                        foreach (FrameworkElement child in children)
                        {
                            list.Add(new TransformCommand(child, args.Delta, args.Origin));
                        }
                        if (list.Count > 0)
                        {
                            this.AddDone(list);
                        }
                    }
                    else
                    {
                        this.AddDone(new TransformCommand(args.TransformedItem, args.Delta, args.Origin));
                    }
                }
                System.Console.WriteLine("Args - " + args);
                // The broadcast happens after the undo recording and runs even for items that were
                // not recorded.
                this.TransformationtoServer(args);
            }
        }

        /// <summary>
        /// Invalidate the visual of an item tree.
        /// </summary>
        /// <param name="item"></param>
        public void InvalidateItems(FrameworkElement item)
        {
            // A group has its whole tree redrawn, because each descendant renders separately.
            if (item != null)
            {
                if (item is GroupCanvas)
                {
                    foreach (FrameworkElement child in GroupCanvas.GetAllTreeChildren(item as GroupCanvas))
                    {
                        child.InvalidateVisual();
                    }
                }
                else
                {
                    item.InvalidateVisual();
                }
            }
        }

        /// <summary>
        /// Every undo entry from this class goes through MainWindow's history.
        /// </summary>
        private void AddDone(INCommand cmd)
        {
            this.Main.AddDone(cmd);
        }

        /// <summary>
        /// Clear canvas from strokes only or objects only, depending on the justStrokes argument.
        /// </summary>
        /// <param name="justStrokes"></param>
        private void ClearCanvas(bool justStrokes)
        {
            // Matching elements are gathered first and removed afterwards, because removing them
            // during the loop over Children would change the collection being enumerated. Path
            // elements count as strokes, and everything else counts as an object.
            IList<FrameworkElement> toRemove = new List<FrameworkElement>();
            foreach (FrameworkElement item in this.QUATELORCanvas.ItemCanvas.Children)
            {
                if (item is GroupCanvas)
                {
                    foreach (FrameworkElement element in GroupCanvas.GetAllTreeChildren(item as GroupCanvas))
                    {
                        if ((justStrokes && element is Path) || (!justStrokes && !(element is Path)))
                        {
                            toRemove.Add(element);
                        }
                    }
                }
                else
                {
                    if ((justStrokes && item is Path) || (!justStrokes && !(item is Path)))
                    {
                        toRemove.Add(item);
                    }
                }
            }
            CommandList list = new CommandList();
            foreach (FrameworkElement current in toRemove)
            {
                FrameworkElement child = current;
                Panel parent = child.Parent as Panel;
                if (parent is GroupCanvas)
                {
                    // When the element sits in a chain of single-child groups, the topmost such
                    // group is removed from its panel instead, so no empty wrapper is left behind.
                    GroupCanvas root = GroupCanvas.GetTopMostGroupParentWithOneChild(parent as GroupCanvas);
                    if (root != null && root.Parent != null && root.Parent is Panel)
                    {
                        parent = root.Parent as Panel;
                        child = root;
                    }
                }
                parent.Children.Remove(child);
                // The command records the actual parent and child that were removed, so undo puts
                // them back in the same place.
                list.Add(new RemoveCommand(parent, child));
            }
            if (list.Count > 0)
            {
                this.AddDone(list);
            }
        }

        #region Event handlers

        public void Controls_ItemDeleted(object sender, ItemDeletedEventArgs args)
        {
            // The selection is cleared before deletion so the canvas selection does not hold a
            // deleted item.
            this.QUATELORCanvas.DeselectAll();
            INCommand cmd = null;
            // A fixed group is removed as one unit. Any other group gets one RemoveCommand per
            // direct child, all recorded against PanelParent.
            if (args.DeletedItem is GroupCanvas && !((GroupCanvas)args.DeletedItem).IsFixedGroup)
            {
                GroupCanvas g = args.DeletedItem as GroupCanvas;

                CommandList list = new CommandList();
                IList<FrameworkElement> children = new List<FrameworkElement>();

                // The direct children are copied into their own list, and the commands are built
                // from that fixed snapshot.
                foreach (FrameworkElement child in g.Children)
                {
                    children.Add(child);
                }

                foreach (FrameworkElement child in GroupCanvas.GetAllTreeChildren(args.DeletedItem as GroupCanvas))
                {
                    if (child is IItemDeleted)
                    {
                        (child as IItemDeleted).OnDeleted();
                    }
                }

                foreach (FrameworkElement child in children)
                {
                    list.Add(new RemoveCommand(args.PanelParent, child));
                }
                cmd = list;
            }
            else
            {
                cmd = new RemoveCommand(args.PanelParent, args.DeletedItem);
            }

            // Every descendant that implements IItemDeleted is told of the deletion; a non-group
            // item is told directly.
            if (args.DeletedItem is GroupCanvas)
            {
                foreach (FrameworkElement child in GroupCanvas.GetAllTreeChildren(args.DeletedItem as GroupCanvas))
                {
                    if (child is IItemDeleted)
                    {
                        (child as IItemDeleted).OnDeleted();
                    }
                }
            }
            else if (args.DeletedItem is IItemDeleted)
            {
                (args.DeletedItem as IItemDeleted).OnDeleted();
            }
            if (cmd != null)
            {
                this.AddDone(cmd);
            }
        }

        /// <summary>
        /// Handler for ItemsCopied from WidgetMenu.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        public void ItemsCopied(object sender, ItemsCopiedEventArgs args)
        {
            // Pastes copied items into the current page, a chosen existing page, or a new page.
            // The buffer is cleared first so leftovers from an earlier paste are not added again.
            this.elementsToBeAdded.Clear();

            this.QUATELORCanvas.DeselectAll();

            bool pageSwitched = false;

            Panel panel;
            string currentPageTag;
            if (args.MakeNewPage)
            {
                // AddNewPage returns -1 on failure. The current page is then selected again and
                // the paste stops.
                if (Main.AddNewPage("") == -1)
                {
                    string currentTag = this.QUATELORCanvas.ItemCanvas.Tag.ToString();
                    
                    Main.Content_PageSelected(this, currentTag);
                    return;
                }

                // The new page is the last panel, and the server is told about it before anything
                // is pasted.
                args.PageIndex = Main.PanelCount - 1;

                Main.HandlePageToServer(args.PageIndex);
            }

            panel = this.QUATELORCanvas.ItemCanvas;
            currentPageTag = panel.Tag.ToString();
            // An explicit index picks an existing page. If it differs from the current one, the
            // handler switches to it, adds the items, and switches back afterwards. An index
            // beyond PanelCount pastes nothing. An index of -1 keeps the current page.
            if (!args.MakeNewPage && args.PageIndex != -1)
            {
                if (Main.PanelCount > args.PageIndex)
                {
                    panel = Main.GetPanel(args.PageIndex);
                    if (currentPageTag != panel.Tag.ToString())
                    {
                        Main.Content_PageSelected(this, panel.Tag?.ToString());
                        pageSwitched = true;
                    }
                }
                else
                {
                    return;
                }
            }

            // Groups are flattened through ProcessGroups. For an ItemCanvas, only its direct
            // GroupCanvas children are taken apart.
            foreach (FrameworkElement current in args.Items)
            {
                if (current is GroupCanvas)
                {
                    this.ProcessGroups(current as GroupCanvas);
                }
                else if (current is ItemCanvas)
                {
                    foreach (object item in (current as ItemCanvas).Children)
                    {
                        if (item is GroupCanvas)
                        {
                            this.ManageGroup(item as GroupCanvas);
                        }
                    }
                }
            }
            // Buffered elements are added in the reverse of the order they were collected.
            foreach (FrameworkElement element in this.elementsToBeAdded.Reverse<FrameworkElement>())
            {
                this.QUATELORCanvas.Add(element);
            }
            if (pageSwitched)
            {
                Main.Content_PageSelected(this, currentPageTag);
            }

            // Only a paste that created a page asks for that page's thumbnail to be refreshed.
            if (args.MakeNewPage)
            {
                this.UpdateThumbEvent?.Invoke(this, args.PageIndex);
            }
        }

        /// <summary>
        /// Walks down nested groups. At the first non-group child, the whole group goes to
        /// ManageGroup and the loop returns, because ManageGroup removes children and continuing
        /// the foreach over the changed collection would fail.
        /// </summary>
        private void ProcessGroups(GroupCanvas grpCanvas)
        {
            foreach (FrameworkElement current in grpCanvas.Children)
            {
                if (current is GroupCanvas)
                {
                    this.ProcessGroups(current as GroupCanvas);
                }
                else
                {
                    this.ManageGroup(grpCanvas);
                    return;
                }
            }
        }

        /// <summary>
        /// Runs once per original child and always takes index 0, because each removal shifts the
        /// remaining children forward. Nested groups are not removed by this loop. Images are
        /// marked rendered, and each moved element's Tag is cleared so the copy does not carry the
        /// source's tag.
        /// </summary>
        private void ManageGroup(GroupCanvas grpCanvas)
        {
            for (int i = grpCanvas.Children.Count; i != 0; i--)
            {
                FrameworkElement frameworkElement = grpCanvas.Get(0);
                if (frameworkElement != null && !(frameworkElement is GroupCanvas))
                {
                    if(frameworkElement is NRectImage)
                    {
                        ((NRectImage) frameworkElement).IsImageRendered = true;
                    }

                    grpCanvas.Remove(frameworkElement);
                    frameworkElement.Tag = null;
                    this.elementsToBeAdded.Add(frameworkElement);
                }
            }
        }

        public void Tools_EraseAllClicked(object sender, EventArgs e)
        {
            CommandList list = new CommandList();
            // Each child gets a RemoveCommand and is sent as an erase while the collection is
            // still intact.
            foreach (FrameworkElement i in this.QUATELORCanvas.ItemCanvas.Children)
            {
                INCommand command = new RemoveCommand(this.QUATELORCanvas.ItemCanvas, i);
                list.Add(command);
                Main.BroadcastErase(command);
            }
            this.AddDone(list);
            // The children are cleared once after the loop, since clearing during the foreach
            // would break the enumeration.
            this.QUATELORCanvas.ItemCanvas.Children.Clear();
        }

        private void Tools_EraseObjectsClicked(object sender, EventArgs e)
        {
            this.ClearCanvas(false);
        }

        private void Tools_EraseStrokesClicked(object sender, EventArgs e)
        {
            this.ClearCanvas(true);
        }


        public void Item_Dropped(object sender, DropLayerEventArgs args)
        {
            // A dropped closable video switches the toolbar to the select tool before it is added.
            if (args.DroppedElement is ClosableVideo)
            {
                this.TriggerSelectButton();
            }
            
            this.QUATELORCanvas.Add(args.DroppedElement);
        }

        public void Item_Modified(object sender, FrameworkElement element)
        {
            if (sender != null)
            {
                // The edited element's parent group is serialised, and the message is relabelled
                // as an item-changed message for a text element.
                JObject obj = ElementConverter.GetJSON(element.Parent as GroupCanvas, 0);
                obj["originalType"] = "text";
                obj["type"] = "item-changed";
                Console.WriteLine("Modifed text object {0}", obj);
                if (obj != null)
                {
                    this.Main.BroadcastObject(obj, null, false);
                }                    
            }
        }

        private void Tools_TextToolSelected(object sender, EventArgs e)
        {
            // Every tool button first resets all layers and the selection, then turns on only its
            // own layer.
            DeActivateAllLayers();
            this.TextOverlay.Activate();
        }

        private void Tools_ShapeSelected(object source, ShapeSelectedEventArgs args)
        {
            DeActivateAllLayers();
            this.ShapeOverlay.Activate(args.ShapeType, this.LineStyleBuffer);
        }

        private void Tools_SelectBtnClicked(object sender, EventArgs e)
        {
            DeActivateAllLayers();
            this.LassoSelector.IsEnabled = true;
            this.QUATELORCanvas.IsSelectEnabled = true;
        }

        /// <summary>
        /// Pen, brush and highlighter all turn on the same ink layer. Their differences come from
        /// the colour and thickness events, not from here.
        /// </summary>
        private void Tools_PenBtnClicked(object sender, EventArgs e)
        {
            DeActivateAllLayers();
            this.InkOverlay.Activate();
        }

        private void Tools_BrushBtnClicked(object sender, EventArgs e)
        {
            DeActivateAllLayers();
            this.InkOverlay.Activate();
        }

        private void Tools_HighlightBtnClicked(object sender, EventArgs e)
        {
            DeActivateAllLayers();
            this.InkOverlay.Activate();
        }

        private void Tools_FillBucketBtnClicked(object sender, EventArgs e)
        {
            // Turning on the fill bucket turns off all other tools.
            DeActivateAllLayers();
            FillBucket.IsHandling = true;
        }

        private void Tools_FillBucketBtnUnchecked(object sender, EventArgs e)
        {
            DeActivateAllLayers();
            FillBucket.IsHandling = false;
            // Unchecking the bucket returns the toolbar to the draw button.
            KTools.TriggerDrawButton();
        }

        private void Tools_BrushSelected(object sender, BrushSelectedEventArgs args)
        {
            // The page's background type is synced from the background bar on every brush event,
            // including pen colour changes.
            this.QUATELORCanvas.ItemCanvas.BackgroundType = this.KBackgroundBar.LastSetBackgroundType;
            if (args.SelectedBrush is SolidColorBrush)
            {
                this.LineStyleBuffer.Color = (args.SelectedBrush as SolidColorBrush).Color;

                // Highlighter colours are stored with alpha 100 out of 255, so highlighter ink
                // stays partly transparent.
                if(this.LineStyleBuffer.IsHighlighter)
                {
                    var color = this.LineStyleBuffer.Color;
                    color.A = 100;
                    this.LineStyleBuffer.Color = color;
                }
            }

            CommandList commands = new CommandList();
            // Lassoed items take priority. Otherwise the single selected item is restyled.
            if (this.LassoSelector.LassoedItems.Count > 0)
            {
                foreach (FrameworkElement element in this.LassoSelector.LassoedItems)
                {
                    this.SetBrush(element, args.SelectedBrush, commands);
                }
            }
            else
            {
                this.SetBrush(this.SelectedItem, args.SelectedBrush, commands);
            }

            // When the selected item is inside a group, every element of the topmost group also
            // gets the brush.
            if (this.SelectedItem != null && this.SelectedItem.Parent != null && this.SelectedItem.Parent is GroupCanvas)
            {
                var group = GroupCanvas.GetTopMostGroupParent(this.SelectedItem.Parent as GroupCanvas);
                foreach (FrameworkElement child in GroupCanvas.GetAllTreeChildren(group))
                {
                    this.SetBrush(child, args.SelectedBrush, commands);
                }
            }

            // All brush changes from one event are undone together, and nothing is recorded when
            // no target had a brush to replace.
            if (commands.Count > 0)
            {
                this.AddDone(commands);
            }
        }

        private void SetBrush(FrameworkElement target, Brush brush, CommandList commands)
        {
            this.SetBrush(target, brush, commands, true);
        }

        /// <summary>
        /// Applies the brush to one target and, when setGroup is true, first to every element of
        /// the target's topmost group. Those inner calls pass false, so they do not recurse. A
        /// command is recorded only for a Path, Shape or TextBlock that already had a brush.
        /// </summary>
        private void SetBrush(FrameworkElement target, Brush brush, CommandList commands, bool setGroup)
        {
            if (target != null && brush is SolidColorBrush)
            {
                if (setGroup && target.Parent != null && target.Parent is GroupCanvas)
                {
                    GroupCanvas group = GroupCanvas.GetTopMostGroupParent(target.Parent as GroupCanvas);
                    if (group != null)
                    {
                        foreach (FrameworkElement child in GroupCanvas.GetAllTreeChildren(group))
                        {
                            this.SetBrush(child, brush, commands, false);
                        }
                    }
                }
                Brush oldBrush = null;
                if (target is Path)
                {
                    oldBrush = (target as Path).Stroke;

                    // Paths keep their old alpha and take only the new RGB. For example, a stroke
                    // with alpha 100 changed to opaque red becomes red with alpha 100.
                    if (brush is SolidColorBrush && oldBrush is SolidColorBrush)
                    {
                        Color newColor = (brush as SolidColorBrush).Color;
                        Color oldColor = (oldBrush as SolidColorBrush).Color;

                        (target as Path).Stroke = new SolidColorBrush(Color.FromArgb(oldColor.A, newColor.R, newColor.G, newColor.B));
                    }
                    else
                        (target as Path).Stroke = brush;
                }
                else if (target is Shape)
                {
                    oldBrush = (target as Shape).Stroke;

                    (target as Shape).Stroke = brush;
                }
                else if (target is TextBlock)
                {
                    oldBrush = (target as TextBlock).Foreground;
                    (target as TextBlock).Foreground = brush;
                }

                if (oldBrush != null)
                {
                    commands.Add(new BrushCommand(target, brush, oldBrush));
                }
            }

            // This runs even when the target is null. A solid colour becomes the ink, recognition
            // and bucket colour, keeping the ink layer's current alpha.
            if (brush is SolidColorBrush)
            {
                Color brushColor = ((SolidColorBrush)brush).Color;
                Color oldColor = (this.InkOverlay.Color);
                Color newColor = Color.FromArgb(oldColor.A, brushColor.R, brushColor.G, brushColor.B);
                this.FillBucket.SelectedBrush = new SolidColorBrush(newColor);
                this.InkOverlay.Color = (newColor);
                this.InkReco.Color = (newColor);
            }
            else
            {
                // Any other brush becomes the page background. An ImageBrush's image is also saved
                // as a string on the canvas. Conversion errors are ignored, and the background
                // change is still recorded for undo.
                Brush old = this.QUATELORCanvas.ItemCanvas.Background;
                this.QUATELORCanvas.ItemCanvas.Background = brush;
                try
                {
                    if (brush is ImageBrush)
                    {
                        this.QUATELORCanvas.ItemCanvas.ImageData = NImageHelper.GetStringFromBitmapSource((BitmapSource)(((ImageBrush)brush).ImageSource as BitmapImage));
                    }
                }
                catch (Exception)
                {
                }
                commands.Add(new BrushCommand(this.QUATELORCanvas.ItemCanvas, brush, old));
            }
        }

        /// <summary>
        /// Applies thickness and tip to lassoed Paths and ArrowLines, or else to a selected Shape,
        /// plus all such elements in the selected item's topmost group. It then updates the ink,
        /// recognition and eraser settings and the shared buffer.
        /// </summary>
        private void Tools_LineStyleSelected(object sender, LineStyleSelectedEventArgs args)
        {
            CommandList commands = new CommandList();

            if (this.LassoSelector.LassoedItems.Count > 0)
            {
                foreach (FrameworkElement element in this.LassoSelector.LassoedItems)
                {
                    if (element is Path || element is ArrowLine)
                    {
                        GeometryHelper.SetLineStyle(args, element as Shape);
                        commands.Add(new LineStyleCommand(args, this.LineStyleBuffer, element as Shape));
                    }
                }
            }
            else if (this.SelectedItem != null && this.SelectedItem is Shape)
            {
                GeometryHelper.SetLineStyle(args, this.SelectedItem as Shape);
                commands.Add(new LineStyleCommand(args, this.LineStyleBuffer, this.SelectedItem as Shape));
            }
            if (this.SelectedItem != null && this.SelectedItem.Parent != null && this.SelectedItem.Parent is GroupCanvas)
            {
                var group = GroupCanvas.GetTopMostGroupParent(this.SelectedItem.Parent as GroupCanvas);
                foreach (FrameworkElement child in GroupCanvas.GetAllTreeChildren(group))
                {
                    if (child is Path || child is ArrowLine)
                    {
                        GeometryHelper.SetLineStyle(args, child as Shape);
                        commands.Add(new LineStyleCommand(args, this.LineStyleBuffer, child as Shape));
                    }
                }
            }

            this.InkOverlay.Thickness = args.Thickness;
            this.InkOverlay.TipStyle = args.TipStyle;
            this.InkOverlay.IsHighlighter = args.IsHighlighter;
            this.InkReco.Thickness = args.Thickness;
            this.InkReco.TipStyle = args.TipStyle;
            this.InkReco.IsHighlighter = args.IsHighlighter;
            // The eraser size is the thickness truncated to an int. For example, 2.7 becomes 2.
            this.Eraser.EraserSize = (int)args.Thickness;

            if (commands.Count > 0)
            {
                this.AddDone(commands);
            }
            this.LineStyleBuffer.IsHighlighter = args.IsHighlighter;
            // A thickness of zero or less leaves the buffer's previous thickness unchanged.
            if (args.Thickness > 0)
            {
                this.LineStyleBuffer.Thickness = args.Thickness;
            }
            this.LineStyleBuffer.TipStyle = args.TipStyle;
            this.LineStyleBuffer.Color = this.InkOverlay.Color;
            // The bucket colour follows the ink colour, which is copied into the buffer just
            // above.
            this.FillBucket.SelectedBrush = new SolidColorBrush(this.LineStyleBuffer.Color);

        }

        private void Tools_ShapeRecognitionClicked(object sender, EventArgs e)
        {
            DeActivateAllLayers();
            // Shape and writing recognition use the same layer. The record mode is set before
            // Activate.
            this.InkReco.RecordMode = InkRecordMode.Shape;
            this.InkReco.Activate();
        }

        private void Tools_WritingRecognitionClicked(object sender, EventArgs e)
        {
            DeActivateAllLayers();
            this.InkReco.RecordMode = InkRecordMode.Writing;
            this.InkReco.Activate();
        }

        private void QUATELORCanvas_ItemDeselected(object sender, EventArgs e)
        {
            // After a deselection, brush and line-style changes only affect lassoed items and the
            // ink settings.
            this.SelectedItem = null;
        }

        private void QUATELORCanvas_ItemSelected(object sender, ItemSelectedEventArgs args)
        {
            this.SelectedItem = args.OriginalSelectedItem;
        }


        #region Private

        /// <summary>
        /// Resets every tool, clears the selection and turns off select mode, so each tool switch
        /// starts with no active layer and nothing selected.
        /// </summary>
        private void DeActivateAllLayers()
        {
            this.FillBucket.IsHandling = false;
            this.LassoSelector.IsEnabled = false;
            this.Eraser.IsHandling = false;
            this.InkReco.DeActivate();
            this.InkOverlay.DeActivate();
            this.ShapeOverlay.DeActivate();
            this.LassoSelector.IsEnabled = false;
            this.QUATELORCanvas.IsSelectEnabled = false;
            this.QUATELORCanvas.DeselectAll();
            this.IsArrowHandling = false;
            this.TextOverlay.DeActivate();
            this.StampOverlay.DeActivate();
        }

        private void Tools_StrokeEraserSelected(object sender, EventArgs e)
        {
            this.DeActivateAllLayers();
            // The type is set before IsHandling, so the eraser never runs with the previous mode.
            this.Eraser.Type = EraserType.Stroke;
            this.Eraser.IsHandling = true;
        }

        private void Tools_PointEraserSelected(object sender, LineStyleSelectedEventArgs e)
        {
            this.DeActivateAllLayers();
            // The point eraser takes its size from the event thickness, truncated to an int.
            this.Eraser.EraserSize = (int)e.Thickness;
            this.Eraser.Type = EraserType.Point;
            this.Eraser.IsHandling = true;
        }

        /// <summary>
        /// Handler for RefDropped if user has dragged a shape from the ShapeMenu.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void Tools_RefDropped(object sender, DropLayerEventArgs args)
        {
            if (args.DroppedElement != null)
            {
                if (args.DroppedElement is Path || args.DroppedElement is Shape)
                {
                    // A dropped Path takes the current ink thickness, tip, highlighter flag and
                    // colour. Other shapes keep their own style.
                    if (args.DroppedElement is Path)
                    {
                        GeometryHelper.SetLineStyle(new LineStyleSelectedEventArgs(this.InkOverlay.Thickness, this.InkOverlay.TipStyle, this.InkOverlay.IsHighlighter, false), args.DroppedElement as Path);
                        (args.DroppedElement as Path).Stroke = new SolidColorBrush(this.InkOverlay.Color);
                    }
                    // When the drop reports path points, the first one is used to hit-test for a
                    // group to join, with undo. Otherwise the element is added to the canvas
                    // directly.
                    if (args.PathPoints.Count > 0)
                    {
                        this.AddStroke(args.PathPoints[0], args.DroppedElement, null, true);
                    }
                    else
                    {
                        this.QUATELORCanvas.Add(args.DroppedElement);

                    }
                }
            }
        }

        private void Tools_ArrowSelected(object sender, ArrowSelectedEventArgs args)
        {
            DeActivateAllLayers();
            // The flag is set after the reset, because DeActivateAllLayers clears it.
            this.IsArrowHandling = true;
        }

        public void Tools_FunctionSelected(object sender, FunctionSelectedEventArgs args)
        {
            // Open submenus are closed before a function tool is placed.
            this.CloseSubMenuEvent(this, null);
            // A tool that is already shown is not added a second time.
            if (!Main.TopGridContains(args.SelectedFunction))
            {
                if (args.SelectedFunction is Ruler)
                {
                    (args.SelectedFunction as Ruler).ParentWindow = Main;
                }

                if (args.SelectedFunction is Protractor)
                {
                    (args.SelectedFunction as Protractor).ParentWindow = Main;
                }

                // A spotlight goes on the top canvas and every other function goes on the top
                // grid. In both cases the tool is then sent to the back and faded in.
                if(args.SelectedFunction is Spotlight)
                {
                    Main.AddToTopCanvas(args.SelectedFunction);
                }
                else
                {
                    Main.AddToTopGrid(args.SelectedFunction);
                }               

                ZPositionHelper.AdjustZOrder(args.SelectedFunction, RelativeZPosition.Back);
                AnimationHelper.AppearSmoothly(args.SelectedFunction);
            }
        }

        #endregion

        #endregion

        #endregion

        public void TriggerSelectButton()
        {
            this.KTools.TriggerSelectButton();
        }

        /// <summary>
        /// Places a stroke according to what lies under point p after the path's RenderTransform.
        /// If there is a group, the stroke joins it. If there is a bare element on the page, that
        /// element and the stroke are wrapped in a new fixed group. Otherwise the stroke goes on
        /// the page. Returns the panel that now holds the stroke.
        /// </summary>
        public FrameworkElement AddStroke(Point p, FrameworkElement path, FrameworkElement originalParent, bool withUndo)
        {
            IInputElement token = this.QUATELORCanvas.InputHitTest(path.RenderTransform.Transform(p));
            // A hit on a text run is mapped to the TextBlock that holds it.
            if (token is System.Windows.Documents.Inline)
            {
                token = (token as System.Windows.Documents.Inline).Parent as TextBlock;
            }
            FrameworkElement parent = null;
            if (token != null)
            {
                FrameworkElement ele = token as FrameworkElement;
                // Elements inside a locked group are ignored, so the stroke does not join a locked
                // group.
                if (ele.Parent != null && ele.Parent is GroupCanvas && GroupCanvas.GetTopMostGroupParent(ele.Parent as GroupCanvas).IsLocked)
                {
                    token = null;
                }
                // A Grid that is not directly in a group is replaced by the element
                // GetElementUnderGroupCanvas finds for it.
                if ((ele is Grid) && ele.Parent != null && !(ele.Parent is GroupCanvas))
                {
                    token = GroupCanvas.GetElementUnderGroupCanvas(ele);
                }
            }
            // Joining a group requires either no originalParent or a hit whose parent is exactly
            // originalParent.
            if (token != null && (token as FrameworkElement).Parent is GroupCanvas
                && (originalParent == null || (token as FrameworkElement).Parent == originalParent))
            {
                GroupCanvas canvasA = (token as FrameworkElement).Parent as GroupCanvas;
                // A stroke without a Tag gets a new GUID, the local flag and the current page tag.
                // The local flag is what lets BroadcastElement and the check below send it.
                if (path.Tag == null)
                {
                    path.Tag = System.Guid.NewGuid().ToString();
                    path.SetIsLocalElement(true);
                    if (QUATELORCanvas.ItemCanvas.Tag != null)
                        path.SetPageProperty(QUATELORCanvas.ItemCanvas.Tag.ToString());
                }
                canvasA.Add(path);
                ZPositionHelper.AdjustZOrder(path, RelativeZPosition.Front);
                if (withUndo)
                    this.AddDone(new AddCommand(path, canvasA));

                // The stroke is expected to be the last child of the group, and that index is
                // serialised for the broadcast.
                int idx = canvasA.Children.Count - 1;
                var ele = canvasA.Get(idx);
                if(ele != null && ele.GetIsLocalElement())
                {
                    JObject obj = ElementConverter.GetJSON(canvasA, idx);

                    if(obj != null)
                    {
                        this.Main.BroadcastObject(obj, ele, false);
                    }
                }

                parent = canvasA;
            }
            else if (token != null && (token as FrameworkElement).Parent == QUATELORCanvas.ItemCanvas && originalParent == null)
            {
                // The new group is fixed, so Controls_ItemDeleted removes it as one command. Only
                // the stroke's addition is recorded for undo, not the wrapping.
                GroupCanvas g = new GroupCanvas();
                g.IsFixedGroup = true;
                QUATELORCanvas.ItemCanvas.Children.Remove(token as FrameworkElement);
                g.Add(token as FrameworkElement);
                g.Add(path);
                QUATELORCanvas.ItemCanvas.Children.Add(g);
                ZPositionHelper.AdjustZOrder(path, RelativeZPosition.Front);
                if (withUndo)
                    this.AddDone(new AddCommand(path, g));
                parent = g;
            }
            else
            {
                // With undo the stroke goes through QUATELORCanvas.Add. Without undo it is added
                // straight to the page's children, bypassing QUATELORCanvas.Add.
                if (withUndo)
                    this.QUATELORCanvas.Add(path);
                else
                    this.QUATELORCanvas.ItemCanvas.Children.Add(path);
                parent = QUATELORCanvas.ItemCanvas;
            }
            return parent;
        }
    }
}
