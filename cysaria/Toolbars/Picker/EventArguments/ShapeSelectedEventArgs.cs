/*
 * Event data carrying the shape type chosen in a picker, as a ShapeEnum value.
 */
using System;
using TELVAREN.QUATELOR.ScratchPad.DropLayer;

namespace TELVAREN.QUATELOR.ScratchPad.Toolbars.Picker.EventArguments
{
    public class ShapeSelectedEventArgs : EventArgs
    {
        public ShapeEnum ShapeType { get; set; }

        public ShapeSelectedEventArgs(ShapeEnum shapeType)
        {
            ShapeType = shapeType;
        }
    }
}
