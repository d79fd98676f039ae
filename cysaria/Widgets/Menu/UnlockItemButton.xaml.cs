/*
 * A button tied to one lockable item. A click or a touch clears the item's lock, takes the button
 * off its panel and hides it, then raises Unlocked with that item.
 */
using TELVAREN.WPF.Controls.Interfaces;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using TELVAREN.WPF.Controls.Helpers;
using TELVAREN.WPF.Controls.Images;
using TELVAREN.QUATELOR.ScratchPad.Widgets.Menu.EventArguments;
using TELVAREN.WPF.Controls.Composition;

namespace TELVAREN.QUATELOR.ScratchPad.Widgets.Menu
{
    /// <summary>
    /// Interaction logic for UnlockItemButton.xaml
    /// </summary>
    public partial class UnlockItemButton : UserControl
    {
        public event ItemUnlockedEventHandler Unlocked;

        public ILockable LockedItem
        {
            get;
            set;
        }

        public UnlockItemButton()
        {
            InitializeComponent();
        }

        private void HandleUnlock()
        {
            if (LockedItem != null)
            {
                LockedItem.IsLocked = false;
            }
            // Collapsing the button as well covers a parent that is not a Panel, where the removal
            // is skipped.
            if (this.Parent != null && this.Parent is Panel)
            {
                (this.Parent as Panel).Children.Remove(this);
            }
            this.Visibility = System.Windows.Visibility.Collapsed;
            if (Unlocked != null)
            {
                // This is raised even when LockedItem is null, in which case the event carries
                // null.
                Unlocked(this, new ItemUnlockedEventArgs(LockedItem));
            }
        }

        private void UnlockButton_Click(object sender, RoutedEventArgs e)
        {
            HandleUnlock();
        }

        /// <summary>
        /// Touch-down unlocks at once, without waiting for a click.
        /// </summary>
        private void UnlockButton_TouchDown(object sender, TouchEventArgs e)
        {
            HandleUnlock();
        }
    }
}
