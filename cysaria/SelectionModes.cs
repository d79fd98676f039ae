/*
 * Lists the selection modes: rectangle, lasso and ellipse shapes, plus None and Full, numbered 0
 * to 4 in order.
 */
using TELVAREN.QUATELOR.ScratchPad.Components;
using TELVAREN.QUATELOR.ScratchPad.Composition;
using TELVAREN.WPF.Controls.Composition;
using System.Windows;
using System.Windows.Shapes;
using System.Windows.Controls;

namespace TELVAREN.QUATELOR.ScratchPad
{
    public enum SelectionModes
    {
        Rect,
        Lasso,
        Ellipse,
        None,
        Full
    }
}
