using System;
using System.Windows;
using System.Windows.Controls;

using TELVAREN.QUATELOR.ScratchPad.Composition.EventArguments;

namespace TELVAREN.QUATELOR.ScratchPad.Widgets.Menu.EventArguments
{
    /// <summary>
    /// Raises item deleted event arguments
    /// </summary>
    public class ItemDeletedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the deleted item
        /// </summary>
        public FrameworkElement DeletedItem { get; set; }

        /// <summary>
        /// Gets or sets the parent of deleted item
        /// </summary>
        public Panel PanelParent { get; set; }

        /// <summary>
        /// Gets or sets the transformation arguments
        /// </summary>
        public ItemTransformedEventArgs TransArgs { get; set; }


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="item">Item deleted</param>
        /// <param name="parent">Parent of the item deleted</param>
        public ItemDeletedEventArgs(FrameworkElement item, Panel parent) :
            this(item, parent, null)
        {
            
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="item">Item deleted</param>
        /// <param name="parent">Parent of the item deleted</param>
        /// <param name="transformargs">Transformation event arguments</param>
        public ItemDeletedEventArgs(FrameworkElement item, Panel parent, 
            ItemTransformedEventArgs transformargs)
        {
            // The two-argument constructor arrives here with transformargs null, so TransArgs may
            // be null. None of the values are checked for null.
            DeletedItem = item;
            PanelParent = parent;
            TransArgs = transformargs;
        }
    }

}
