/*
 * Serializable data holder for a stream's URL, key and KSTREAM_TYPE, all as settable properties.
 */
using System;

namespace TELVAREN.WPF.Controls.Dialogs
{
    [Serializable]
    public class StreamDetails
    {
        public String StreamURL { get; set; }
        public String StreamKey { get; set; }
        public KSTREAM_TYPE StreamType { get; set; }
        public StreamDetails()
        {
        }
    }
}
