/*
 * Two event data classes: one carries an item pin, the other an error message, each taken from its
 * constructor argument.
 */
using System;

namespace TELVAREN.WPF.Controls.EventArguments
{
    public class AskEinsPostPinEventArgs : EventArgs
    {
        public string ItemPin { get; set; }
        public AskEinsPostPinEventArgs(string pin)
        {
            ItemPin = pin;
        }
    }


    public class AskEinsErrorEventArgs : EventArgs
    {
        public string ErrorMessage { get; set; }
        public AskEinsErrorEventArgs(string msg)
        {
            ErrorMessage = msg;
        }
    }
}
