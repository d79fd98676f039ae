/*
 * A page menu that slides vertically using one TranslateTransform and one reused DoubleAnimation.
 * SlideIn animates Y to 0 and SlideOut animates it back to 70, each over 400 ms with exponential
 * easing. The close button closes the attached PageGrid if there is one, slides the menu out and
 * raises SlidedOut.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using TELVAREN.WPF.Controls.Dialogs;
using System.Windows.Media.Animation;
using TELVAREN.WPF.Controls.Buttons;
using TELVAREN.WPF.Controls.Interfaces;

namespace TELVAREN.QUATELOR.ScratchPad.Toolbars
{
    public partial class PageMenu : UserControl, ICanIgnoreTransform
    {
        public event EventHandler SlidedOut;
        public SortGrid PageGrid { get; set; }

        private TranslateTransform AnimTranslate;
        private DoubleAnimation MoveAnim;

        public PageMenu()
        {
            InitializeComponent();

            AnimTranslate = new TranslateTransform();
            // Starts at the same offset SlideOut targets, so the menu begins in its hidden
            // position.
            AnimTranslate.Y = 70;
            this.RenderTransform = AnimTranslate;

            // Only a target and duration are given, so each run starts from the current animated
            // Y. A slide interrupted midway reverses from where it is.
            MoveAnim = new DoubleAnimation(70, new Duration(new TimeSpan(0, 0, 0, 0, 400)));
            MoveAnim.EasingFunction = new ExponentialEase();

            this.Loaded += new RoutedEventHandler(PageMenu_Loaded);
        }

        private void PageMenu_Loaded(object sender, RoutedEventArgs e)
        {
            // Reapplies the same transform instance the animations drive, so AnimTranslate keeps
            // controlling this control's rendering after load.
            this.RenderTransform = AnimTranslate;
        }

        public void SlideOut()
        {
            // The shared animation's target is changed before each start, and BeginAnimation
            // replaces any slide already running on Y.
            MoveAnim.To = 70;
            AnimTranslate.BeginAnimation(TranslateTransform.YProperty, MoveAnim);
        }

        public void SlideIn()
        {
            MoveAnim.To = 0;
            AnimTranslate.BeginAnimation(TranslateTransform.YProperty, MoveAnim);
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            if (PageGrid != null)
            {
                PageGrid.Close();
            }
            SlideOut();
            if (SlidedOut != null)
            {
                // Handlers receive null event arguments and must not rely on them.
                SlidedOut(this, null);
            }
        }

        public bool IsTransformAllowed
        {
            get
            {
                return false;
            }
            set
            {
            }
        }
    }
}
