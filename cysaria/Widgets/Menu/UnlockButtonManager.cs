/*
 * Places an unlock button over each locked item the canvas reports as selected, and removes all of
 * those buttons when the canvas reports a deselection. Buttons sit on the canvas's BaseGrid at the
 * item's position. Their Unlocked events are forwarded through this manager's own Unlocked event.
 */
using TELVAREN.QUATELOR.ScratchPad.Composition;
using TELVAREN.QUATELOR.ScratchPad.Composition.EventArguments;
using TELVAREN.QUATELOR.ScratchPad.Widgets.Menu.EventArguments;
using TELVAREN.WPF.Controls.Composition;
using TELVAREN.WPF.Controls.Interfaces;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;


namespace TELVAREN.QUATELOR.ScratchPad.Widgets.Menu
{
    public class UnlockButtonManager
    {
        private INCanvas QUATELORCanvas;
        /// <summary>
        /// Buttons added since the last deselection; several can exist if more locked items are
        /// selected in between.
        /// </summary>
        private IList<UnlockItemButton> ActiveButtons;

        public event ItemUnlockedEventHandler Unlocked;

        public UnlockButtonManager(INCanvas canvas)
        {
            ActiveButtons = new List<UnlockItemButton>();
            QUATELORCanvas = canvas;
            QUATELORCanvas.LockedItemSelected += new LockedItemSelectedEventHandler(QUATELORCanvas_LockedItemSelected);
            QUATELORCanvas.ItemDeselected += new EventHandler(QUATELORCanvas_ItemDeselected);
        }

        private void QUATELORCanvas_ItemDeselected(object sender, EventArgs e)
        {
            foreach (UnlockItemButton button in ActiveButtons)
            {
                // Removing through a new delegate works because delegates compare equal by target
                // and method.
                button.Unlocked -= new ItemUnlockedEventHandler(btn_Unlocked);
                QUATELORCanvas.BaseGrid.Children.Remove(button);
            }
            ActiveButtons.Clear();
        }

        private void QUATELORCanvas_LockedItemSelected(object sender, LockedItemSelectedEventArgs args)
        {
            // Locked items that are not FrameworkElements get no button.
            if (args.LockedItem is FrameworkElement)
            {
                FrameworkElement ButtonModel = args.LockedItem as FrameworkElement;
                UnlockItemButton btn = new UnlockItemButton();
                btn.Unlocked += new ItemUnlockedEventHandler(btn_Unlocked);
                btn.LockedItem = args.LockedItem;
                ActiveButtons.Add(btn);
                // The button goes at the item's origin after its render transform, or at
                // BasePosition for a group.
                Point position = ButtonModel.RenderTransform.Transform(new Point());
                if (ButtonModel is GroupCanvas)
                {
                    position = (ButtonModel as GroupCanvas).BasePosition;
                }
                btn.RenderTransform = new TranslateTransform(position.X, position.Y);
                QUATELORCanvas.BaseGrid.Children.Add(btn);
            }
        }

        private void btn_Unlocked(object sender, ItemUnlockedEventArgs args)
        {
            if (Unlocked != null) 
            {
                Unlocked(sender, args);
            }
        }
    }
}
