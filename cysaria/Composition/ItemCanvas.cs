/*
 * A WPF Canvas whose background image is kept as encoded string data in ImageData and rebuilt into
 * an ImageBrush when needed. Init runs when the control is initialized and again from
 * FinishPreparation. PrepareForSerialization records the current image size and drops the brush,
 * leaving ImageData and BackgroundImageSize as the data the brush is later rebuilt from.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Windows.Media.Imaging;
using TELVAREN.QUATELOR.ScratchPad.IO;
using TELVAREN.Utils.IO;
using TELVAREN.WPF.Controls.Composition;
using System.Windows.Media;
using TELVAREN.QUATELOR.ScratchPad.Composition;
using TELVAREN.WPF.Controls.Images;
using System.Windows.Media.Animation;

namespace TELVAREN.QUATELOR.ScratchPad.Composition
{
    public class ItemCanvas : Canvas, IPersistent
    {

        public string ImageData { get; set; }
        public Size BackgroundImageSize { get; set; }


        /// <summary>
        /// Decodes ImageData afresh on every read, asking for the size last recorded in
        /// BackgroundImageSize.
        /// </summary>
        public BitmapImage ImageSource
        {          
            get
            {
                return NImageHelper.GetBitmapImageFromString(ImageData, new Size(BackgroundImageSize.Width, BackgroundImageSize.Height));
            }
        }

        public KBackgroundTypes BackgroundType
        {
            get;
            set;
        }

        public void Init()
        {
            if(ImageData == null)
            {
                return;
            }

            // A background that is neither null nor an ImageBrush, such as a solid colour brush,
            // is left untouched.
            if (Background == null ||  Background is ImageBrush)
            {
                Background = new ImageBrush(ImageSource);      
            }
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            Init();
        }

        public void PrepareForSerialization()
        {
            if (Background is ImageBrush)
            {
                ImageBrush imageBrush = Background as ImageBrush;
                BackgroundImageSize = new Size(imageBrush.ImageSource.Width, imageBrush.ImageSource.Height);
                
                Background = null;
            }
        }

        public void InitAfterDeserialization()
        {
        }

        public void FinishPreparation()
        {
            Init();
        }

        public string ToJson()
        {
                return "{Item Canvas}";
        }
    }
}
