/*
 * Describes one stored file record; string properties start empty, except StoredFileId, which
 * stays null until it is set.
 */
using System;

namespace TELVAREN.Web.Flow.FileStoreModels
{
    public class FlowFileModel
    {
        public string Id { get; set; } = string.Empty;
        /// <summary>
        /// IsPublic is held as text rather than a bool, so callers compare string values.
        /// </summary>
        public string IsPublic { get; set; } = string.Empty;
        public string Filename { get; set; } = string.Empty;
        public string MimeType { get; set; } = string.Empty;
        public bool FileStored { get; set; }
        public DateTime UpdatedAt { get; set; }
        public DateTime CreatedAt { get; set; }
        public string StoredFileId { get; set; }
    }
}
