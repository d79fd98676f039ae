/*
 * Keeps the recognizer's API usable by callers: RecordMode is stored, InkRecognized is never
 * raised, and both RecognizeWriting overloads return an empty array.
 */
using System.Windows.Controls;
using System.Windows.Ink;

namespace TELVAREN.Utils.Recognition
{
    // The handwriting/shape recognition engine is not part of this build: nothing is recognized.
    public class NInkRecognizer
    {
        public InkRecordMode RecordMode { get; set; }

        public event InkRecognizedEventHandler InkRecognized;

        public NInkRecognizer(InkCanvas canvas)
        {
        }

        public void StartToRecord(InkRecordMode mode)
        {
            RecordMode = mode;
        }

        public void StopToRecord(bool saveRecord)
        {
        }

        public static string[] RecognizeWriting(StrokeCollection strokes)
        {
            return new string[0];
        }

        /// <summary>
        /// The ref TextBlock is left unchanged; the result is the one of the plain overload.
        /// </summary>
        public static string[] RecognizeWriting(StrokeCollection strokes, ref TextBlock text)
        {
            return RecognizeWriting(strokes);
        }
    }
}
