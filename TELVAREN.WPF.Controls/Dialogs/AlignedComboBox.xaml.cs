/*
 * A combo box whose drop-down popup opens right-aligned directly beneath the box, because the
 * template's popup is switched to custom placement.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace TELVAREN.WPF.Controls.Dialogs
{
    public class AlignedComboBox : ComboBox
    {
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            var popup = (Popup)this.Template.FindName("PART_Popup", this);
            popup.Placement = PlacementMode.Custom;
            popup.CustomPopupPlacementCallback += (popupSize, targetSize, offset) =>
            new[] {
                new CustomPopupPlacement {
                    // The popup's right edge lines up with the box's right edge. For example, a
                    // box 200 wide with a popup 300 wide gives x = -100, and y = the box height
                    // puts the popup just below the box.
                    Point = new Point(targetSize.Width - popupSize.Width, targetSize.Height)
                }
            };
        }
    }
}
