/*
 * Undoable stacking-order change. It keeps the element with its new and previous Panel.ZIndex
 * values; Execute applies the new one and UnExecute restores the previous one.
 */
using TELVAREN.QUATELOR.ScratchPad.Helpers;
using System;
using System.Windows;
using System.Windows.Controls;

namespace TELVAREN.QUATELOR.ScratchPad.UndoRedo.Commands
{
    public class ZPositionCommand : INCommand
    {
        public RelativeZPosition RelPos { get; set; }
        public FrameworkElement Target { get; set; }
        public int NewZIndex { get; set; }
        public int PrevZIndex { get; set; }

        public ZPositionCommand(FrameworkElement target, int newZIndex, int prevZIndex) {
            this.Target = target;
            this.NewZIndex = newZIndex;
            this.PrevZIndex = prevZIndex;
        }

        public CommandTypes Type
        {
            get
            {
                return CommandTypes.ZPosition;
            }
        }

        /// <summary>
        /// Panel.SetZIndex sets the attached property the parent panel uses to order rendering:
        /// higher values draw above lower ones.
        /// </summary>
        public void Execute()
        {
            Panel.SetZIndex(this.Target, this.NewZIndex);
        }

        public void UnExecute()
        {
            Panel.SetZIndex(this.Target, this.PrevZIndex);
        }

        public String getCommandObjCodeString()
        {
            return null;
        }

        public INCommand getINCommadFromObjCodeString(String objCode)
        {
            return null;
        }
    }
}
