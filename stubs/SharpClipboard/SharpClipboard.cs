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
            public bool Texts { get; set; } = true;
            public bool Files { get; set; } = true;
            public bool Images { get; set; } = true;
            public bool Others { get; set; } = true;
        }

        public class SourceApplication
        {
            public string Name { get; set; }
        }

        public class ClipboardChangedEventArgs : EventArgs
        {
            public object Content { get; set; }
            public SourceApplication SourceApplication { get; set; }
        }
    }
}
