/*
 * A button control that moves a toolbar between screen sides. A click switches the button itself
 * through SideSwitcherDelegate, then tells the ISwitchableControl given to the constructor to
 * switch as well. SwitchPosition raises Switched before the helper moves anything. It then picks
 * the button image from the resulting HorizontalAlignment.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using TELVAREN.WPF.Controls.Helpers;
using TELVAREN.WPF.Controls.Interfaces;
using TELVAREN.WPF.Controls.Buttons;

namespace TELVAREN.QUATELOR.ScratchPad.Toolbars
{
    public partial class ToolbarSideSwitcher : UserControl, ISwitchableControl
    {
        private ISwitchableControl ControledControl;
        private SideSwitcherDelegate SwitchHelper;
        public event EventHandler Switched;

        public HorizontalAlignment HorizontalPosition { get; set; }
        public VerticalAlignment VerticalPosition { get; set; }

        public ToolbarSideSwitcher(ISwitchableControl s)
        {
            InitializeComponent();
            SwitchHelper = new SideSwitcherDelegate(this);
            ControledControl = s;
            this.VerticalAlignment = VerticalAlignment.Top;
            this.HorizontalAlignment = HorizontalAlignment.Left;
            // Places the control 5 units past the left edge and centres it vertically. For
            // example, a screen height of 1080 and a control height of 100 give y = 540 − 50 =
            // 490.
            TransformHelper.Transform(this, -5, StaticHelper.ScreenHeight / 2 - this.Height / 2);
            HorizontalPosition = HorizontalAlignment.Left;
            VerticalPosition = VerticalAlignment.Center;
        }

        private void SwitchBtn_Click(object sender, RoutedEventArgs e)
        {
            SwitchPosition();
            ControledControl.SwitchPosition();
        }

        public void SwitchPosition()
        {
            if (Switched != null) { Switched(this, null); }
            SwitchHelper.SwitchPosition();
            // Runs after the helper has changed alignment, so the icon matches the new side: Left
            // shows TIConLeftImg, any other alignment shows TIConRightImg.
            SwitchBtn.Content = this.HorizontalAlignment == HorizontalAlignment.Left ? (Image)this.Resources["TIConLeftImg"] : (Image)this.Resources["TIConRightImg"];
        }
    }
}
