/*
 * This is the vertical form of the same slide. The constructor installs a TranslateTransform on
 * the control. Open animates its Y offset to 210, scaled by AnimeFactor and signed by
 * DirectionFactor, and Close animates Y back to 0, both with one 400 ms exponential ease.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media;

namespace TELVAREN.QUATELOR.ScratchPad.Toolbars.Picker
{
    public class AnimationPickerVertical : System.Windows.Controls.UserControl
    {
        #region Global Declaration

        /// <summary>
        /// Animation settings for sliding windows
        /// </summary>
        private DoubleAnimation MoveAni;

        private TranslateTransform TranslateTrans;

        #endregion

        public int DirectionFactor = -1;

        /// <summary>
        /// How fast each toggler moves
        /// 1.0 (default)
        /// </summary>
        public double ToValueFactor { get; set; } = 1;

        /// <summary>
        /// How fast each toggler moves
        /// 1.0 (default)
        /// </summary>
        public double AnimeFactor { get; set; } = 1.0;

        public AnimationPickerVertical()
            : base()
        {
            if (this.RenderTransform == Transform.Identity)
            {
                this.RenderTransform = new TranslateTransform();
            }
            // ToValueFactor is read only here, so with its default of 1 the first target is -240.
            // Open and Close set To themselves before each start.
            this.MoveAni = new DoubleAnimation(-240 * ToValueFactor, new Duration(new TimeSpan(0, 0, 0, 0, 400)));
            this.MoveAni.EasingFunction = new ExponentialEase();

            this.TranslateTrans = (TranslateTransform)RenderTransform;
        }

        /// <summary>
        /// Open animation
        /// </summary>
        public void Open()
        {
            // The defaults give -210, which slides the control up by 210.
            MoveAni.To = 210 * AnimeFactor * DirectionFactor;
            TranslateTrans.BeginAnimation(TranslateTransform.YProperty, MoveAni);
        }

        /// <summary>
        /// Close animation
        /// </summary>
        public void Close()
        {
            MoveAni.To = 0;
            TranslateTrans.BeginAnimation(TranslateTransform.YProperty, MoveAni);
        }

    }
}
