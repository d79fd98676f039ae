/*
 * Lets the user choose a board background and hands it to subscribers as a Brush. Each of the
 * three buttons builds a brush: an imported image, a square-cell grid or a set of horizontal
 * lines. The button stores that brush in SelectedBrush and then raises BrushSelected with it, so
 * at the moment of each event SelectedBrush holds the brush being sent. The two pattern brushes
 * are built from scratch on every click, so each grid event carries a new brush instance.
 */
using TELVAREN.QUATELOR.ScratchPad.Language;
using TELVAREN.QUATELOR.ScratchPad.Toolbars.Picker.EventArguments;
using TELVAREN.Utils.IO;
using TELVAREN.WPF.Controls.Buttons;
using TELVAREN.WPF.Controls.Helpers;
using TELVAREN.WPF.Controls.IO;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace TELVAREN.QUATELOR.ScratchPad.Toolbars.Picker
{
    /// <summary>
    /// Interaction logic for BackgroundPicker.xaml
    /// </summary>
    public partial class BackgroundPicker : AnimationPicker
    {
        /// <summary>
        /// Raised only after SelectedBrush has been updated; nothing is raised when the import is
        /// cancelled or yields no image.
        /// </summary>
        public event BrushSelectedEventHandler BrushSelected;

        public Brush SelectedBrush { get; set; }

        public BackgroundPicker()
        {
            InitializeComponent();
        }

        private void ImportBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A null or empty name means the dialog closed without a choice, so the current
                // brush is kept and no event is raised.
                string fileName = FileImporter.GetFilenameFromDialog(FileTypes.Image);
                if (string.IsNullOrEmpty(fileName))
                {
                    return;
                }

                // Only an Image result is used; any other result leaves the selection unchanged
                // and shows no message. The image's Source becomes the brush.
                if (FileImporter.ImportImage(fileName) is Image image)
                {
                    SelectedBrush = new ImageBrush(image.Source);
                    if (BrushSelected != null)
                    {
                        BrushSelected.Invoke(this, new BrushSelectedEventArgs(SelectedBrush));
                    }
                }
            }
            catch (Exception)
            {
                // Any exception from the dialog, the import or a subscriber's handler ends here as
                // a localized warning box. SelectedBrush may already have changed if a handler
                // threw.
                MessageBox.Show(LangSource.Get("CouldNotOpen"),
                                LangSource.Get("CouldNotOpenCaption"),
                                MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        private void GridBtn_Click(object sender, RoutedEventArgs e)
        {
            Brush bg = CreateGridBrush();
            SelectedBrush = bg;
            if (BrushSelected != null)
            {
                BrushSelected.Invoke(this, new BrushSelectedEventArgs(SelectedBrush));
            }

        }

        private void LineGridBtn_Click(object sender, RoutedEventArgs e)
        {
            Brush bg = CreateLineGridBrush();
            SelectedBrush = bg;
            if (BrushSelected != null)
            {
                BrushSelected.Invoke(this, new BrushSelectedEventArgs(SelectedBrush));
            }
        }

        /// <summary>
        /// The 100×100 tile is a dark gray square almost fully covered by a white-filled rectangle.
        /// Only a 0.5-unit strip on the top and left and a 1-unit strip on the right and bottom
        /// stay dark, and when tiles repeat these strips form the grid lines.
        /// </summary>
        private Brush CreateGridBrush()
        {
            DrawingBrush brush = new DrawingBrush();
            GeometryDrawing background = new GeometryDrawing(
                new SolidColorBrush(Color.FromArgb(255, 30, 30, 30)),
                null,
                new RectangleGeometry(new Rect(0, 0, 100, 100)));

            GeometryGroup lineGeometryGroup = new GeometryGroup();
            lineGeometryGroup.Children.Add(new RectangleGeometry(new Rect(0.5, 0.5, 98.5, 98.5)));

            GeometryDrawing lines = new GeometryDrawing(Brushes.White, null, lineGeometryGroup);

            DrawingGroup checkerboardDrawingGroup = new DrawingGroup();
            checkerboardDrawingGroup.Children.Add(background);
            checkerboardDrawingGroup.Children.Add(lines);

            brush.Drawing = checkerboardDrawingGroup;

            // The viewport is relative to the painted area, so scaling its height by the screen
            // aspect ratio gives square cells on a surface shaped like the screen. Example: at
            // 1920×1080 the ratio is about 1.78 and the tile is 0.03 by about 0.053, which is 57.6
            // by 57.6 pixels on a full-screen surface.
            double ratio = (double)StaticHelper.ScreenWidth / (double)StaticHelper.ScreenHeight;
            double d = 0.03;
            brush.Viewport = new Rect(0, 0, d, d * ratio);
            brush.TileMode = TileMode.Tile;
            // Uniform keeps the square drawing undistorted inside a tile that may not be exactly
            // square.
            brush.Stretch = Stretch.Uniform;

            return brush;
        }

        /// <summary>
        /// Five white-filled bands over the dark square leave 1-unit dark gaps at 19, 39, 59 and
        /// 79. The last band reaches 100, so no gap sits at the tile's bottom edge.
        /// </summary>
        private Brush CreateLineGridBrush()
        {
            DrawingBrush brush = new DrawingBrush();
            GeometryDrawing background = new GeometryDrawing(
                new SolidColorBrush(Color.FromArgb(255, 30, 30, 30)),
                null,
                new RectangleGeometry(new Rect(0, 0, 100, 100)));

            GeometryGroup lineGeometryGroup = new GeometryGroup();
            lineGeometryGroup.Children.Add(new RectangleGeometry(new Rect(0, 0, 100, 19)));
            lineGeometryGroup.Children.Add(new RectangleGeometry(new Rect(0, 20, 100, 19)));
            lineGeometryGroup.Children.Add(new RectangleGeometry(new Rect(0, 40, 100, 19)));
            lineGeometryGroup.Children.Add(new RectangleGeometry(new Rect(0, 60, 100, 19)));
            lineGeometryGroup.Children.Add(new RectangleGeometry(new Rect(0, 80, 100, 20)));

            GeometryDrawing lines = new GeometryDrawing(Brushes.White, null, lineGeometryGroup);

            DrawingGroup checkerboardDrawingGroup = new DrawingGroup();
            checkerboardDrawingGroup.Children.Add(background);
            checkerboardDrawingGroup.Children.Add(lines);

            brush.Drawing = checkerboardDrawingGroup;

            // This viewport ignores the screen ratio. Each tile is a tenth of the width and 16% of
            // the height of the painted area, and with the default Fill stretch the bands are
            // scaled to that size.
            brush.Viewport = new Rect(0, 0, 0.1, 0.16);

            brush.TileMode = TileMode.Tile;

            return brush;
        }
    }
}
