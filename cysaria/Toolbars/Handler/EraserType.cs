using System;

namespace TELVAREN.QUATELOR.ScratchPad.Toolbars.Handler
{
    /// <summary>
    /// Type of eraser to use.
    /// </summary>
    public enum EraserType
    {
        Point,
        /// <summary>
        /// Pixel is an alias with the same value as Point, so both compare equal.
        /// </summary>
        Pixel = Point,
        Stroke,
        Object
    };
}
