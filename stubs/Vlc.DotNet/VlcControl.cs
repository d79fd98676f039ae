// Stand-in for Vlc.DotNet (libvlc video player): does no real work; nothing is played, the control says so.
using System;
using System.IO;
using System.Windows.Controls;
using Vlc.DotNet.Core;

namespace Vlc.DotNet.Wpf
{
    public class VlcControl : UserControl, IDisposable
    {
        public VlcControl()
        {
            SourceProvider = new VlcVideoSourceProvider();
            Content = new TextBlock { Text = "Video player not available" };
        }

        public VlcVideoSourceProvider SourceProvider { get; private set; }

        public void Dispose()
        {
            SourceProvider.MediaPlayer?.Stop();
        }
    }

    public class VlcVideoSourceProvider
    {
        public VlcMediaPlayer MediaPlayer { get; private set; }

        /// <summary>
        /// The directory is ignored and no libvlc is loaded, whereas Vlc.DotNet loads the native
        /// library from it.
        /// </summary>
        public void CreatePlayer(DirectoryInfo vlcLibDirectory)
        {
            MediaPlayer = new VlcMediaPlayer();
        }
    }
}

namespace Vlc.DotNet.Core
{
    public class VlcMediaPlayer
    {
        public long Length { get { return 0; } }
        public float Position { get; set; }

        /// <summary>
        /// Never raised here.
        /// </summary>
        public event EventHandler<VlcMediaPlayerPlayingEventArgs> Playing;
        public event EventHandler<VlcMediaPlayerPositionChangedEventArgs> PositionChanged;
        public event EventHandler<VlcMediaPlayerEndReachedEventArgs> EndReached;

        public void SetMedia(Uri uri)
        {
        }

        public void Play()
        {
        }

        public void Pause()
        {
        }

        public void Stop()
        {
        }

        public bool IsPlaying()
        {
            return false;
        }
    }

    public class VlcMediaPlayerPlayingEventArgs : EventArgs
    {
    }

    public class VlcMediaPlayerPositionChangedEventArgs : EventArgs
    {
    }

    public class VlcMediaPlayerEndReachedEventArgs : EventArgs
    {
    }
}
