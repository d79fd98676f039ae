/*
 * Holds the document camera panel state for binding: the HD flag, the aspect ratio and the
 * picture-in-picture flag. Each change raises PropertyChanged. HD also raises HdEnabledEvt with
 * the new value.
 */
using System;
using TELVAREN.WPF.Controls.Composition;

namespace TELVAREN.WPF.Controls.ViewModels
{
    public enum eAspectRatio
    {
        _4_3,
        Custom
    }

    /// <summary>
    /// State of the document camera panel: HD, aspect ratio of the camera and picture-in-picture
    /// </summary>
    public class EyeSIGHTViewModel : ViewModelBase
    {
        private bool isHDState;
        private eAspectRatio aspectRatio = eAspectRatio._4_3;
        private bool isPipOn;

        public event EventHandler<bool> HdEnabledEvt;

        public bool IsHDState
        {
            get { return isHDState; }
            set
            {
                // Setting the same value again raises no notification and no HdEnabledEvt.
                if (isHDState != value)
                {
                    isHDState = value;
                    OnPropertyChanged("IsHDState");
                    // The event fires after PropertyChanged, and it fires only when the value
                    // really changed.
                    HdEnabledEvt?.Invoke(this, value);
                }
            }
        }

        public eAspectRatio AspectRatio
        {
            get { return aspectRatio; }
            // The setter is private, so ChangeAspectRatio is the only way in. It notifies even
            // when the value is unchanged.
            private set { aspectRatio = value; OnPropertyChanged("AspectRatio"); }
        }

        public bool IsPipOn
        {
            get { return isPipOn; }
            // The setter is private and HandlePipEvent is its only caller. It notifies even when
            // the value is unchanged.
            private set { isPipOn = value; OnPropertyChanged("IsPipOn"); }
        }

        public void ChangeAspectRatio(eAspectRatio ratio)
        {
            AspectRatio = ratio;
        }

        public void HandlePipEvent(bool pipChecked)
        {
            IsPipOn = pipChecked;
        }
    }
}
