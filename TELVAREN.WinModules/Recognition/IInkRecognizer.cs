/*
 * Defines ink recording modes and the handler signature for ink recognition events.
 */
using System.Windows.Controls;
using System.Windows.Ink;

namespace TELVAREN.Utils.Recognition
{
    public enum InkRecordMode { None, Writing, Drawing, OnLine, Shape };

    public delegate void InkRecognizedEventHandler(object sender, InkRecognizedEventArgs args);
}
