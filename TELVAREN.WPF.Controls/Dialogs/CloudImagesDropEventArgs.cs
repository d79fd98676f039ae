namespace TELVAREN.WPF.Controls.Dialogs
{
    using System;
    using System.Collections.Generic;
    using SearchLogic;
    /// <summary>
    /// import image event taken out
    /// </summary>
    public class CloudImagesDropEventArgs : EventArgs
    {
        /// <summary>
        /// list of images
        /// </summary>
        public List<CloudImageInfo> CloudImages { get; set; }

        public bool IsFullScreen { get; set; }

        public CloudImagesDropEventArgs(List<CloudImageInfo> _cloudImages,bool _isfullscreen) : base()
        {
            // Stores the caller's list reference, so later changes the caller makes to that list
            // show through here.
            CloudImages = _cloudImages;

            IsFullScreen = _isfullscreen;
        }
    }
}
