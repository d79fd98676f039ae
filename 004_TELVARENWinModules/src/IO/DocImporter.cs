using System.Windows.Forms;
using log4net;

namespace TELVAREN.Utils.IO
{
    public enum DocImportType { AS_PDF_VIEWER, AS_IMAGES, AS_PAGE_SLIDES, AS_NONE }
}
