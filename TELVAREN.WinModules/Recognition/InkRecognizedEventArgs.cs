/*
 * Event data carrying the WPF element produced by ink recognition, fixed at construction.
 */
using System;
using System.Windows;

namespace TELVAREN.Utils.Recognition
{
    public class InkRecognizedEventArgs : EventArgs
    {
        public FrameworkElement RecognizedObject { get; private set; }

        public InkRecognizedEventArgs(FrameworkElement recognizedObject)
        {
            RecognizedObject = recognizedObject;
        }
    }
}
