/*
 * Lists four document import modes; every later name is an alias sharing a base member's value, so
 * they compare equal.
 */
using System.Windows.Forms;
using log4net;

namespace TELVAREN.Utils.IO
{
    public enum DocImportType { AS_PDF_VIEWER, AS_IMAGES, AS_PAGE_SLIDES, AS_NONE,
        ImportAsIs = AS_PDF_VIEWER, Normal = AS_PDF_VIEWER, DocImportDefault = AS_PDF_VIEWER, ARCHIVE = AS_PDF_VIEWER,
        ImportAsImagesPage = AS_IMAGES,
        ImportAsInBrowser = AS_PAGE_SLIDES, ImportnExpand = AS_PAGE_SLIDES, DocImportOfficeFile = AS_PAGE_SLIDES }
}
