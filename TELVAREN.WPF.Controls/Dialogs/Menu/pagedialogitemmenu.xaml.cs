/*
 * A touch-driven item menu whose submenu offers duplicate and delete actions. Each action is
 * reported to the owner through DuplicateItemClicked or DeleteItemClicked, with this control as
 * sender and null arguments. Touching the menu opens its submenu. Touching an action raises its
 * event and closes the submenu. A touch released anywhere on the assigned root window also closes
 * it.
 */
namespace TELVAREN.WPF.Controls.Dialogs.Menu
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for pagedialogitemmenu.xaml
    /// </summary>
    public partial class PageDialogItemMenu : UserControl
    {
        public Window _RootWindow;
        public Window RootWindow
        {
            get
            {
                return _RootWindow;
            }
            set
            {
                // Subscribes to the window's TouchUp, so that releasing a touch anywhere in that
                // window closes the submenu; a null value only clears the field.
                _RootWindow = value;
                if (_RootWindow != null)
                    _RootWindow.TouchUp += _RootWindow_TouchUp;
            }

        }

        /// <summary>
        /// Read-only access to the XAML menu item whose submenu this control opens and closes.
        /// </summary>
        public MenuItem PItemMenu
        {
            get
            {
                return this.ItemMenu;
            }
        }
        public event EventHandler DuplicateItemClicked;
        public event EventHandler DeleteItemClicked;

        public event EventHandler<TouchEventArgs> ItemMenuThumbDown;
        public event EventHandler<TouchEventArgs> ItemMenuThumbUp;

        public PageDialogItemMenu()
        {
            InitializeComponent();
            DuplicateItem.TouchDown += DuplicateItem_TouchDown;
            DeleteItem.TouchDown += DeleteItem_TouchDown;
        }

        private void _RootWindow_TouchUp(object sender, TouchEventArgs e)
        {
            ItemMenu.IsSubmenuOpen = false;
        }

        public void CloseSubmenu()
        {
            ItemMenu.IsSubmenuOpen = false;
        }

        /// <summary>
        /// Forwards to the click handler so touch and click share one path. It then closes the
        /// submenu and marks the event handled, so the touch stops routing to parent elements.
        /// </summary>
        private void DeleteItem_TouchDown(object sender, TouchEventArgs e)
        {
            DeleteItem_Click(sender, null);
            ItemMenu.IsSubmenuOpen = false;
            e.Handled = true;
        }

        private void DuplicateItem_TouchDown(object sender, TouchEventArgs e)
        {
            DuplicateItem_Click(sender, null);
            ItemMenu.IsSubmenuOpen = false;
            e.Handled = true;
        }

        /// <summary>
        /// Sets the submenu open rather than toggling it, so a second touch on the menu leaves it
        /// open. It is closed by an action, by CloseSubmenu or by the root window's TouchUp.
        /// </summary>
        private void ItemMenu_TouchDown(object sender, TouchEventArgs e)
        {
            System.Console.WriteLine("ItemMenu_TouchDown");
            ItemMenu.IsSubmenuOpen = true;
            e.Handled = true;
        }

        private void ItemMenu_TouchUp(object sender, TouchEventArgs e)
        {
            System.Console.WriteLine("ItemMenu_TouchDown");
            ItemMenu.IsSubmenuOpen = true;
            e.Handled = true;
        }

        /// <summary>
        /// Raises DuplicateItemClicked with no event data; with no handler attached, nothing
        /// happens.
        /// </summary>
        private void DuplicateItem_Click(object sender, RoutedEventArgs e)
        {
            if (this.DuplicateItemClicked != null)
            {
                this.DuplicateItemClicked(this, null);
            }
        }

        private void DeleteItem_Click(object sender, RoutedEventArgs e)
        {
            if (this.DeleteItemClicked != null)
            {
                this.DeleteItemClicked(this, null);
            }
        }
    }
}
