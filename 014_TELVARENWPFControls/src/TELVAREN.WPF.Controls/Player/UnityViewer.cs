using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using TELVAREN.WPF.Controls.Player.PlaceHolder;

namespace TELVAREN.WPF.Controls.Player
{
    /// <summary>
    /// Panel of a Unity3D file; the Unity player is not part of the program, so the panel shows the file name
    /// </summary>
    public class UnityViewer : ClosableVideo
    {
        private PlayerBorder Frame;

        public UnityViewer(string path) : base(path)
        {
            Frame = new PlayerBorder();
            Frame.Width = 640;
            Frame.Height = 480;
            Content = Frame;

            Frame.PlayerContent.Children.Add(new TextBlock
            {
                Text = System.IO.Path.GetFileName(path ?? ""),
                Foreground = Brushes.White,
                FontSize = 18,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            });
            Frame.Closed += (s, e) => Close();
        }

        public override void OnDeleted()
        {
        }

        public override void Release()
        {
            Frame.Release();
        }

        protected override VideoPlaceHolder CreatePlaceHolder(string path)
        {
            return new UnityViewerPlaceHolder(path);
        }
    }
}
