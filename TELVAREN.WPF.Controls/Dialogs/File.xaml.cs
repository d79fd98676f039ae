/*
 * Classifies file MIME type strings into coarse categories (image, video, PDF, Word, Excel,
 * PowerPoint) and uses that to choose a WPF DataTemplate for each file entry. FileMap holds the
 * static, case-insensitive lookup table. FileTypeDataTemplateSelector reads that table on every
 * SelectTemplate call and returns one of its seven template properties. MyFileDetails is a plain
 * settable record of a file's identifiers, name, type, URL and timestamps, with no behaviour of
 * its own.
 */
using System;
using System.Windows.Controls;
using TELVAREN.WPF.Controls.Dialogs;
using System.Collections.Generic;

namespace TELVAREN.WPF.Controls.Dialogs
{
    /// <summary>
    /// Only the static table is used; the empty constructor adds nothing, so there is no need to
    /// create an instance.
    /// </summary>
    public class FileMap
    {
        public FileMap()
        {
        }

        /// <summary>
        /// Keys are MIME type strings, not file extensions, compared with OrdinalIgnoreCase, so
        /// "Image/PNG" matches "image/png". Some audio types (audio/mp4, audio/webm) map to
        /// TYPE_VIDEO and text/plain maps to TYPE_DOC. Adding a duplicate key, even one that
        /// differs only in case, makes the initializer throw when the type is first used.
        /// </summary>
        public static Dictionary<string, eMyFileType> FileExtToTypeDict = new Dictionary<string, eMyFileType>(StringComparer.OrdinalIgnoreCase)
        {
            { "image/jpeg", eMyFileType.TYPE_IMAGE },
            {"image/jpg",eMyFileType.TYPE_IMAGE},
            {"image/bmp",eMyFileType.TYPE_IMAGE},
            {"image/png",eMyFileType.TYPE_IMAGE},
            {"image/tiff",eMyFileType.TYPE_IMAGE},
            {"image/svg+xml",eMyFileType.TYPE_IMAGE},
            {"video/mp4",eMyFileType.TYPE_VIDEO},
            {"audio/mp4",eMyFileType.TYPE_VIDEO},
            {"application/mp4",eMyFileType.TYPE_VIDEO},
            {"audio/webm",eMyFileType.TYPE_VIDEO},
            {"video/webm",eMyFileType.TYPE_VIDEO},
            {"video/mpeg",eMyFileType.TYPE_VIDEO},
            {"video/x-flv",eMyFileType.TYPE_VIDEO},
            {"application/x-mpegURL",eMyFileType.TYPE_VIDEO},
            {"video/MP2T",eMyFileType.TYPE_VIDEO},
            {"video/3gpp",eMyFileType.TYPE_VIDEO},
            {"video/quicktime",eMyFileType.TYPE_VIDEO},
            {"video/x-msvideo",eMyFileType.TYPE_VIDEO},
            {"video/x-ms-wmv",eMyFileType.TYPE_VIDEO},
            {"video/mov",eMyFileType.TYPE_VIDEO},
            {"video/avi",eMyFileType.TYPE_VIDEO},
            {"video/wmv",eMyFileType.TYPE_VIDEO},
            {"application/vnd.ms-excel",eMyFileType.TYPE_XLS},
            {"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet",eMyFileType.TYPE_XLS},
            {"application/vnd.openxmlformats-officedocument.spreadsheetml.template",eMyFileType.TYPE_XLS},
            {"application/vnd.ms-excel.sheet.macroEnabled.12",eMyFileType.TYPE_XLS},
            {"application/vnd.ms-excel.template.macroEnabled.12",eMyFileType.TYPE_XLS},
            {"application/vnd.ms-excel.addin.macroEnabled.12",eMyFileType.TYPE_XLS},
            {"application/vnd.ms-excel.sheet.binary.macroEnabled.12",eMyFileType.TYPE_XLS},
            {"application/msword",eMyFileType.TYPE_DOC},
            {"application/vnd.openxmlformats-officedocument.wordprocessingml.document",eMyFileType.TYPE_DOC},
            {"application/vnd.openxmlformats-officedocument.wordprocessingml.template",eMyFileType.TYPE_DOC},
            {"application/vnd.ms-word.document.macroEnabled.12",eMyFileType.TYPE_DOC},
            {"application/vnd.ms-word.template.macroEnabled.12",eMyFileType.TYPE_DOC},
            {"text/plain",eMyFileType.TYPE_DOC},
            {"application/vnd.ms-powerpoint",eMyFileType.TYPE_PPT},
            {"application/vnd.openxmlformats-officedocument.presentationml.presentation",eMyFileType.TYPE_PPT},
            {"application/vnd.openxmlformats-officedocument.presentationml.template",eMyFileType.TYPE_PPT},
            {"application/vnd.openxmlformats-officedocument.presentationml.slideshow",eMyFileType.TYPE_PPT},
            {"application/vnd.ms-powerpoint.addin.macroEnabled.12",eMyFileType.TYPE_PPT},
            {"application/vnd.ms-powerpoint.presentation.macroEnabled.12",eMyFileType.TYPE_PPT},
            {"application/vnd.ms-powerpoint.template.macroEnabled.12",eMyFileType.TYPE_PPT},
            {"application/vnd.ms-powerpoint.slideshow.macroEnabled.12",eMyFileType.TYPE_PPT},
            {"application/pdf",eMyFileType.TYPE_PDF}
        };
    }

    /// <summary>
    /// Dates are kept as raw strings and Type is a free string, so nothing here parses or checks
    /// them.
    /// </summary>
    public class MyFileDetails
    {
        public string Name { get; set; }

        public bool IsPublished { get; set; }

        public string Id { get; set; }

        public string InstituteId { get; set; }

        public string ClassId { get; set; }

        public string TeacherId { get; set; }

        public string Type { get; set; }

        public string Url { get; set; }

        public string CreatedAt { get; set; }

        public string UpdatedAt { get; set; }

        public MyFileDetails() { }
    }

    /// <summary>
    /// Each template property is expected to be assigned from XAML; if one is left unset, the
    /// matching category gets a null template.
    /// </summary>
    public class FileTypeDataTemplateSelector : System.Windows.Controls.DataTemplateSelector
    {
        public System.Windows.DataTemplate PdfTemplate { get; set; }

        public System.Windows.DataTemplate DocTemplate { get; set; }

        public System.Windows.DataTemplate XlsTemplate { get; set; }

        public System.Windows.DataTemplate PptTemplate { get; set; }

        public System.Windows.DataTemplate ImageTemplate { get; set; }

        public System.Windows.DataTemplate VideoTemplate { get; set; }

        public System.Windows.DataTemplate UnknownTemplate { get; set; }

        public override System.Windows.DataTemplate SelectTemplate(object item, System.Windows.DependencyObject container)
        {
            // A null item yields no template rather than UnknownTemplate.
            if (item == null) return null;

            // The bound item must be the type string itself; a non-string item makes this cast
            // throw.
            string data = (string)item;

            eMyFileType type = eMyFileType.TYPE_NONE;

            // Example: "VIDEO/MP4" is lowercased to "video/mp4", found as TYPE_VIDEO, and the
            // switch returns VideoTemplate.
            var isFound = FileMap.FileExtToTypeDict?.TryGetValue(data.ToLower(), out type);

            // Any value without its own case, including TYPE_NONE, falls through to
            // UnknownTemplate.
            switch (type)
            {
                case eMyFileType.TYPE_IMAGE: return this.ImageTemplate;
                case eMyFileType.TYPE_VIDEO: return this.VideoTemplate;
                case eMyFileType.TYPE_PDF: return this.PdfTemplate;
                case eMyFileType.TYPE_DOC: return this.DocTemplate;
                case eMyFileType.TYPE_XLS: return this.XlsTemplate;
                case eMyFileType.TYPE_PPT: return this.PptTemplate;
                case eMyFileType.TYPE_NONE:
                default: return this.UnknownTemplate;
            }
        }
    }
}
