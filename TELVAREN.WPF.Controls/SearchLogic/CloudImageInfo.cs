namespace TELVAREN.WPF.Controls.SearchLogic
{
    /// <summary>
    /// One image, video or text found in the cloud
    /// </summary>
    public class CloudImageInfo
    {
        public string Title { get; set; }

        public string Url { get; set; }

        /// <summary>
        /// Width and Height keep the text the search service returned. They are not parsed as
        /// numbers.
        /// </summary>
        public string Width { get; set; }

        public string Height { get; set; }

        public string DownloadPath { get; set; }

        /// <summary>
        /// May be null. MyCloudSearch then uses Url as the thumbnail source.
        /// </summary>
        public CloudImageInfo Thumbnail { get; set; }

        public MetaDataInfo MetaData { get; set; }
    }
}
