/*
 * Event data carrying the element chosen as a function in a picker.
 */
using System;
using System.Windows;

namespace TELVAREN.QUATELOR.ScratchPad.Toolbars.Picker.EventArguments
{
    public class FunctionSelectedEventArgs : EventArgs
    {
        public FrameworkElement SelectedFunction { get; set; }

        public FunctionSelectedEventArgs(FrameworkElement selectedFunction)
        {
            SelectedFunction = selectedFunction;
        }
    }
}
