/*
 * Carries the group that was just marked as fixed to ItemsGrouped handlers; the constructor stores
 * it in Group.
 */
using System;
using System.Windows.Controls;
using TELVAREN.WPF.Controls.Composition;
using System.Windows;
using System.Windows.Ink;

namespace TELVAREN.QUATELOR.ScratchPad.Widgets.Menu.EventArguments
{
    public class GroupingEventArgs : EventArgs
    {
        public GroupCanvas Group { get; set; }

        public GroupingEventArgs(GroupCanvas canvas)
        {
            Group = canvas;
        }
    }
}
