/*
 * A draggable widget whose main button shows a ring of sub buttons; clicking a sub button builds a
 * new Ruler, Protractor or Compass, centers it on the screen and passes it to listeners through
 * FunctionSelected. Dragging uses the root window's preview mouse events: MainBtn's Hovered event
 * turns moving on, each move shifts the widget by the pointer delta from LastPosition, and any
 * mouse up turns it off. Drop events from the current tool instances are forwarded through
 * PathRefDropped with this widget as the sender.
 */
using TELVAREN.QUATELOR.ScratchPad.Toolbars.Picker.EventArguments;
using TELVAREN.QUATELOR.ScratchPad.Widgets.Tools;
using TELVAREN.WPF.Controls.Buttons;
using TELVAREN.WPF.Controls.DropLayer;
using TELVAREN.WPF.Controls.Helpers;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace TELVAREN.QUATELOR.ScratchPad.Widgets
{
    /// <summary>
    /// Interaction logic for GeoToolWidget.xaml
    /// </summary>
    public partial class GeoToolWidget : UserControl
    {
        public event FunctionSelectedEventHandler FunctionSelected;

        //Functional sub widgets
        private Ruler RulerFunc;
        private Protractor ProtractorFunc;
        private Compass CompassFunc;



        //some coordinate system properties
        protected Point LastPosition;
        /// <summary>
        /// True from MainBtn's Hovered event until the next mouse up anywhere in the root window.
        /// </summary>
        bool DoMove;
        Window RootWindow;
        /// <summary>
        /// Horizontal offset passed to every tool constructor.
        /// </summary>
        int Offset;

        //A defined event for handling
        public event DropLayerEventHandler PathRefDropped;

        //construct/instantiate a new geometry tool widget
        public GeoToolWidget(Window root)
        {
            InitializeComponent();
            // Half the width difference, negated, in integer arithmetic since it is stored as an
            // int; for example ResizedWidth 2000 and ScreenWidth 1920 give -(80)/2 = -40.
            Offset = -(StaticHelper.ResizedWidth - StaticHelper.ScreenWidth) / 2;
            RootWindow = root;
            // Runs after InitializeComponent so that the SubWidgets children exist to be placed.
            Align();
            MainBtn.Hovered += MainBtn_Hovered ;
            // The handlers sit on the root window's preview events, so a drag keeps tracking after
            // the pointer leaves this widget.
            RootWindow.PreviewMouseMove += RootWindow_MouseMove;
            RootWindow.PreviewMouseUp += RootWindow_MouseUp;
            RootWindow.PreviewMouseDown += RootWindow_MouseDown;
        }

        //Events for internal operation
        private void RootWindow_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Sets the base point for the first delta of the next drag.
            LastPosition = e.GetPosition(RootWindow);
        }

        private void RootWindow_MouseUp(object sender, MouseButtonEventArgs e)
        {
            DoMove = false;
        }

        private void RootWindow_MouseMove(object sender, MouseEventArgs e)
        {
            if (DoMove)
            {
                Point newpos = e.GetPosition(RootWindow);
                // Only the change since the last event is passed, and LastPosition then moves
                // forward; for example, a press at (100,100) and a move to (110,95) pass (10,-5).
                TransformHelper.Transform(this, newpos.X - LastPosition.X, newpos.Y - LastPosition.Y);
                LastPosition = newpos;
            }
        }

        private void MainBtn_Hovered(object sender, EventArgs e)
        {
            DoMove = true;
        }

        private void MainBtn_Releasing(object sender, EventArgs e)
        {
            // When the release happens over a sub button's Image, that button's Click is raised,
            // so press, slide and release picks a tool in one gesture; the ring is hidden in every
            // case.
            if (e is MouseButtonEventArgs)
            {
                var position = (e as MouseButtonEventArgs).GetPosition(this);
                var obj = this.InputHitTest(position);
                if (obj!=null && obj is Image)
                {
                    var win = obj as FrameworkElement;
                    if (win.Parent is NButton)
                    {                        
                        (win.Parent as NButton).RaiseEvent(new RoutedEventArgs(NButton.ClickEvent));
                    }
                }
            }
            SubWidgets.Visibility = System.Windows.Visibility.Hidden;
        }

        private void MainBtn_Pressing(object sender, EventArgs e)
        {
            SubWidgets.Visibility = System.Windows.Visibility.Visible;
        }

       
        private void Align()
        {
            if (SubWidgets.Children.Count > 0)
            {
                int childrenCount = SubWidgets.Children.Count;
                // The ring is split into equal angles in degrees; "PI" holds 2π, so dividing by
                // 360 and multiplying by it converts to radians. With three children a is 120 and
                // the angles are -60, 60 and 180, giving about (40,-69.3), (40,69.3) and (-80,0)
                // at radius 80.
                double a = (360.0 / childrenCount);
                int radius = 80;
                double PI = 2 * Math.PI;                
                Point start = new Point(0, 0);
                // Starting at 1 puts the last child at 180 degrees, on the left of the start
                // point.
                int i = 1;

                foreach (FrameworkElement child in SubWidgets.Children)
                {

                    //X = a + rcosø,Y = b + rsinø
                    Point newpos = new Point(Math.Cos((a * i - 180) / 360 * PI) * radius + start.X,
                                            Math.Sin((a * i - 180) / 360 * PI) * radius + start.Y);
                    TransformHelper.Transform(child, newpos.X, newpos.Y);
                    i++;
                }
            }
        }

        private void ProtractorFunc_CircleRefDropped(object sender, DropLayerEventArgs args)
        {
            if (PathRefDropped != null)
                PathRefDropped(this, args);
        }

        private void RulerFunc_LineRefDropped(object sender, DropLayerEventArgs args)
        {
            if (PathRefDropped != null)
                PathRefDropped(this, args);
        }

        private void CompassFunc_CircleRefDropped(object sender, DropLayerEventArgs args)
        {
            if (PathRefDropped != null)
                PathRefDropped(this, args);
        }

        private void RulerBtn_Click(object sender, RoutedEventArgs e)
        {
            // Detaches the previous instance before it is replaced, so it no longer forwards
            // drops; each click makes a fresh tool.
            if (RulerFunc != null)
                RulerFunc.LineRefDropped -= RulerFunc_LineRefDropped;
            RulerFunc = new Ruler(Offset);
            RulerFunc.LineRefDropped += RulerFunc_LineRefDropped;
            ResetTransform(RulerFunc);

            if (FunctionSelected != null)
                FunctionSelected(this,new FunctionSelectedEventArgs(RulerFunc));


        }

        private void ProtractorBtn_Click(object sender, RoutedEventArgs e)
        {
            if (ProtractorFunc != null)
                ProtractorFunc.CircleRefDropped -= ProtractorFunc_CircleRefDropped;
            ProtractorFunc = new Protractor(Offset);
            ProtractorFunc.CircleRefDropped += ProtractorFunc_CircleRefDropped;
            ResetTransform(ProtractorFunc);
            if (FunctionSelected != null)
                FunctionSelected(this, new FunctionSelectedEventArgs(ProtractorFunc));

        }

        private void CompassBtn_Click(object sender, RoutedEventArgs e)
        {
            if (CompassFunc != null)
                CompassFunc.CircleRefDropped -= CompassFunc_CircleRefDropped;
            CompassFunc = new Compass(Offset);
            CompassFunc.CircleRefDropped += CompassFunc_CircleRefDropped;           
            ResetTransform(CompassFunc);
            if (FunctionSelected != null)
                FunctionSelected(this, new FunctionSelectedEventArgs(CompassFunc));
        }

        private void ResetTransform(FrameworkElement e)
        {            
            // Clearing to identity first makes the centering absolute instead of adding it to an
            // earlier transform.
            e.RenderTransform = Transform.Identity;
            
            // Centers the tool; for example, ScreenWidth 1920 and Width 400 give an X of 760.
            TransformHelper.Transform(e,
                                       (StaticHelper.ScreenWidth - e.Width) / 2,
                                       (StaticHelper.ScreenHeight - e.Height) / 2);
            MainBtn.IsChecked = false;
        }

        /// <summary>
        /// Checking and unchecking show and hide the ring in the same way as pressing and releasing
        /// do.
        /// </summary>
        private void MainBtn_Checked(object sender, RoutedEventArgs e)
        {
            SubWidgets.Visibility = System.Windows.Visibility.Visible;
        }

        private void MainBtn_Unchecked(object sender, RoutedEventArgs e)
        {
            SubWidgets.Visibility = System.Windows.Visibility.Hidden;
        }
    }
}
