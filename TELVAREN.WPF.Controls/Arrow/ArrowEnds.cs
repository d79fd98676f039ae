/*
 * Flags for which line ends get a head; Both equals Start | End.
 */
using System;

namespace TELVAREN.WPF.Controls.Arrow
{
    [Flags]
    public enum ArrowEnds
    {
        None = 0,
        Start = 1,
        End = 2,
        Both = 3
    }
}
