/*
 * Enumerates the command kinds that an undo or redo command reports through its Type property.
 */
using System.Collections.Generic;

namespace TELVAREN.QUATELOR.ScratchPad.UndoRedo
{
    /// <summary>
    /// Types of commands that exist.
    /// </summary>
    public enum CommandTypes
    {
        /// <summary>
        /// Values run from Add at 0 to EditItemCommand at 14, in declared order.
        /// </summary>
        Add,
        Remove,
        ZPosition,
        Brush,
        Group,
        Ungroup,
        LineStyle,
        TexChange,
        Transform,
        AltTransform,
        List,
        Lock,
        Unlock,
        ChangeControlPoint,
        EditItemCommand
    }
}
