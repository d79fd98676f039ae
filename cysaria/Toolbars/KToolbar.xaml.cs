/*
 * Hosts a row of tool buttons and a grid of picker panels (pen, brush, highlighter, eraser, text,
 * function, shape, snipping), and turns their activity into its own events for an outer canvas to
 * handle. The constructor subscribes to each picker's events and relays them, usually with the
 * toolbar as sender. A button click checks that button within its panel, toggles its picker
 * through MakeAllPickerInvisibleExcept, copies the picker's brush and thickness into SelectedBrush
 * and SelectedThickness, and raises the matching events. Those two properties are shared state:
 * colour and thickness picks overwrite them, and an arrow selection reads them to style the
 * ArrowHandler.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using TELVAREN.QUATELOR.ScratchPad.Composition;
using TELVAREN.QUATELOR.ScratchPad.Toolbars.Handler;
using TELVAREN.QUATELOR.ScratchPad.Toolbars.Picker;
using TELVAREN.QUATELOR.ScratchPad.Toolbars.Picker.EventArguments;
using TELVAREN.WPF.Controls;
using TELVAREN.WPF.Controls.Buttons;
using TELVAREN.WPF.Controls.Dialogs;
using TELVAREN.WPF.Controls.DropLayer;
using TELVAREN.WPF.Controls.Helpers;
using TELVAREN.WPF.Controls.Interfaces;

namespace TELVAREN.QUATELOR.ScratchPad.Toolbars
{
	public partial class KToolbar : UserControl,INotDeleteable, ICanIgnoreTransform
	{
	    /// <summary>
	    /// Created in the constructor with the shape picker. Its enabled state follows the arrow,
	    /// shape, eraser and selection actions below, and its drop and render events are relayed as
	    /// PathRefDropped and PathRendered.
	    /// </summary>
	    private ArrowHandler ArrowH;
        /// <summary>
        /// Copied into a vertical animated picker's DirectionFactor each time that picker is
        /// opened, so a change takes effect on the next opening.
        /// </summary>
        public int PickerDirection { get; set; } = -1;
        public event EventHandler PenBtnClicked;
		public event EventHandler BrushBtnClicked;
		public event EventHandler HighlightBtnClicked;
		public event EventHandler EraseAllClicked;
        public event EventHandler EraseBtnClicked;
        public event EventHandler SelectBtnClicked;
		public event LineStyleSelectedEventHandler PointEraserSelected;
        public event EventHandler StrokeEraserSelected;
		public event BrushSelectedEventHandler PenColorSelected;
		public event LineStyleSelectedEventHandler PenThicknessSelected;
		public event BrushSelectedEventHandler BrushColorSelected;
		public event LineStyleSelectedEventHandler BrushThicknessSelected;
		public event BrushSelectedEventHandler HighlightColorSelected;
		public event LineStyleSelectedEventHandler HighlightThicknessSelected;
		public event FunctionSelectedEventHandler FunctionSelected;
		public event DropLayerEventHandler PathRefDropped;
		public event EventHandler FileImportSelected;
        public event EventHandler TextToolSelected;
		public event EventHandler WritingRecognitionClicked;
		public event EventHandler MathEqnToolDropped;
		public event ShapeSelectedEventHandler ShapeSelected;
		public event EventHandler ShapeRecognitionClicked;
		public event DropLayerEventHandler ScreenShotDropped;
		public event EventHandler<FrameworkElement> PathRendered;
        public event EventHandler CloseSubMenuEvent;

		public HorizontalAlignment HorizontalPosition { get; set; }
		public VerticalAlignment VerticalPosition { get; set; }
        /// <summary>
        /// Holds the last brush picked in, or copied from, any of the three colour pickers; it is
        /// not tied to one tool. Arrow selection casts it to SolidColorBrush, so it must hold a
        /// solid colour brush by then.
        /// </summary>
        public Brush SelectedBrush { get; set; }
        /// <summary>
        /// Likewise holds the last thickness from the pen, brush or highlighter picker, and is read
        /// again when an arrow is selected.
        /// </summary>
        public double SelectedThickness { get; set; }

        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(KToolbar));

        private INCanvas _QUATELORCanvas;
        public INCanvas QUATELORCanvas
        {
            get { return _QUATELORCanvas; }
            // Null assignments are ignored, so once a canvas is set it can be replaced but not
            // cleared.
            set
            {
                if (value != null)
                    _QUATELORCanvas = value;
            }
        }
        private Window _RootWindow;
        public Window RootWindow
        {
            get { return _RootWindow; }
            set
            {
                // Also forwarded to the arrow handler, which works at any time after construction
                // because the handler is created in the constructor.
                _RootWindow = value;
                ArrowH.RootWindow = this.RootWindow;
            }
        }
        /// <summary>
        /// Set to the picker most recently passed to MakeAllPickerInvisibleExcept with a non-null
        /// argument; closing all pickers does not reset it.
        /// </summary>
        FrameworkElement SelectedPicker;

		public event DropLayerEventHandler ObjectDropped;


		/// <summary>
		/// Always reports false, and assignments are discarded.
		/// </summary>
		public bool IsTransformAllowed { get => false; set { } }

		public event ArrowSelectedEventHandler ArrowSelected;

		#region "KToolBar()"
		public KToolbar()
		{
			InitializeComponent();
			// Set Initial values
			this.HorizontalPosition = HorizontalAlignment.Center;
			this.VerticalPosition = VerticalAlignment.Bottom;
			this.SelectedBrush = KPenColorSizePickerTool.SelectedBrush;
			this.SelectedThickness = KPenColorSizePickerTool.SelectedThickness;
		    // The handler must exist before RootWindow is assigned, because that setter writes
		    // through to it.
		    ArrowH = new ArrowHandler(this, KShapePickerTool);
		    ArrowH.ArrowRefDropped += RefDropped;
		    ArrowH.ArrowRefRendered += ArrowH_ArrowRefRendered;
			KPenColorSizePickerTool.ToValueFactor = 0.5;
			KEraserSizePickerTool.ToValueFactor = 0.3;

			// Wrap up all events and bubbled them up
			KPenColorSizePickerTool.BrushSelected += KPenColorSizePickerTool_BrushSelected;
			KPenColorSizePickerTool.ThicknessSelected += KPenColorSizePickerTool_ThicknessSelected;
			KBrushColorSizePickerTool.BrushSelected += KBrushColorSizePickerTool_BrushSelected;
			KBrushColorSizePickerTool.ThicknessSelected += KBrushColorSizePickerTool_ThicknessSelected;
			KHighlightColorSizePickerTool.BrushSelected += KHighlighterColorSizePickerTool_BrushSelected;
			KHighlightColorSizePickerTool.ThicknessSelected += KHighlighterColorSizePickerTool_ThicknessSelected;
			KEraserSizePickerTool.PointEraserSelected += KEraserSizePickerTool_PointEraserClicked;
            KEraserSizePickerTool.StrokeEraserSelected += KEraserSizePickerTool_StrokeEraserSelected;
            KEraserSizePickerTool.EraseAllClicked += KEraserSizePickerTool_EraseAllClicked;
            KEraserSizePickerTool.EraserSizeChanged += KEraserSizePickerTool_EraserSizeChanged;

            // Texts
            KTextPickerTool.WritingRecognitionClicked += TextPickerTool_WritingRecognitionClicked;
            KTextPickerTool.TextToolClicked += TextPickerTool_TextToolClicked;
            KTextPickerTool.MathEqnToolClicked += TextPickerTool_MathEqnToolClicked;
            KTextPickerTool.MathEqnImgDropped += TextPicker_MathEqnImgDropped;

			// Drawings
			KFunctionPickerTool.FunctionSelected += FunctionPickerTool_FunctionSelected;
			// Function-picker references and arrow references share RefDropped, so both surface
			// outside as PathRefDropped.
			KFunctionPickerTool.PathRefDropped += RefDropped;
			KShapePickerTool.ShapeSelected += ShapePickerTool_ShapeSelected;
			KShapePickerTool.ShapeRecognitionClicked += ShapePickerTool_ShapeRecoClicked;
            KShapePickerTool.ArrowSelected += ShapePickerTool_ArrowSelected;

            // Extras
            KSnippingPickerTool.ScreenShotMade += SnippingPickerTool_ScreenShotMade;
            KSnippingPickerTool.CloseSubMenuEvent += KSnippingPickerTool_CloseSubMenuEvent;

            KFunctionPickerTool.PathRefRendered += KFunctionPickerTool_PathRefRendered;
        }

        private void KSnippingPickerTool_CloseSubMenuEvent(object sender, EventArgs e)
        {
            // Unlike most relays in this class, this one calls Invoke without a null check, so a
            // handler must be attached before the snipping picker asks to close its sub menu.
            CloseSubMenuEvent.Invoke(this, null);
        }

        private void KFunctionPickerTool_PathRefRendered(object sender, FrameworkElement e)
        {
            // Function-picker paths and arrow paths both surface as PathRendered with the toolbar
            // as sender. Invoke is called directly here too, so a handler must be attached.
            PathRendered.Invoke(this, e);
        }

        private void ArrowH_ArrowRefRendered(object sender, FrameworkElement e)
        {
            PathRendered.Invoke(this, e);
        }

        private void ShapePickerTool_ArrowSelected(object sender, ArrowSelectedEventArgs args)
        {
            ArrowH.IsEnabled = true;
            // The arrow takes the current shared brush and thickness, so its colour comes from
            // whichever colour picker was used last. The cast throws InvalidCastException if that
            // brush is not a SolidColorBrush.
            ArrowH.StrokeColor = ((SolidColorBrush)SelectedBrush).Color;
            ArrowH.Thickness = SelectedThickness;
            System.Console.WriteLine("ShapePickerTool_ArrowSelected:" + args.Ends.ToString());

            // echo event up
            if (ArrowSelected != null)
                ArrowSelected(this, args);
        }

        private void SnippingPickerTool_ScreenShotMade(object sender, DropLayerEventArgs args)
        {
            if (ScreenShotDropped != null)
                ScreenShotDropped(this, args);
        }

        private void ShapePickerTool_ShapeRecoClicked(object sender, EventArgs e)
        {
            if (ShapeRecognitionClicked != null)
                ShapeRecognitionClicked(this, e);
        }

        private void ShapePickerTool_ShapeSelected(object source, ShapeSelectedEventArgs args)
        {
            // Picking a regular shape turns arrow drawing off, so after a shape-picker choice only
            // one of the two modes is active.
            ArrowH.IsEnabled = false;
            // echo event up
            if (ShapeSelected != null)
                ShapeSelected(this, args);
        }

		private void FunctionPickerTool_FunctionSelected(object sender, FunctionSelectedEventArgs args)
		{
		    if (FunctionSelected != null)
		        FunctionSelected(this, args);
		}

        /// <summary>
        /// Unlike the other relays, this handler passes the original sender on instead of the
        /// toolbar. It starts the appear animation on the dropped element only after subscribers
        /// have run.
        /// </summary>
        private void TextPicker_MathEqnImgDropped(object sender, DropLayerEventArgs args)
		{
		    System.Console.WriteLine("TextPicker_MathEqnImgDropped");
			if (ObjectDropped != null)
				this.ObjectDropped(sender, args);
			AnimationHelper.AppearSmoothly(args.DroppedElement);
		}
        private void RefDropped(object sender, DropLayerEventArgs args)
        {
            System.Console.WriteLine("RefDropped");
            if (PathRefDropped != null)
                PathRefDropped(this, args);
        }

        private void TextPickerTool_TextToolClicked(object sender, EventArgs e)
		{
			if (TextToolSelected != null)
			    TextToolSelected(this, EventArgs.Empty);
		}

		private void TextPickerTool_WritingRecognitionClicked(object sender, EventArgs e)
		{
			if (WritingRecognitionClicked != null)
			    WritingRecognitionClicked(this, EventArgs.Empty);
		}

		private void TextPickerTool_MathEqnToolClicked(object sender, EventArgs e)
		{
			if (MathEqnToolDropped != null)
			    MathEqnToolDropped(this, EventArgs.Empty);
		}

		#region "Eraser Picker"
		private void KEraserSizePickerTool_PointEraserClicked(object sender, LineStyleSelectedEventArgs args)
		{
		    if (PointEraserSelected != null)
		        PointEraserSelected(this, args);
		}
        private void KEraserSizePickerTool_EraserSizeChanged(object sender, EventArgs e)
        {
            // Passing null hides and closes every picker, so a size change in the eraser picker
            // dismisses the panel.
            MakeAllPickerInvisibleExcept(null);
        }
        private void KEraserSizePickerTool_StrokeEraserSelected(object sender, EventArgs args)
        {
            if (StrokeEraserSelected != null)
                StrokeEraserSelected(this, args);
        }

        private void KEraserSizePickerTool_EraseAllClicked(object sender, EventArgs e)
		{
		    if (EraseAllClicked != null)
		        EraseAllClicked(this, EventArgs.Empty);
		}
		#endregion

		/// <summary>
		/// Relays the picker's FileImportSelectedEventArgs through FileImportSelected. That event's
		/// handler type is plain EventHandler, so subscribers receive the args typed as EventArgs.
		/// </summary>
		private void KMorePickerTool_FileImported(object sender, FileImportSelectedEventArgs args)
		{
		    if (FileImportSelected != null)
		        FileImportSelected(this, args);
		}

		#region "Extras Picker"

		/// <summary>
		/// Like the math-equation drop, this relays with the original sender and then animates the
		/// dropped element into view.
		/// </summary>
		private void ExtrasPickerTool_EyeSIGHTDropped(object sender, DropLayerEventArgs args)
		{
			if (ObjectDropped != null)
			    ObjectDropped(sender, args);
			AnimationHelper.AppearSmoothly(args.DroppedElement);
		}
		#endregion
		#endregion

		#region "Picker"
		/// <summary>
		/// A non-null ctrl is toggled: it opens if it was not visible and closes if it was, so
		/// clicking the same tool button twice shuts its picker. Every other child is hidden. A
		/// null ctrl hides all children. Vertical animated pickers are also told to Open or Close,
		/// so their animation matches the new visibility.
		/// </summary>
		public void MakeAllPickerInvisibleExcept(FrameworkElement ctrl)
		{

		if (ctrl != null)
            {
                SelectedPicker = ctrl;
            foreach (UIElement c in KPickerGrid.Children)
			{
				// invisible all controls except desired 
			if (c != ctrl)
				{
					c.Visibility = Visibility.Hidden;
					if (c is AnimationPickerVertical)
					(c as AnimationPickerVertical).Close();
				}
				else
				{
					// Example: with the pen picker hidden, a pen click makes it visible and opens
					// it with DirectionFactor -1 by default. A second pen click reaches the else
					// branch and hides it.
					if (c.Visibility != Visibility.Visible)
					{		
						c.Visibility = Visibility.Visible;
						if (c is AnimationPickerVertical)
						{
						(c as AnimationPickerVertical).DirectionFactor = PickerDirection;
						(c as AnimationPickerVertical).Open();
						}	
					}
					else
					{
						c.Visibility = Visibility.Hidden;
						if (c is AnimationPickerVertical)
						(c as AnimationPickerVertical).Close();
					}
				}

				// This runs for each IPicker child in the non-null branch, the toggled one
				// included, so opening or closing a picker clears the selection inside every
				// picker. The null branch does not deselect.
				if (c is IPicker)
				{
					(c as IPicker).DeselectAll();
				}

			}
		}
		else
		{
			// This path hides everything but leaves SelectedPicker at its last value.
			foreach (UIElement c in KPickerGrid.Children)
			{
				c.Visibility = Visibility.Hidden;
					if (c is AnimationPickerVertical)
					(c as AnimationPickerVertical).Close();
			}
		}
	}
		#region "Pen"
		/// <summary>
		/// A colour pick updates the shared brush, tints the pen button with it, relays the event,
		/// then closes all pickers. A thickness pick keeps the picker open.
		/// </summary>
		private void KPenColorSizePickerTool_BrushSelected(object sender, BrushSelectedEventArgs args)
		{
			this.SelectedBrush = args.SelectedBrush;
			this.PenBtn.Foreground = this.SelectedBrush;
			if (PenColorSelected != null)
			    PenColorSelected(this, args);

			this.MakeAllPickerInvisibleExcept(null);
		}

		/// <summary>
		/// The incoming args are not forwarded. A new args object is built from the thickness with
		/// an ellipse tip and false, the same values PenBtn_Click sends.
		/// </summary>
		private void KPenColorSizePickerTool_ThicknessSelected(object sender, LineStyleSelectedEventArgs args)
		{
			this.SelectedThickness = args.Thickness;
			if (this.PenThicknessSelected != null)
			this.PenThicknessSelected(this, new LineStyleSelectedEventArgs(this.SelectedThickness, System.Windows.Ink.StylusTip.Ellipse, false));
		}
		#endregion

		#region "Brush"
		private void KBrushColorSizePickerTool_BrushSelected(object sender, BrushSelectedEventArgs args)
		{
			this.SelectedBrush = args.SelectedBrush;
			this.BrushBtn.Foreground = this.SelectedBrush;
			if (BrushColorSelected != null)
			    BrushColorSelected(this, args);

			this.MakeAllPickerInvisibleExcept(null);
		}

		private void KBrushColorSizePickerTool_ThicknessSelected(object sender, LineStyleSelectedEventArgs args)
		{
			this.SelectedThickness = args.Thickness;
			if (this.BrushThicknessSelected != null)
			this.BrushThicknessSelected(this, new LineStyleSelectedEventArgs(this.SelectedThickness, System.Windows.Ink.StylusTip.Ellipse, false));
		}
		#endregion

		#region "Highlighter"
		/// <summary>
		/// Follows the same sequence as the pen colour handler, but tints the highlighter button
		/// and raises HighlightColorSelected.
		/// </summary>
		private void KHighlighterColorSizePickerTool_BrushSelected(object sender, BrushSelectedEventArgs args)
		{
			this.SelectedBrush = args.SelectedBrush;
			this.HighlightBtn.Foreground = this.SelectedBrush;
			if (HighlightColorSelected != null)
			    HighlightColorSelected(this, args);

			this.MakeAllPickerInvisibleExcept(null);
		}

		private void KHighlighterColorSizePickerTool_ThicknessSelected(object sender, LineStyleSelectedEventArgs args)
		{
			// Highlighter thickness is re-sent with a rectangle tip and true, where pen and brush
			// use an ellipse tip and false; HighlightBtn_Click sends the same pair.
			this.SelectedThickness = args.Thickness;
			if (this.HighlightThicknessSelected != null)
			this.HighlightThicknessSelected(this, new LineStyleSelectedEventArgs(this.SelectedThickness, System.Windows.Ink.StylusTip.Rectangle, true));
		}
		#endregion
		#endregion

		#region "NToggleButton"
		/// <summary>
		/// Makes the given toggle button the single checked one in its group. After restoring
		/// IsChecked, the button's parent is handed to NToggleButton.UncheckButtons as a Panel,
		/// which is null when the parent is of another type.
		/// </summary>
		private void HandleButtons(object sender)
		{ 
			if (sender is NToggleButton)
			{ //never ungroup a toggled button by clicking it!
				if ((sender as NToggleButton).IsChecked == false)
				{
					(sender as NToggleButton).IsChecked = true;
				}
			}
NToggleButton.UncheckButtons(((sender as System.Windows.FrameworkElement).Parent as System.Windows.Controls.Panel), sender);
}

/// <summary>
/// Each Trigger method runs the same path as a user click, with null event args, and then checks
/// the button. Because the click handler toggles the picker, calling it while that picker is
/// already visible hides it.
/// </summary>
public void TriggerHighlightButton()
{
	HighlightBtn_Click(this, null);
	HighlightBtn.IsChecked = true;
}

public void TriggerSelectButton()
{
	EditBtn_Click(this, null);
	EditBtn.IsChecked = true;
}

public void TriggerDrawButton()
{
	PenBtn_Click(this, null);
	PenBtn.IsChecked = true;
}

public void TriggerEraserButton()
{
	EraseBtn_Click(this, null);
	EraseBtn.IsChecked = true;
}

		#endregion

		#region "ObjectDropped"
		/// <summary>
		/// Lets code outside the toolbar raise ObjectDropped with the toolbar as sender, for drops
		/// it did not produce through a picker.
		/// </summary>
		public void OnObjectDropped(DropLayerEventArgs args)
		{ // echo's a event upwards so DropLayer caller can handle the upcoming dropzone graphic.
			if (ObjectDropped != null)
			    ObjectDropped(this, args);
		}

		#endregion

		#region "event"

		//called when PenBtn is clicked
		private void PenBtn_Click(object sender, RoutedEventArgs e)
		{
			// Order matters here: the picker is marked selected, its button checked, and the
			// picker toggled. Only then are its brush and thickness copied into the shared
			// properties that the events below carry.
			MixPanelTracking.Track("Pen Selected");
			KPenColorSizePickerTool.IsKPickerSelected = true;
			HandleButtons(PenBtn);

			// make picker show
			this.MakeAllPickerInvisibleExcept(KPenColorSizePickerTool);
			this.SelectedThickness = KPenColorSizePickerTool.SelectedThickness;
			this.SelectedBrush = KPenColorSizePickerTool.SelectedBrush;

			System.Console.WriteLine("Penbtn size:" + this.SelectedThickness.ToString() + ", color:" + this.SelectedBrush.ToString());

			// Raised with null event args, unlike the highlighter's EventArgs.Empty, so handlers
			// of this event must not read e.
			if (PenBtnClicked != null)
			    PenBtnClicked(this, null);

			// Make sure the intial colour is set when the palette is first opened 
			if (this.PenColorSelected != null)
			this.PenColorSelected(this, new BrushSelectedEventArgs(this.SelectedBrush));
			if (this.PenThicknessSelected != null)
			this.PenThicknessSelected(this, new LineStyleSelectedEventArgs(this.SelectedThickness, System.Windows.Ink.StylusTip.Ellipse, false));
		}

		//called when BrushBtn is clicked
		private void BrushBtn_Click(object sender, RoutedEventArgs e)
		{
			// Applies the same sequence as PenBtn_Click to the brush picker and its events.
			MixPanelTracking.Track("Brush Selected");
			KBrushColorSizePickerTool.IsKPickerSelected = true;
			HandleButtons(BrushBtn);

			// make picker show
			this.MakeAllPickerInvisibleExcept(KBrushColorSizePickerTool);
			this.SelectedThickness = KBrushColorSizePickerTool.SelectedThickness;
			this.SelectedBrush = KBrushColorSizePickerTool.SelectedBrush;

			System.Console.WriteLine("Brushbtn size:" + this.SelectedThickness.ToString() + ", color:" + this.SelectedBrush.ToString());

			if (BrushBtnClicked != null)
			    BrushBtnClicked(this, null);
			
			// Make sure the intial colour is set when the palette is first opened 
			if (this.BrushColorSelected != null)
			this.BrushColorSelected(this, new BrushSelectedEventArgs(this.SelectedBrush));
			if (this.BrushThicknessSelected != null)
			this.BrushThicknessSelected(this, new LineStyleSelectedEventArgs(this.SelectedThickness, System.Windows.Ink.StylusTip.Ellipse, false));
		}

		//called when the HighlighterBtm is clicked
		private void HighlightBtn_Click(object sender, RoutedEventArgs e)
		{
			// Applies the same sequence again for the highlighter, except that the thickness event
			// carries a rectangle tip and true.
			MixPanelTracking.Track("Highlighter Selected");
			KHighlightColorSizePickerTool.IsKPickerSelected = true;
			HandleButtons(HighlightBtn);

			// make picker show
			this.MakeAllPickerInvisibleExcept(KHighlightColorSizePickerTool);
			this.SelectedThickness = KHighlightColorSizePickerTool.SelectedThickness;
			this.SelectedBrush = KHighlightColorSizePickerTool.SelectedBrush;

			System.Console.WriteLine("Highlightbtn size:" + this.SelectedThickness.ToString() + ", color:" + this.SelectedBrush.ToString());

			if (HighlightBtnClicked != null)
			    HighlightBtnClicked(this, EventArgs.Empty);
			
			// Make sure the intial colour is set when the palette is first opened 
			if (this.HighlightColorSelected != null)
			this.HighlightColorSelected(this, new BrushSelectedEventArgs(this.SelectedBrush));
			if (this.HighlightThicknessSelected != null)
			this.HighlightThicknessSelected(this, new LineStyleSelectedEventArgs(this.SelectedThickness, System.Windows.Ink.StylusTip.Rectangle, true));
		}

		//called when the EraseBtn is clicked
		private void EraseBtn_Click(object sender, RoutedEventArgs e)
		{
		MixPanelTracking.Track("Eraser Selected");
            // Erasing ends arrow drawing. After the eraser picker is toggled, TriggerEraser is
            // called on it even when the toggle has just hidden it.
            ArrowH.IsEnabled = false;
            HandleButtons(EraseBtn);
			
			// make picker show
			this.MakeAllPickerInvisibleExcept(KEraserSizePickerTool);
				KEraserSizePickerTool.TriggerEraser();
		}

	
		//called when the EditBtn is clicked
		private void EditBtn_Click(object sender, RoutedEventArgs e)
		{
		// Selection mode turns arrow drawing off and closes every picker before SelectBtnClicked
		// is raised, so no picker stays shown.
		MixPanelTracking.Track("Selection Clicked");
            ArrowH.IsEnabled = false;
            HandleButtons(EditBtn);
            //Deselect any toolbar selections
            this.MakeAllPickerInvisibleExcept(null);

            
            if (SelectBtnClicked != null)
			    SelectBtnClicked(this, EventArgs.Empty);
		}

		//called when the Texts(Text) is clicked
		private void TextsBtn_Click(object sender, RoutedEventArgs e)
		{
			// Opening the text picker also checks its writing-recognition button and raises
			// WritingRecognitionClicked directly, so that event needs a subscriber. It fires on
			// every click, including the click that hides the picker.
			HandleButtons(TextsBtn);
			
			// make picker show
			this.MakeAllPickerInvisibleExcept(KTextPickerTool);
			//Generate writing recognition automatically
			KTextPickerTool.WritingRecoInputBtn.IsChecked = true;
			WritingRecognitionClicked(this, EventArgs.Empty);
		}

		//called when the Function(Geometry) is clicked
		private void GeometryBtn_Click(object sender, RoutedEventArgs e)
		{
			// Only toggles the function picker; nothing is raised until a function is chosen or a
			// reference is dropped.
			HandleButtons(GeometryBtn);

			// make picker show
			this.MakeAllPickerInvisibleExcept(this.KFunctionPickerTool);
		}

		//called when the Shape(Geometry) is clicked
		private void ShapesBtn_Click(object sender, RoutedEventArgs e)
		{
			HandleButtons(ShapesBtn);

			// make picker show
			this.MakeAllPickerInvisibleExcept(this.KShapePickerTool);
			// Mirrors the text button: the drawing-recognition button is checked and
			// ShapeRecognitionClicked is raised without a null check, passing the routed event
			// args through.
			KShapePickerTool.DrawingRecoInputBtn.IsChecked = true;
			ShapeRecognitionClicked(this, e);
		}
		//called when the Snipping(Geometry) is clicked
		private void SnippingBtn_Click(object sender, RoutedEventArgs e)
		{
			HandleButtons(SnippingBtn);

			// make picker show
			this.MakeAllPickerInvisibleExcept(KSnippingPickerTool);
		}
		private void ImportBtn_Click(object sender, RoutedEventArgs e)
		{
			// Import closes every picker and raises FileImportSelected with empty args; no file is
			// chosen in this class.
			MixPanelTracking.Track("Import Clicked");
			HandleButtons(ImportBtn);

			//Deselect any toolbar selections
			this.MakeAllPickerInvisibleExcept(null);

            
                if (this.FileImportSelected != null)
                FileImportSelected(this, EventArgs.Empty);
		}
		
		#endregion
	}
}
