// Stand-in for SharpClipboard (clipboard monitor): does no real work; it watches nothing and ClipboardChanged never fires.
using System;

namespace WK.Libraries.SharpClipboardNS
{
    public class SharpClipboard
    {
        public SharpClipboard()
        {
            ObservableFormats = new ObservableDataFormats();
        }

        public ObservableDataFormats ObservableFormats { get; set; }

        public event EventHandler<ClipboardChangedEventArgs> ClipboardChanged;

        public class ObservableDataFormats
        {
            public bool Others { get; set; }
        }

        public class SourceApplication
        {
            public string Name { get; set; }
        }

        public class ClipboardChangedEventArgs : EventArgs
        {
            public SourceApplication SourceApplication { get; set; }
        }
    }
}
