/*
 * Relays the extra tool buttons to the host, mostly as plain events. For some tools it builds the
 * element itself and passes it out through a DropLayer event for the host to place. The EyeSIGHT
 * button branches on the configured brand: for MITAVAN it only signals the host. For any other
 * brand it creates an EyeSIGHTInterface, runs it through TransformHelper.TransformToCenter, hands
 * it out, links it to its top visual ancestor and starts it. Images dropped from that interface
 * come back through EyeSIGHT_ImageDropped and are forwarded with this picker as sender.
 */
using TELVAREN.Widgets;
using TELVAREN.WPF.Controls.DropLayer;
using TELVAREN.WPF.Controls.Helpers;
using TELVAREN.WPF.Controls.Player;
using System;
using System.Windows;
using System.Windows.Media;
using TELVAREN.WPF.Controls.Composition;

namespace TELVAREN.QUATELOR.ScratchPad.Toolbars.Picker
{
    /// <summary>
    /// Interaction logic for ExtrasPicker.xaml
    /// </summary>
    public partial class ExtrasPicker : AnimationPicker
    {
        public event EventHandler CurtainBtnClicked;
        public event EventHandler EyeSIGHTBtnClicked;
        public event EventHandler SpotlightBtnClicked;
        public event DropLayerEventHandler EyeSIGHTInterfaceDropped;
        public event DropLayerEventHandler EyeSIGHTImageDropped;
        public event DropLayerEventHandler BrowserDropped;
        public event DropLayerEventHandler MathWidgetDropped;
        public event EventHandler WidgetSelected;
        public event EventHandler ConferenceClicked;

        public ExtrasPicker() : base()
        {
            InitializeComponent();
        }

        private void SpotlightBtn_Click(object sender, RoutedEventArgs e)
        {
            if (SpotlightBtnClicked != null)
            {
                SpotlightBtnClicked.Invoke(this, EventArgs.Empty);
            }
        }

        private void CurtainBtn_Click(object sender, RoutedEventArgs e)
        {
            if (CurtainBtnClicked != null)
            {
                CurtainBtnClicked.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Most recently created interface. Each non-MITAVAN click replaces it with a new one, and
        /// the earlier one keeps its ImageDropped subscription.
        /// </summary>
        EyeSIGHTInterface EyeSIGHT;

        private void EyeSIGHTBtn_Click(object sender, RoutedEventArgs e)
        {
            // With brand MITAVAN the host gets only EyeSIGHTBtnClicked. For any other brand an
            // interface is built, but only when EyeSIGHTInterfaceDropped has a subscriber to
            // receive it.
            if (ConfigurationSettings.GetInstance().CurrentBrand == IntelliSpace_Brand.MITAVAN)
            {
                if (EyeSIGHTBtnClicked != null)
                {
                    EyeSIGHTBtnClicked.Invoke(this, EventArgs.Empty);
                }
            }
            else if (EyeSIGHTInterfaceDropped != null)
            {
                //
                // Launch interface, with ImageDropped handled
                //
                EyeSIGHT = new EyeSIGHTInterface();
                EyeSIGHT.SetScaleThumb(false);
                EyeSIGHT.ImageDropped += EyeSIGHT_ImageDropped;
                EyeSIGHT.RenderTransform = new MatrixTransform();

                FrameworkElement element = EyeSIGHT;
                // If the interface already sits inside a GroupCanvas, the outermost group is
                // positioned and handed out instead of the interface alone.
                if (EyeSIGHT.Parent != null && EyeSIGHT.Parent is GroupCanvas)
                {
                    GroupCanvas gi = GroupCanvas.GetTopMostGroupParent(EyeSIGHT.Parent as GroupCanvas);
                    element = gi;
                }

                TransformHelper.TransformToCenter(element, new Size(StaticHelper.ScreenWidth, StaticHelper.ScreenHeight));
                EyeSIGHTInterfaceDropped.Invoke(this, new DropLayerEventArgs(element));
                // The top-most ancestor is looked up only after the drop event, because the
                // handlers are what put the interface into a visual tree. A null result leaves
                // HookParent unset.
                var eyeSIGHTParent = VisualHierarchyHelper.GetTopMostElement(EyeSIGHT);
                if (eyeSIGHTParent != null)
                {
                    EyeSIGHT.HookParent = eyeSIGHTParent;
                }

                EyeSIGHT.Play();
            }
        }

        private void EyeSIGHT_ImageDropped(object sender, DropLayerEventArgs args)
        {
            // The brand check repeats here. The event is re-raised with this picker as sender, and
            // the interface's args are passed through unchanged.
            if (ConfigurationSettings.GetInstance().CurrentBrand != IntelliSpace_Brand.MITAVAN)
            {
                EyeSIGHTImageDropped?.Invoke(this, args);
            }
        }

        private void ClickRevealBtn_Click(object sender, RoutedEventArgs e)
        {
            if (WidgetSelected != null)
            {
                // The sender is a new ClickReveal instance rather than the picker, so handlers
                // receive the widget to show through the sender argument.
                WidgetSelected.Invoke(new ClickReveal(), EventArgs.Empty);
            }
        }

        private void ConferenceBtn_Click(object sender, RoutedEventArgs e)
        {
            if (ConferenceClicked != null)
            {
                ConferenceClicked.Invoke(this, EventArgs.Empty);
            }
        }

        private void BrowserBtn_Click(object sender, RoutedEventArgs e)
        {
            // Drops a browser opened at a fixed start page.
            DropBrowser("http://www.google.com");
        }

         private void DropBrowser(string url)
        {
            // Without a BrowserDropped subscriber no browser is created. The browser is placed
            // inside a new GroupCanvas, and that group is what handlers receive.
            if (BrowserDropped != null)
            {
                InternetBrowserCef browser = new InternetBrowserCef(url);
                browser.Closed += browser_Closed;
                GroupCanvas element = new GroupCanvas();
                element.Add(browser);
                BrowserDropped.Invoke(this, new DropLayerEventArgs(element));
            }
        }

        private void browser_Closed(object sender, EventArgs e)
        {
            if (sender is GroupCanvas)
            {
                if ((sender as GroupCanvas).Children.Count > 0)
                {
                    var site = (sender as GroupCanvas).Children[0];
                   
                }
            }   
        }

        private void browser_ExternalLinkOpened(object sender, EventArgs e)
        {
            // The address for the new browser is taken from sender.ToString().
            DropBrowser(sender.ToString());
        }

        private void MathWidgetBtn_Click(object sender, RoutedEventArgs e)
        {
        }
    }
}
