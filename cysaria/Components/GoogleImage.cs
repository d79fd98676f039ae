/*
 * Shows an image search result as a WPF Image. It starts on the result's thumbnail URL and swaps
 * Source between the thumbnail and the full-size URL whenever IsThumb changes.
 */
using Google.API.Search;
using System;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace TELVAREN.QUATELOR.ScratchPad.Components
{
    public class GoogleImage : Image
    {
        public IImageResult ImgResult;

        private bool _IsThumb;
        public bool IsThumb
        {
            get
            {
                return _IsThumb;
            }
            set
            {
                // The bitmap is rebuilt only on a real change, so setting the current value again
                // does not reload the image.
                if (_IsThumb != value)
                {
                    if (value == false)
                    {
                        Source = new BitmapImage(new Uri(ImgResult.Url));
                    }
                    else
                    {
                        Source = new BitmapImage(new Uri(ImgResult.TbImage.Url));
                    }
                }
                _IsThumb = value;
            }
        }

        public GoogleImage(IImageResult imgResult)
        {
            ImgResult = imgResult;
            // Sets the backing field directly, bypassing the setter's reload, because the next
            // line loads the thumbnail itself.
            _IsThumb = true;
            Source = new BitmapImage(new Uri(ImgResult.TbImage.Url));
        }
    }
}
