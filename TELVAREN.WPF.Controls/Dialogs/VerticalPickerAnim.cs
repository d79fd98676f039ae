/*
 * Slides a control down and back along the Y axis with one shared 400 ms exponential-ease
 * animation. Open moves it down by its own height plus verticalOffset, and Close returns it to 0.
 * Each call starts from the current position, so reversing mid-slide continues smoothly.
 */
using TELVAREN.WPF.Controls.Buttons;
using TELVAREN.WPF.Controls.Helpers;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace TELVAREN.WPF.Controls.Dialogs
{
    public class VerticalPickerAnim : UserControl
    {
        /// <summary>
        /// Extra gap added below the control's height when opening; for example, a height of 200
        /// with the default 55 moves the control to Y 255.
        /// </summary>
        public int verticalOffset { get; set; } = 55;

        DoubleAnimation MoveAni;
        TranslateTransform TranslateTrans;

        public VerticalPickerAnim()
        {
            // A new TranslateTransform is added only when none has been set, so a transform
            // assigned before construction is cast and reused.
            if (this.RenderTransform == Transform.Identity)
            {
                this.RenderTransform = new TranslateTransform();
            }

            // No From is set, so each run animates from the current Y value; this lets Open and
            // Close interrupt each other without a jump.
            MoveAni = new DoubleAnimation(0, new Duration(new TimeSpan(0, 0, 0, 0, 400)));

            MoveAni.EasingFunction = new ExponentialEase();

            TranslateTrans = (TranslateTransform)this.RenderTransform;
        }

        public void Open()
        {
            // ActualHeight is read at call time, so Open before layout has run moves the control
            // only by verticalOffset.
            MoveAni.To = this.ActualHeight + verticalOffset;

            TranslateTrans.BeginAnimation(TranslateTransform.YProperty, MoveAni);
        }

        public void Close()
        {
            MoveAni.To = 0;

            TranslateTrans.BeginAnimation(TranslateTransform.YProperty, MoveAni);
        }



    }
}
