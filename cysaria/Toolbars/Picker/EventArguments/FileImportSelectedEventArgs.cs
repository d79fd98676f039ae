/*
 * Event data with no fields, signalling only that file import was chosen.
 */
using System;

namespace TELVAREN.QUATELOR.ScratchPad.Toolbars.Picker.EventArguments
{
    public class FileImportSelectedEventArgs : EventArgs
    {
    }
}
