using TELVAREN.WPF.Controls.Composition;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace TELVAREN.QUATELOR.ScratchPad.UndoRedo.Commands
{
    public class GroupCommand : INCommand
    {
        public CommandTypes Type { get { return CommandTypes.Group; } }

        public GroupCanvas Group { get; set; }
        
        public IList<FrameworkElement> Children { get; set; }

        public Panel GroupCanvasContainer { get; set; }
        /// <summary>
        /// The GroupCommand adds the children to the GroupCanvas. Initialy the Groupcanvas 
        /// has no Parent. On Execute the children are removend from the GroupCanvasContainer
        /// Execute =    Remove child with RC => Add child to GC.
        ///              Add GC to RC
        /// UnExecute =  Remove child from GC. 
        ///              Add child to RC
        ///              Remove GC to RC
        /// </summary>
        /// <param name="groupcanvas"></param>
        /// <param name="children"></param>
        /// <param name="groupCanvasContainer"></param>
        public GroupCommand(GroupCanvas groupcanvas, IList<FrameworkElement> children, Panel groupCanvasContainer)
        {
            this.Group = groupcanvas;
            this.Children = children;
            this.GroupCanvasContainer = groupCanvasContainer;
        }

        public void Execute()
        {
            foreach (FrameworkElement fw in this.Children)
            {
                // An element can have only one logical parent, so it leaves the container before
                // joining the group. Remove does nothing if the element is not in the container.
                this.GroupCanvasContainer.Children.Remove(fw);
                this.Group.Add(fw);
            }
            // On redo the group may already be in the container, and adding it twice would throw.
            if (!this.GroupCanvasContainer.Children.Contains(this.Group))
            {
                this.GroupCanvasContainer.Children.Add(this.Group);
            }
        }

        public void UnExecute()
        {
            foreach (FrameworkElement fw in this.Children)
            {
                // An element may sit in the group or in another panel, so it is detached from
                // whatever Panel holds it first. Children go back at the end of the container, so
                // their earlier order is not restored.
                if (fw.Parent != null && fw.Parent is Panel)
                {
                    (fw.Parent as Panel).Children.Remove(fw);
                }
                this.GroupCanvasContainer.Children.Add(fw);
            }
            // The group is removed only after all children have been moved back to the container.
            this.GroupCanvasContainer.Children.Remove(this.Group);
        }
        public string getCommandObjCodeString()
        {
            return null;
        }
        public INCommand getINCommadFromObjCodeString(string objCode)
        {
            return null;
        }
    }
}
