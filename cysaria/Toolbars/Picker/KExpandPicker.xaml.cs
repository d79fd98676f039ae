/*
 * Runs an expand toggle and two action buttons for a toolbar. HandleExpandBar keeps IsExpanded,
 * swaps the expander button's icon to match it, and raises ExpandBtnChecked or ExpandBtnUnchecked.
 * The desktop and exit buttons pass a tracking label and raise their own events with null args.
 */
using TELVAREN.QUATELOR.ScratchPad.Helpers;
using TELVAREN.WPF.Controls;
using TELVAREN.WPF.Controls.Buttons;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace TELVAREN.QUATELOR.ScratchPad.Toolbars.Picker
{
    /// <summary>
    /// Interaction logic for KExpandPicker.xaml
    /// </summary>
    public partial class KExpandPicker : AnimationPicker
    {
        public event EventHandler ExpandBtnChecked;
        public event EventHandler ExpandBtnUnchecked;
        public event EventHandler AppExitClicked;
        public event EventHandler ToDesktopClicked;

        public bool IsExpanded { get; set; }

        public KExpandPicker()
        {
            InitializeComponent();
        }

        private void ExpandButton_Click(object sender, RoutedEventArgs e)
        {
            HandleExpandBar(false);
        }

        /// <summary>
        /// Passing true forces the expanded state, while passing false toggles it, so false does
        /// not collapse the bar. From a collapsed bar, a click gives IsExpanded true, the left icon
        /// and ExpandBtnChecked, and a second click reverses all three. The event fires even when
        /// the state does not change, for example on true while already expanded.
        /// </summary>
        public void HandleExpandBar(bool expand)
        {
            if (expand)
            {
                IsExpanded = true;
            }
            else
            {
                IsExpanded = !IsExpanded;
            }

            if (IsExpanded)
            {
                ContentControl buttonContent = new ContentControl();
                // FindResource throws if the key is not in the application resources, and a
                // resource that is not a DataTemplate leaves the template null.
                buttonContent.ContentTemplate = Application.Current.FindResource("ExpanderLeftIcon") as DataTemplate;
                ExpanderBtn.Content = buttonContent;
                if (ExpandBtnChecked != null)
                {
                    ExpandBtnChecked(this, EventArgs.Empty);
                }
            }
            else
            {
                ContentControl buttonContent = new ContentControl();
                buttonContent.ContentTemplate = Application.Current.FindResource("ExpanderRightIcon") as DataTemplate;
                ExpanderBtn.Content = buttonContent;
                if (ExpandBtnUnchecked != null)
                {
                    ExpandBtnUnchecked(this, EventArgs.Empty);
                }
            }
        }

        private void ToDesktopBtn_Click(object sender, RoutedEventArgs e)
        {
            MixPanelTracking.Track("Desktop Mode Selected");
            if (ToDesktopClicked != null)
            {
                ToDesktopClicked(this, null);
            }
        }

        private void AppExitBtn_Click(object sender, RoutedEventArgs e)
        {
            MixPanelTracking.Track("App Exit Selected");
            if (AppExitClicked != null)
            {
                AppExitClicked(this, null);
            }
        }
    }
}
