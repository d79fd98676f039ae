/*
 * Shows a localized tooltip for each button of the bottom main menu and hides it when the pointer
 * leaves the menu. The constructor stores the menu and then calls Hook, which subscribes one click
 * handler per button plus a MouseLeave handler on the menu itself. Each click handler passes a
 * fixed language key through LangSource.Get to the shared popup of the base class, using the
 * clicked button as the placement target. The tooltip therefore closes either after the base
 * class's four-second timer or as soon as the pointer leaves the menu, whichever comes first.
 */
using TELVAREN.QUATELOR.ScratchPad.Language;

using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace TELVAREN.QUATELOR.ScratchPad.Toolbars.Tooltip
{
    public class MainMenuTooltipHandler : AbstractTooltipHandler
    {
        /// <summary>
        /// Assigned in the constructor before Hook, which subscribes to this menu's events.
        /// </summary>
        private MainMenu BottomMenu;
        public MainMenuTooltipHandler(MainMenu bmenu)
        {
            BottomMenu = bmenu;

            Hook();
        }

        protected override void Hook()
        {
            // Leaving the menu closes the tooltip early instead of letting it sit over other
            // content until the timer fires.
            BottomMenu.MouseLeave += new MouseEventHandler(BottomMenu_MouseLeave);
            BottomMenu.ImportBtn.Click += new RoutedEventHandler(ImportBtn_Click);
            BottomMenu.SaveBtn.Click += new RoutedEventHandler(SaveBtn_Click);
            BottomMenu.SaveAllBtn.Click += new RoutedEventHandler(SaveAllBtn_Click);
            BottomMenu.PageBtn.Click += new RoutedEventHandler(PageBtn_Click);
            BottomMenu.DelPageBtn.Click += new RoutedEventHandler(DelPageBtn_Click);
            BottomMenu.RecordBtn.Click += new RoutedEventHandler(RecordBtn_Click);
            BottomMenu.UndoBtn.Click += new RoutedEventHandler(UndoBtn_Click);
            BottomMenu.RedoBtn.Click += new RoutedEventHandler(RedoBtn_Click);

        }

        /// <summary>
        /// The sender is the redo button itself, since the handler is attached to it directly.
        /// </summary>
        private void RedoBtn_Click(object sender, RoutedEventArgs e)
        {
            ShowTooltip(LangSource.Get("Redo"), sender as UIElement);
        }

        private void UndoBtn_Click(object sender, RoutedEventArgs e)
        {
            ShowTooltip(LangSource.Get("Undo"), sender as UIElement);
        }

        private void RecordBtn_Click(object sender, RoutedEventArgs e)
        {
            ShowTooltip(LangSource.Get("Record"), sender as UIElement);
        }

        /// <summary>
        /// The delete-page button uses the key "DeletePage".
        /// </summary>
        private void DelPageBtn_Click(object sender, RoutedEventArgs e)
        {
            ShowTooltip(LangSource.Get("DeletePage"), sender as UIElement);
        }

        /// <summary>
        /// The page button uses the key "AddNewPage".
        /// </summary>
        private void PageBtn_Click(object sender, RoutedEventArgs e)
        {
            ShowTooltip(LangSource.Get("AddNewPage"), sender as UIElement);
        }

        /// <summary>
        /// The save-all button uses the key "SaveAllPages", while the save button below uses
        /// "SaveActivePage".
        /// </summary>
        private void SaveAllBtn_Click(object sender, RoutedEventArgs e)
        {
            ShowTooltip(LangSource.Get("SaveAllPages"), sender as UIElement);
        }

        private void SaveBtn_Click(object sender, RoutedEventArgs e)
        {
            ShowTooltip(LangSource.Get("SaveActivePage"), sender as UIElement);
        }

        private void ImportBtn_Click(object sender, RoutedEventArgs e)
        {
            ShowTooltip(LangSource.Get("ImportFile"), sender as UIElement);
        }

        private void BottomMenu_MouseLeave(object sender, MouseEventArgs e)
        {
            // Only the popup is closed here; the timer keeps running, and its tick later sets
            // IsOpen to false again on the closed popup and stops the timer.
            ToolbarPopup.IsOpen = false;
        }
    }
}
