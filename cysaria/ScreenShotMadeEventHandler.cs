/*
 * Declares the handler signature for screenshot events, taking sender and ScreenShotMadeEventArgs.
 */
using System.Windows;
using System.Windows.Controls;

namespace TELVAREN.QUATELOR.ScratchPad
{
    public delegate void ScreenShotMadeEventHandler(object sender, ScreenShotMadeEventArgs args);
}
