/*
 * Builds a window whose drawing surface stacks a composition canvas, an ink layer, an empty grid
 * and an empty canvas inside RootGrid. The owning window is kept so that releasing a mouse button
 * or lifting a touch anywhere on this window passes it to WindowHelper.SetTopMost. When this
 * window itself is activated, it passes itself to WindowHelper.SetDeactivated and then to
 * SetTopMost, in that order. Clear wipes only the ink layer; items on the composition canvas are
 * left in place.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using TELVAREN.QUATELOR.ScratchPad.Composition;
using TELVAREN.QUATELOR.ScratchPad.DropLayer;
using TELVAREN.Utils.WinAPI;

namespace TELVAREN.QUATELOR.ScratchPad.Toolbars.Annotation
{
    /// <summary>
    /// Interaction logic for AnnotationBackground.xaml
    /// </summary>
    public partial class AnnotationBackground : Window
    {
        #region Members

        private Window ParentWindow;

        public InkLayer Ink;

        public INCanvas QUATELORCanvas;
        public Canvas TopCanvas;
        public Grid TopGrid;

        #endregion

        public AnnotationBackground(Window parent)
        {
            InitializeComponent();

            // The canvas receives this window as its owner. Its item canvas and base grid are both
            // set to transparent, so neither paints a background of its own.
            QUATELORCanvas = new NCanvas(this);
            QUATELORCanvas.ItemCanvas.Background = System.Windows.Media.Brushes.Transparent;
            QUATELORCanvas.BaseGrid.Background = System.Windows.Media.Brushes.Transparent;

            TopGrid = new Grid();
            TopGrid.VerticalAlignment = VerticalAlignment.Stretch;
            TopGrid.HorizontalAlignment = HorizontalAlignment.Stretch;

            TopCanvas = new Canvas();
            TopCanvas.VerticalAlignment = VerticalAlignment.Stretch;
            TopCanvas.HorizontalAlignment = HorizontalAlignment.Stretch;

            Ink = new InkLayer();
            Ink.DeleteStrokeOnRelease = false;
            Ink.DropEnabled = false;
            Ink.Background = System.Windows.Media.Brushes.Transparent;

            MouseUp += AnnotationBackground_MouseUp;
            TouchUp += AnnotationBackground_TouchUp;

            ParentWindow = parent;

            // Children are added in z-order, so each later child renders above the earlier ones:
            // the canvas base grid at the bottom, then the ink, then TopGrid, with TopCanvas on
            // top.
            RootGrid.Children.Add(QUATELORCanvas.BaseGrid);
            RootGrid.Children.Add(Ink);
            RootGrid.Children.Add(TopGrid);
            RootGrid.Children.Add(TopCanvas);
        }

        void AnnotationBackground_TouchUp(object sender, System.Windows.Input.TouchEventArgs e)
        {
            WindowHelper.SetTopMost(ParentWindow);
        }

        void AnnotationBackground_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            WindowHelper.SetTopMost(ParentWindow);
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);

            WindowHelper.SetDeactivated(this);
            WindowHelper.SetTopMost(this);
        }

         #region Public Methods
        public void Clear()
        {
            Ink.Clear();
        }
        #endregion
    }
}
