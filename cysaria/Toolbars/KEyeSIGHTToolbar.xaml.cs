/*
 * Opens and manages a single EyeSIGHTInterface player from a toolbar button or from the camera
 * picker tool, and manages the visibility of the pickers in KPickerGrid. Both triggers lead to
 * VideoCameraBtn_Clicked, which collapses every picker, creates the player if none is open,
 * subscribes to its Closed, ImageDropped and PIP events, centres it and raises FunctionSelected so
 * a host can place it before playback starts. The EyeSIGHT field is the shared state: it is
 * non-null while a player is open and reset by EyeSIGHT_Closed, which also unchecks the toolbar
 * button so the next click opens a new player. Drops from the player and from pickers are
 * re-raised through the toolbar's own events.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using TELVAREN.WPF.Controls.Composition;
using TELVAREN.WPF.Controls.Buttons;
using TELVAREN.WPF.Controls.Interfaces;
using TELVAREN.WPF.Controls.DropLayer;
using log4net;
using TELVAREN.QUATELOR.ScratchPad.Toolbars.Picker;
using TELVAREN.QUATELOR.ScratchPad.Toolbars.Picker.EventArguments;
using TELVAREN.QUATELOR.ScratchPad.Composition;

namespace TELVAREN.QUATELOR.ScratchPad.Toolbars
{
    /// <summary>
    /// Interaction logic for KEyeSIGHTToolbar.xaml
    /// </summary>
    public partial class KEyeSIGHTToolbar : UserControl, INotDeleteable, ICanIgnoreTransform
    {
        #region Member Variables

        protected static readonly ILog log = LogManager.GetLogger(typeof(KEyeSIGHTToolbar));
        /// <summary>
        /// Null while no player is open; assigned in VideoCameraBtn_Clicked and cleared in
        /// EyeSIGHT_Closed.
        /// </summary>
        public TELVAREN.WPF.Controls.Player.EyeSIGHTInterface EyeSIGHT;
        private FrameworkElement SelectedPicker = null;
        private INCanvas _QUATELORCanvas;
        Window _RootWindow;
        /// <summary>
        /// Set while a player is being built so a second request arriving during construction
        /// returns early.
        /// </summary>
        bool IsOpening;
        #endregion

        #region Properties 
        /// <summary>
        /// Copied into each AnimationPicker's DirectionFactor just before that picker opens.
        /// </summary>
        public int PickerDirection { get; set; } = -1;


        public HorizontalAlignment HorizontalPosition { get; set; }
        public VerticalAlignment VerticalPosition { get; set; }
        public INCanvas QUATELORCanvas 
        {
            get { return _QUATELORCanvas; }
            set
            {
                // Null assignments are ignored, so once a canvas has been set it cannot be cleared
                // through this property.
                if (value != null)
                {
                    _QUATELORCanvas = value;
                }
            }
        }

        public Window RootWindow
        {
            get { return _RootWindow; }
            set { _RootWindow = value;  }
        }

        public bool IsTransformAllowed
        {
            // Always reports false; assigned values are discarded.
            get { return false; }
            set { }
        }

        public event DropLayerEventHandler EyeSIGHTImageDropped;
        public event DropLayerEventHandler EyeSIGHTInterfaceDropped;
        public event FunctionSelectedEventHandler FunctionSelected;
        public event DropLayerEventHandler ObjectDropped;
        #endregion

        #region Constructors

        public KEyeSIGHTToolbar()
        {
            InitializeComponent();

            HorizontalPosition = HorizontalAlignment.Right;
            VerticalPosition = VerticalAlignment.Center;

            // The camera picker tool's click goes through the same opening path as the toolbar
            // button.
            KCameraPickerTool.VideoCameraBtnClicked += VideoCameraBtn_Clicked;
        }

        private void ExtrasPickerTool_EyeSIGHTDropped(object sender, DropLayerEventArgs args)
        {
            // Forwards the picker's own sender rather than this toolbar, then fades the dropped
            // element in.
            if (ObjectDropped != null)
                ObjectDropped(sender, args);

            WPF.Controls.Helpers.AnimationHelper.AppearSmoothly(args.DroppedElement);

        }

        #endregion

        #region EventHandling

        private void EyeSIGHT_ImageDropped(object sender, DropLayerEventArgs args)
        {
            System.Console.WriteLine("EyeSIGHT_ImageDropped");

            if(EyeSIGHTImageDropped!=null)
            {
                EyeSIGHTImageDropped(this, args);
            }
        }

        private void EyeSIGHT_PipModeEvt(object sender, bool pipModeEvt)
        {
            double left;
            double top;

            // With PIP on and, for example, ScreenWidth 1920 and a desired width of 400, left =
            // 1920 - 200 - 14 = 1706 and top = 60.
            if (pipModeEvt)
            {
                // send player in top right corner
                EyeSIGHT.ResetToDefaultSizeAndPosition();
                EyeSIGHT.RenderTransform.Transform(new Point());
                left = TELVAREN.WPF.Controls.Helpers.StaticHelper.ScreenWidth - (EyeSIGHT.DesiredSize.Width / 2) - 14;
                top = 60;
                System.Console.WriteLine("EyeSIGHT_PipModeEvt on new position x:" + left.ToString() + " y:" + top.ToString());
            }
            else
            {
                EyeSIGHT.ResetToDefaultSizeAndPosition();
                EyeSIGHT.RenderTransform.Transform(new Point());
                // With PIP off, 1920x1080 and a 400x300 player, left = 960 - 400 = 560 and top =
                // 540 - 300 = 240.
                left = (TELVAREN.WPF.Controls.Helpers.StaticHelper.ScreenWidth / 2) - EyeSIGHT.DesiredSize.Width;
                top = (TELVAREN.WPF.Controls.Helpers.StaticHelper.ScreenHeight / 2) - EyeSIGHT.DesiredSize.Height;
                System.Console.WriteLine("EyeSIGHT_PipModeEvt off new position x:" + left.ToString() + " y:" + top.ToString());
            }

            TELVAREN.WPF.Controls.Helpers.TransformHelper.Transform(EyeSIGHT, left, top);
        }
        #endregion

        public bool IsExpanded = true;
        /// <summary>
        /// Given a control, toggles it (opening it if hidden, closing it if already visible) and
        /// collapses and closes every other picker; given null, collapses and closes every picker.
        /// </summary>
        private void MakeAllPickerInvisibleExcept(FrameworkElement ctrl)
        {
            if (ctrl != null)
            {
                SelectedPicker = ctrl;
                foreach (UIElement uie in KPickerGrid.Children)
                {
                    if (uie != ctrl)
                    {
                        uie.Visibility = Visibility.Collapsed;
                        if (uie is AnimationPicker)
                            (uie as AnimationPicker).Close();
                    }
                    else //we have the picked control
                    {
                        if (uie.Visibility != System.Windows.Visibility.Visible)
                        {
                            uie.Visibility = Visibility.Visible;
                            if (uie is AnimationPicker)
                            {
                                (uie as AnimationPicker).DirectionFactor = this.PickerDirection;
                                (uie as AnimationPicker).Open();
                            }
                        }
                        else
                        {
                            uie.Visibility = Visibility.Collapsed;
                            if (uie is AnimationPicker)
                                (uie as AnimationPicker).Close();
                        }
                    }

                    // DeselectAll runs on every IPicker in the grid, including the one just
                    // toggled.
                    if (uie is IPicker)
                    {
                        (uie as IPicker).DeselectAll();
                    }
                }
            }
            else
            {
                foreach (UIElement uie in KPickerGrid.Children)
                {
                    uie.Visibility = Visibility.Collapsed;
                    if (uie is AnimationPicker)
                        (uie as AnimationPicker).Close();

                }
            }
        }

        /// <summary>
        /// Keeps a toggle button checked instead of letting a click clear it, then unchecks its
        /// siblings; the sender must be a FrameworkElement, and its Parent is passed as a Panel.
        /// </summary>
        private void HandleButtons(Object sender)
        {
            if (sender is KToggleButton)
            {
                if ((sender as KToggleButton).IsChecked == false)
                {
                    (sender as KToggleButton).IsChecked = true; //dont uncheck it, never
                }
            }
            TELVAREN.WPF.Controls.Buttons.KToggleButton.UncheckButtons((sender as FrameworkElement).Parent as Panel, sender, new object[0]);
        }

        #region Public Methods
        public void OnObjectDropped(DropLayerEventArgs args)
        {
            if (ObjectDropped != null)
                ObjectDropped(this, args);
        }
        #endregion

        #region Private Member Functions

        /// <summary>
        /// Clears every NRadioButton directly inside ExpandUtilsGrid; other child types are
        /// skipped.
        /// </summary>
        private void UnCheckAllButtons()
        {
            foreach (var child in ExpandUtilsGrid.Children)
            {
                if (child is NRadioButton)
                {
                    ((NRadioButton)child).IsChecked = false;
                }
            }
        }

        private void EyeSIGHTBtn_Click(object sender, RoutedEventArgs e)
        {
            HandleButtons(EyeSIGHTBtn);
            // Reuses the camera-click path, passing null event args, which that handler does not
            // read.
            VideoCameraBtn_Clicked(this, null);
        }

        #endregion

        private void VideoCameraBtn_Clicked(object sender, EventArgs e)
        {
            // Pickers are collapsed even when a player is already open and the method returns
            // straight afterwards.
            MakeAllPickerInvisibleExcept(null);

            // Only one player at a time; a second request while one exists or is being built does
            // nothing.
            if (this.EyeSIGHT != null || IsOpening)
                return;

            IsOpening = true;
            this.EyeSIGHT = new TELVAREN.WPF.Controls.Player.EyeSIGHTInterface();
            EyeSIGHT.SetScaleThumb(true);

            EyeSIGHT.Closed += EyeSIGHT_Closed;
            EyeSIGHT.ImageDropped += EyeSIGHT_ImageDropped;
            EyeSIGHT.OnPipModeEvt += EyeSIGHT_PipModeEvt;

            // The player gets a fresh MatrixTransform before it is centred and moved.
            EyeSIGHT.RenderTransform = new MatrixTransform();

            FrameworkElement anchor = this.EyeSIGHT;
            // If the player already sits inside a GroupCanvas, the topmost group is centred
            // instead of the player alone.
            if (EyeSIGHT.Parent != null)
            {
                if (EyeSIGHT.Parent is GroupCanvas)
                    anchor = GroupCanvas.GetTopMostGroupParent(EyeSIGHT.Parent as GroupCanvas);
            }
            TELVAREN.WPF.Controls.Helpers.TransformHelper.TransformToCenter(anchor, new Size(TELVAREN.WPF.Controls.Helpers.StaticHelper.ScreenWidth, TELVAREN.WPF.Controls.Helpers.StaticHelper.ScreenHeight));

            // Subscribers receive the new player in the event args, so they can insert it into the
            // visual tree.
            if (FunctionSelected != null)
                FunctionSelected(this, new TELVAREN.QUATELOR.ScratchPad.Toolbars.Picker.EventArguments.FunctionSelectedEventArgs(this.EyeSIGHT));

            // The topmost element is looked up after FunctionSelected, so any parent the handlers
            // attached the player to is taken into account; when none is found, HookParent stays
            // unset.
            FrameworkElement parentR = TELVAREN.WPF.Controls.Helpers.VisualHierarchyHelper.GetTopMostElement(this.EyeSIGHT);
            if (parentR != null)
            {
                EyeSIGHT.HookParent = parentR;
            }

            EyeSIGHT.Play();

            IsOpening = false;
        }

        private void EyeSIGHT_Closed(object sender, EventArgs e)
        {
            if (this.EyeSIGHT != null)
            {
                // Disposing and nulling the field lets the next click create a new player, and
                // unchecking the button keeps the toolbar in step.
                this.EyeSIGHT.Dispose();
            }
            this.EyeSIGHT = null;
            this.EyeSIGHTBtn.IsChecked = false;
        }
    }
}
