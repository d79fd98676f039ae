/*
 * Serves as the item context menu. On each selection it picks a menu set, shows that set's
 * entries, and re-raises the set's events as its own, so listeners subscribe once to the menu
 * instead of to each short-lived set. HandleSelected sets SelectedItem before building the set,
 * because the sets read it in their constructors. ApplyMenuSet then moves the subscriptions from
 * the previous set to the new one. Most forwarders replace the sender with this menu, while the
 * stroke, export, editing and action forwarders keep the set's sender.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows;
using TELVAREN.WPF.Controls.Composition;
using System.Windows.Threading;
using TELVAREN.QUATELOR.ScratchPad.Widgets.Menu.EventArguments;
using TELVAREN.QUATELOR.ScratchPad.Helpers;
using TELVAREN.QUATELOR.ScratchPad.Composition;
using TELVAREN.QUATELOR.ScratchPad.Toolbars;
using TELVAREN.WPF.Controls;

namespace TELVAREN.QUATELOR.ScratchPad.Widgets.Menu
{
    public partial class ItemMenu : AbstractMenu
    {
        /// <summary>
        /// This holds the set currently shown, so its event subscriptions can be removed when the
        /// next selection replaces it.
        /// </summary>
        private BasicMenuSet MenuSetBuffer;

        public event ItemDeletedEventHandler ItemDeleted;

        public event ZPositionEventHandler ZPositionChanged;

        public event GroupingEventHandler ItemsGrouped;

        public event UnGroupingEventHandler ItemsUnGrouped;

        public event ItemsCopiedEventHandler ItemsCopied;

        public event EventHandler ItemExporting;

        public event StrokeRecognizedEventHandler StrokeRecognized;

        public event ItemLockedEventHandler ItemLocked; 

        public event EventHandler ItemEditing;

        public event EventHandler ApplyAction;

        private IPageContainer PageCon;

        public Size MinScaleSize { get; set; }

        public Size MaxScaleSize { get; set; }

        /// <summary>
        /// PageCon is stored because every CommonItemMenuSet built on selection needs it for its
        /// copy-to submenu.
        /// </summary>
        public ItemMenu(INCanvas canvas, Window root, IPageContainer pagecon) : base(canvas)
        {
            InitializeComponent();
            MinScaleSize = new Size(60, 60);
            MaxScaleSize = new Size(3000, 3000);
            Offset = new Point(-45, 0);
            PageCon = pagecon;
        }

        #region Handling
        protected override void HandleSelected(Composition.EventArguments.ItemSelectedEventArgs args)
        {
            // This must be set before a set is constructed, because both set types read
            // SelectedItem in their constructors.
            SelectedItem = args.SelectedItem;
            if (SelectedItem is GroupCanvas)
            {
                bool isFlashShape = false;
                // A group with a flash player or video anywhere in its tree gets only the basic
                // set, without copy, edit or action entries. Other groups and all non-group items
                // get the common set.
                foreach (var item in GroupCanvas.GetAllTreeChildren(SelectedItem as GroupCanvas))
                {
                    if (item is WPF.Controls.Player.WPFFlashPlayer || item is WPF.Controls.Interfaces.IVideo)
                    {
                        isFlashShape = true;
                        break;
                    }
                }
                if (isFlashShape)
                {
                    ApplyMenuSet(new BasicMenuSet(this));
                }
                else
                {
                    ApplyMenuSet(new CommonItemMenuSet(this, PageCon));
                }
            }
            else
            {
                ApplyMenuSet(new CommonItemMenuSet(this, PageCon));
            }
            // Base handling runs only after the new entries are in place, and positioning comes
            // last.
            base.HandleSelected(args);
            ApplyPosition();
        }

        private void ApplyMenuSet(BasicMenuSet set)
        {
            // Unsubscribing the previous set stops a set from an earlier selection from still
            // raising events through this menu.
            if (MenuSetBuffer != null)
            {
                MenuSetBuffer.ItemDeleted -= set_ItemDeleted;
                MenuSetBuffer.ZPositionChanged -= set_ZPositionChanged;
                MenuSetBuffer.ItemsGrouped -= set_ItemsGrouped;
                MenuSetBuffer.ItemsUnGrouped -= set_ItemsUnGrouped;
                MenuSetBuffer.StrokeRecognized -= set_StrokeRecognized;
                MenuSetBuffer.ItemLocked -= set_ItemLocked;
                if (MenuSetBuffer is CommonItemMenuSet)
                {
                    CommonItemMenuSet cims = MenuSetBuffer as CommonItemMenuSet;
                    cims.ItemsCopied -= ItemMenu_ItemsCopied;
                    cims.ItemExporting -= cims_ItemExporting;
                    cims.ItemEditing -= cims_ItemEditing;
                    cims.ApplyAction -= cims_ApplyAction;
                }
            }
            set.ItemDeleted += set_ItemDeleted;
            set.ZPositionChanged += set_ZPositionChanged;
            set.ItemsGrouped += set_ItemsGrouped;
            set.ItemsUnGrouped += set_ItemsUnGrouped;
            set.StrokeRecognized += set_StrokeRecognized;
            set.ItemLocked += set_ItemLocked;
            if (set is CommonItemMenuSet)
            {
                (set as CommonItemMenuSet).ItemsCopied += ItemMenu_ItemsCopied;
                (set as CommonItemMenuSet).ItemExporting += cims_ItemExporting;
                (set as CommonItemMenuSet).ItemEditing += cims_ItemEditing;
                (set as CommonItemMenuSet).ApplyAction += cims_ApplyAction;
            }
            // The flow menu is rebuilt from scratch so no entry from the previous selection
            // remains.
            FlowMenu.Items.Clear();
            foreach (var item in set.MenuItems)
            {
                FlowMenu.Items.Add(item);
            }
            MenuSetBuffer = set;
        }

        /// <summary>
        /// Arguments are dropped and null is passed on; the sender is the selected item given by
        /// CommonItemMenuSet.
        /// </summary>
        private void cims_ApplyAction(object sender, EventArgs e)
        {
            if (ApplyAction != null)
            {
                ApplyAction(sender, null);
            }
        }

        private void cims_ItemEditing(object sender, EventArgs e)
        {
            if (ItemEditing != null)
            {
                ItemEditing(sender, e);
            }
        }

        /// <summary>
        /// This and the grouping, z-order, copy and delete forwarders re-raise with this menu as
        /// sender, hiding which set produced the event.
        /// </summary>
        private void set_ItemLocked(object sender, ItemLockedEventArgs args)
        {
            if (ItemLocked != null)
            {
                ItemLocked(this, args);
            }
        }

        /// <summary>
        /// Unlike its neighbours, this forwarder keeps the set as sender.
        /// </summary>
        private void set_StrokeRecognized(object sender, StrokeRecognizedEventArgs args)
        {
            if (StrokeRecognized != null)
            {
                StrokeRecognized(sender, args);
            }
        }

        private void cims_ItemExporting(object sender, EventArgs e)
        {
            if (ItemExporting != null)
            {
                ItemExporting(sender, e);
            }
        }

        private void ItemMenu_ItemsCopied(object sender, ItemsCopiedEventArgs args)
        {
            if (ItemsCopied != null)
            {
                ItemsCopied(this, args);
            }
        }

        private void set_ItemsUnGrouped(object sender, UnGroupingEventArgs args)
        {
            if (ItemsUnGrouped != null)
            {
                ItemsUnGrouped(this, args);
            }
        }

        private void set_ItemsGrouped(object sender, GroupingEventArgs args)
        {
            if (ItemsGrouped != null)
            {
                ItemsGrouped(this, args);
            }
        }

        private void set_ZPositionChanged(object sender, ZPositionEventArgs args)
        {
            if (ZPositionChanged != null)
            {
                ZPositionChanged(this, args);
            }
        }

        private void set_ItemDeleted(object sender, ItemDeletedEventArgs args)
        {
            if (ItemDeleted != null)
            {
                ItemDeleted(this, args);
            }
        }
        #endregion
    }
}
