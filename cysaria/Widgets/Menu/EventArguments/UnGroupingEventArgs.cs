using System;
using System.Collections.Generic;
using System.Windows;

using TELVAREN.WPF.Controls.Composition;

namespace TELVAREN.QUATELOR.ScratchPad.Widgets.Menu.EventArguments
{
    /// <summary>
    /// Raises un-grouping event arguments
    /// </summary>
    public class UnGroupingEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the group that has been un-grouped
        /// </summary>
        public GroupCanvas Group { get; set; }

        /// <summary>
        /// Gets or sets list of children elements
        /// </summary>
        public IList<FrameworkElement> Children { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="group">Group that has been un-grouped</param>
        /// <param name="children">List of elements being un-grouped</param>
        public UnGroupingEventArgs(GroupCanvas group, 
            IList<FrameworkElement> children)
        {
            // The children list is stored by reference, not copied. Later changes to that list are
            // seen through Children.
            Group = group;
            Children = children;
        }
    }
}
