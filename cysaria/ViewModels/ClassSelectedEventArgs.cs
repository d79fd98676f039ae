/*
 * Event data carrying the selected ClassItem through the lower-case classItem property.
 */
using System;

namespace TELVAREN.QUATELOR.ScratchPad.ViewModels
{
    public class ClassSelectedEventArgs : EventArgs
    {
        public ClassItem classItem { get; set; }

        public ClassSelectedEventArgs(ClassItem item)
        {
            this.classItem = item;
        }
    }
}
