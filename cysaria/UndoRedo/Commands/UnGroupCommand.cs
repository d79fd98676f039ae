/*
 * Undoable ungrouping. Execute moves the listed children out of a GroupCanvas into the container
 * panel and removes the group once it is empty. UnExecute moves the children back and re-adds the
 * group if it is gone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TELVAREN.WPF.Controls.Composition;
using System.Windows;
using System.Windows.Controls;

namespace TELVAREN.QUATELOR.ScratchPad.UndoRedo.Commands
{
    public class UnGroupCommand : INCommand
    {
        public CommandTypes Type
        {
            get
            {
                return CommandTypes.Ungroup;
            }
        }

        public GroupCanvas Group { get; set; }
        public IList<FrameworkElement> Children { get; set; }
        public Panel GroupCanvasContainer { get; set; }

        public UnGroupCommand(GroupCanvas groupcanvas, IList<FrameworkElement> children, Panel groupCanvasContainer)
        {
            this.Group = groupcanvas;
            this.Children = children;
            this.GroupCanvasContainer = groupCanvasContainer;
        }

        public void Execute()
        {
            
            // With no group there is nothing to dissolve, so no child is moved.
            if (this.Group == null)
            {
                return;
            }
            foreach (FrameworkElement fe in this.Children)
            {
                this.Group.Remove(fe);
                this.GroupCanvasContainer.Children.Add(fe);
            }
            // Ungrouping only some children leaves the group in place; it is removed only when
            // nothing is left in it.
            if (this.Group.Children.Count == 0)
            {
                this.GroupCanvasContainer.Children.Remove(this.Group);
            }
        }

        public void UnExecute()
        {
            // Each child leaves the container before Group.Add, since a WPF element can have only
            // one parent.
            foreach (FrameworkElement fe in this.Children)
            {
                this.GroupCanvasContainer.Children.Remove(fe);
                this.Group.Add(fe);
            }
            if (!this.GroupCanvasContainer.Children.Contains(this.Group))
            {
                this.GroupCanvasContainer.Children.Add(this.Group);
            }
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
