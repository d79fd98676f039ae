/*
 * A loading overlay whose text can be set from any thread and which fades in and out through
 * AnimationHelper.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using TELVAREN.LMS.Logic;

namespace TELVAREN.LMS.Controls
{
    public partial class SearchLoadingIndicator
    {
        public SearchLoadingIndicator()
        {
            InitializeComponent();
        }

        public void SetText(string text)
        {
            // Invoke blocks the caller until the UI thread has applied the text.
            Dispatcher.Invoke(new Action(() => LoadingInfoText.Text = text));
        }

        public void Show()
        {
            Visibility = Visibility.Visible;
            AnimationHelper.AppearSmoothly(this);
        }

        public void Hide()
        {
            // The control collapses only after the fade finishes, so the fade stays visible.
            AnimationHelper.DisappearSmoothly(this, (b, e) =>
            {
                Visibility = Visibility.Collapsed;
            });
        }
    }
}
