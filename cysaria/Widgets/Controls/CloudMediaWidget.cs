using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using log4net;

using TELVAREN.WPF.Controls.Interfaces;
using Google.API.Search;

using TELVAREN.WPF.Controls.SearchLogic;

using TELVAREN.QUATELOR.ScratchPad.Composition;
using TELVAREN.QUATELOR.ScratchPad.Widgets.Menu;
using TELVAREN.QUATELOR.ScratchPad.Language;
using TELVAREN.IntelliSpace.Res;





namespace TELVAREN.QUATELOR.ScratchPad.Widgets.Controls
{
    /// <summary>
    /// Provide capability to searching content from cloud.
    /// This will get the images from telvaren cloud
    /// </summary>
    public class CloudMediaWidget : ImageSearchDropTarget, INotDeleteable
    {
        #region Properties

        /// <summary>
        /// Variables
        /// </summary>
        private delegate void SimpleDelegate();

        protected static readonly ILog log =
            LogManager.GetLogger(typeof(CloudMediaWidget));

        #endregion

        #region Members

        /// <summary>
        /// Hold image result buffer
        /// </summary>
        private IList<FrameworkElement> ImageResults;

        /// <summary>
        /// Gets or sets the result buffer
        /// </summary>
        IList<IImageResult> ResultBuffer;

        /// <summary>
        /// Gets or sets the result icloud buffer
        /// </summary>
        List<CloudImageInfo> ICloudResultBuffer;

        /// <summary>
        /// Gets or sets keyword buffer
        /// </summary>
        string KeywordBuffer;

        #endregion
        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="canvas"> Canvas</param>
        /// <param name="transframe"> Transform frame</param>
        public CloudMediaWidget(INCanvas canvas, TransformFrame transframe)
        {
            this.InitializeImageSearch(canvas, transframe);
                

            this.ThumbImage.Content = new BitmapImage(new Uri(
                ResHelper.GetImagePath("cnxcloud.png"),
                UriKind.RelativeOrAbsolute));
        }
        #endregion

        #region Functions

        /// <summary>
        /// Search content in free form canvas based on the selected content 
        /// </summary>
        /// <param name="searchword"> Keyword</param>
        protected override void Search(string searchword)
        {
            // Blank or whitespace keywords are ignored. The buffers keep the results and keyword
            // of the previous search.
            if (!string.IsNullOrWhiteSpace(searchword))
            {
                try
                {
                    // Any exception from the cloud search falls back to an offline image search
                    // for the same keyword.
                    MyCloudSearch search = 
                        new MyCloudSearch(searchword);
                    ICloudResultBuffer =  search.Search();
                }
                catch (Exception exc)
                {
                    log.Debug(exc.Message);
                    log.Debug(exc.StackTrace);                    

                    TELVAREN.WPF.Controls.Helpers.UniSearchHelperObject searchobject;
                    searchobject = TELVAREN.WPF.Controls.Dialogs.OnlineMediaSearch.SearchOffline(
                        searchword, WPF.Controls.Dialogs.MediaType.Image);

                    if (searchobject != null && searchobject.ICloudResult != null)
                    {
                        ICloudResultBuffer = searchobject.ICloudResult;
                    }
                    else
                    {
                        // When both searches fail, ICloudResultBuffer is left as it was before
                        // this call.
                        MessageBox.Show(LangSource.Get("CouldNotLoadMedia"),
                       LangSource.Get("CouldNotLoadMediaTitle"),
                       MessageBoxButton.OK,
                       MessageBoxImage.Exclamation);
                    }
                }
                // Set whether or not results were found. It is passed as the keyword when results
                // are raised.
                KeywordBuffer = searchword;                         
            }
        }                                               

        /// <summary>
        /// Show result as content on the slide
        /// </summary>
        protected override void ShowResults()
        {
            if (ImageResults != null)
                ImageResults.Clear();

            ImageResults =
                MyCloudSearch.GetThumbnails(ICloudResultBuffer);            

            // The drop event is raised only when thumbnails came back. ResultText is hidden in
            // either case.
            if (ImageResults != null)
            {
                this.OnImageResultDropped(
                new EventArguments.ImageResultDroppedEventArgs(ImageResults, KeywordBuffer));                      
            }
            
            ResultText.Visibility = Visibility.Hidden;
        }
        #endregion
    }
}
