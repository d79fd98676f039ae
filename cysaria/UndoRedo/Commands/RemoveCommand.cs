/*
 * Undoable removal of an element from a panel. Execute fades the element out and, in the fade
 * callback, takes it out of the panel and notifies deletion listeners. UnExecute puts the element
 * back, fades it in and reinitializes it. For a GroupCanvas, the notifications go to each element
 * GetAllTreeChildren returns rather than to the group itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TELVAREN.WPF.Controls.Helpers;
using System.Windows;
using System.Windows.Controls;
using TELVAREN.WPF.Controls.Composition;
using TELVAREN.WPF.Controls.Interfaces;

namespace TELVAREN.QUATELOR.ScratchPad.UndoRedo.Commands
{
    public class RemoveCommand : INCommand 
    {
        public CommandTypes Type
        {
            get
            {
                return CommandTypes.Remove;
            }
        }

        private Panel _Receiver;
        public Panel Receiver
        {
            get { return _Receiver; }
            set { _Receiver = value; }
        }

        private UIElement _Element;
        public UIElement Element
        {
            get { return _Element; }
            set { _Element = value; }
        }

        public RemoveCommand(Panel pad, UIElement shape)
        {
            this.Receiver = pad;
            this.Element = shape;
        }

        public void Execute()
        {
            // Removal waits for the DisappearSmoothly callback, so the element stays in Children
            // until that callback runs.
            AnimationHelper.DisappearSmoothly(this.Element as FrameworkElement, (c, d) => {
                this.Receiver.Children.Remove(this.Element);
                if (this.Element is GroupCanvas)
                {
                    foreach (FrameworkElement fe in GroupCanvas.GetAllTreeChildren(this.Element as GroupCanvas))
                    {
                        if (fe is IItemDeleted)
                        {
                            (fe as IItemDeleted).OnDeleted();
                        }
                    }
                }
                else
                {
                    if (this.Element is IItemDeleted)
                    {
                        (this.Element as IItemDeleted).OnDeleted();
                    }
                }
            });
        }

        public void UnExecute()
        {
            if (this.Element != null)
            {
                // If the element is already in the receiver, undo does nothing, so repeating it
                // neither adds a second copy nor reruns Init.
                if (!this.Receiver.Children.Contains(this.Element))
                {
                    // A WPF element can have only one logical parent, so it is first detached from
                    // any other panel it now sits in; adding it while still parented would throw.
                    if ((this.Element as FrameworkElement).Parent != null && (this.Element as FrameworkElement).Parent is Panel)
                    {
                        ((this.Element as FrameworkElement).Parent as Panel).Children.Remove(this.Element);
                    }
                    // Init runs after the element is back in the tree and its fade-in has started,
                    // mirroring the OnDeleted calls made on removal.
                    this.Receiver.Children.Add(this.Element);
                    AnimationHelper.AppearSmoothly(this.Element as FrameworkElement);
                    if (this.Element is GroupCanvas)
                    {
                        foreach (FrameworkElement fe in GroupCanvas.GetAllTreeChildren(this.Element as GroupCanvas))
                        {
                            if (fe is IInitializable)
                            {
                                (fe as IInitializable).Init();
                            }
                        }
                    }
                    else
                    {
                        if (this.Element is IInitializable)
                        {
                            (this.Element as IInitializable).Init();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// There is no string form: both conversion methods return null.
        /// </summary>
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
