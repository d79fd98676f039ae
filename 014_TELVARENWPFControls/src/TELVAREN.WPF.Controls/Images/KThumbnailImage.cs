using TELVAREN.WPF.Controls.SearchLogic;

namespace TELVAREN.WPF.Controls.Images
{
    /// <summary>
    /// Search result tile: a thumbnail that knows its cloud object
    /// </summary>
    public class KThumbnailImage : ThumbnailImage
    {
        public MetaDataInfo MetaData { get; set; }

        public KThumbnailImage(string src, string original, string description, ImageType type, MetaDataInfo metaData)
            : base(src, original, description, type)
        {
            MetaData = metaData;
        }
    }
}
