using System.Windows.Controls;
using System.Windows.Ink;

namespace TELVAREN.Utils.Recognition
{
    // The handwriting/shape recognition engine is not part of this build: nothing is recognized.
    public class NInkRecognizer
    {
        private readonly InkCanvas Canvas;
        private bool IsRecording;

        public InkRecordMode RecordMode { get; set; }

        public event InkRecognizedEventHandler InkRecognized;

        public NInkRecognizer(InkCanvas canvas)
        {
            Canvas = canvas;
            RecordMode = InkRecordMode.None;
        }

        public void StartToRecord(InkRecordMode mode)
        {
            RecordMode = mode;
            IsRecording = true;
        }

        public void StopToRecord(bool saveRecord)
        {
            IsRecording = false;
        }

        public static string[] RecognizeWriting(StrokeCollection strokes)
        {
            return new string[0];
        }

        public static string[] RecognizeWriting(StrokeCollection strokes, ref TextBlock text)
        {
            return RecognizeWriting(strokes);
        }
    }
}
