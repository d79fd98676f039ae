using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using TELVAREN.WPF.Controls.Player.PlaceHolder;

namespace TELVAREN.WPF.Controls.Player
{
    /// <summary>
    /// Panel of a 3-D model file: shows the model's XAML content when it has one, else the file name
    /// </summary>
    public class _3DViewer : ClosableVideo
    {
        private PlayerBorder Frame;

        /// <summary>
        /// With null xaml the panel shows the file name instead. A null path gives an empty name.
        /// </summary>
        public _3DViewer(FrameworkElement xaml, string path) : base(path)
        {
            Frame = new PlayerBorder();
            Frame.Width = 640;
            Frame.Height = 480;
            Content = Frame;

            if (xaml != null)
            {
                Frame.PlayerContent.Children.Add(xaml);
            }
            else
            {
                Frame.PlayerContent.Children.Add(new TextBlock
                {
                    Text = System.IO.Path.GetFileName(path ?? ""),
                    Foreground = Brushes.White,
                    FontSize = 18,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center
                });
            }
            // Closing the frame closes the whole panel.
            Frame.Closed += (s, e) => Close();
        }

        /// <summary>
        /// Nothing is freed here. The model content belongs to the caller.
        /// </summary>
        public override void OnDeleted()
        {
        }

        public override void Release()
        {
            Frame.Release();
        }

        protected override VideoPlaceHolder CreatePlaceHolder(string path)
        {
            return new _3DViewerPlaceHolder(path);
        }
    }
}
