/*
 * Turns presses on the activity picker's panels into a click sound, and releases into events. Each
 * MouseDown handler plays the shared sound, and the matching MouseUp handler raises
 * GroupMakerClicked or RandomStudentClicked for whoever has subscribed. The action therefore fires
 * on release, not on press.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;
using TELVAREN.QUATELOR.ScratchPad.Helpers;

namespace TELVAREN.QUATELOR.ScratchPad.Toolbars.Picker
{
    /// <summary>
    /// Interaction logic for KActivityPicker.xaml
    /// </summary>
    public partial class KActivityPicker : AnimationPicker
    {
        #region Events

        /// <summary>
        /// Raised with this picker as sender and null event data, so handlers must not read the
        /// args.
        /// </summary>
        public event EventHandler GroupMakerClicked;

        public event EventHandler RandomStudentClicked;

        #endregion

        public KActivityPicker()
        {
            InitializeComponent();
        }

        private void PollingStack_MouseUp(object sender, MouseButtonEventArgs e)
        {
        }

        private void PollingStack_MouseDown(object sender, MouseButtonEventArgs e)
        {
            PlaySoundHelper.PlaySound();
        }

        private void GroupMakerStack_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // The null check skips raising when no handler is attached, because invoking a null
            // delegate would throw NullReferenceException.
            if (GroupMakerClicked != null)
            {
                GroupMakerClicked(this, null);
            }
        }

        private void GroupMakerStack_MouseDown(object sender, MouseButtonEventArgs e)
        {
            PlaySoundHelper.PlaySound();
        }

        private void RandomSelectStack_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (RandomStudentClicked != null)
            {
                RandomStudentClicked(this, null);
            }
        }

        private void RandomSelectStack_MouseDown(object sender, MouseButtonEventArgs e)
        {
            PlaySoundHelper.PlaySound();
        }
    }
}
