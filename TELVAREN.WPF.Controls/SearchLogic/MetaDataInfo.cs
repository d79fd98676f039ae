namespace TELVAREN.WPF.Controls.SearchLogic
{
    /// <summary>
    /// Key of an object in the cloud store
    /// </summary>
    public class MetaDataInfo
    {
        /// <summary>
        /// Key and Bucket together locate the object. Results built by TelvarenCloudApi leave
        /// MetaData null.
        /// </summary>
        public string Key { get; set; }

        public string Bucket { get; set; }
    }
}
