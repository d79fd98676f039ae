// Stand-in for the Microsoft Office interop assemblies: does no real work. Office is not reachable,
// so creating an Application throws COMException("Office not available").
using System.Runtime.InteropServices;

namespace Microsoft.Office.Core
{
    public enum MsoTriState { msoTrue = -1, msoFalse = 0 }
}

namespace Microsoft.Office.Interop
{
    internal static class Office
    {
        /// <summary>
        /// Every Application constructor and every open, save and export call throws this, whereas
        /// the real interop starts Office and does the work. Every Quit and Close here does
        /// nothing.
        /// </summary>
        internal static COMException NotAvailable()
        {
            return new COMException("Office not available");
        }
    }
}

namespace Microsoft.Office.Interop.Excel
{
    public enum XlFixedFormatType { xlTypePDF = 0 }

    public enum XlPlatform { xlWindows = 2 }

    public class Application
    {
        public Application()
        {
            throw Office.NotAvailable();
        }

        public Workbooks Workbooks { get; private set; }

        public void Quit()
        {
        }
    }

    public class Workbooks
    {
        public Workbook Open(string Filename, object UpdateLinks, object ReadOnly, object Format, object Password, object WriteResPassword,
            object IgnoreReadOnlyRecommended, object Origin, object Delimiter, object Editable, object Notify, object Converter,
            object AddToMru, object Local, object CorruptLoad)
        {
            throw Office.NotAvailable();
        }
    }

    public class Workbook
    {
        public void ExportAsFixedFormat(XlFixedFormatType Type, object Filename, object Quality, object IncludeDocProperties,
            object IgnorePrintAreas, object From, object To, object OpenAfterPublish, object FixedFormatExtClassPtr)
        {
            throw Office.NotAvailable();
        }

        public void Close(object SaveChanges, object Filename, object RouteWorkbook)
        {
        }
    }
}

namespace Microsoft.Office.Interop.PowerPoint
{
    using Microsoft.Office.Core;

    public enum PpSaveAsFileType { ppSaveAsJPG = 17, ppSaveAsPDF = 32 }

    public enum PpWindowState { ppWindowMinimized = 2 }

    public class Application
    {
        public Application()
        {
            throw Office.NotAvailable();
        }

        public PpWindowState WindowState { get; set; }
        public Presentations Presentations { get; private set; }

        public void Quit()
        {
        }
    }

    public class Presentations
    {
        public Presentation Open(string FileName, MsoTriState ReadOnly, MsoTriState Untitled, MsoTriState WithWindow)
        {
            throw Office.NotAvailable();
        }

        public Presentation Open2007(string FileName, MsoTriState ReadOnly, MsoTriState Untitled, MsoTriState WithWindow, MsoTriState OpenAndRepair)
        {
            throw Office.NotAvailable();
        }
    }

    public class Presentation
    {
        public void SaveAs(string FileName, PpSaveAsFileType FileFormat, MsoTriState EmbedTrueTypeFonts)
        {
            throw Office.NotAvailable();
        }

        public void Close()
        {
        }
    }
}

namespace Microsoft.Office.Interop.Word
{
    public enum WdSaveFormat { wdFormatPDF = 17 }

    public class Application
    {
        public Application()
        {
            throw Office.NotAvailable();
        }

        public Documents Documents { get; private set; }

        public void Quit(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument)
        {
        }
    }

    public class Documents
    {
        public Document Open(ref object FileName, ref object ConfirmConversions, ref object ReadOnly, ref object AddToRecentFiles,
            ref object PasswordDocument, ref object PasswordTemplate, ref object Revert, ref object WritePasswordDocument,
            ref object WritePasswordTemplate, ref object Format, ref object Encoding, ref object Visible,
            ref object OpenAndRepair, ref object DocumentDirection, ref object NoEncodingDialog, ref object XMLTransform)
        {
            throw Office.NotAvailable();
        }
    }

    public class Document
    {
        public void SaveAs(ref object FileName, ref object FileFormat, ref object LockComments, ref object Password,
            ref object AddToRecentFiles, ref object WritePassword, ref object ReadOnlyRecommended, ref object EmbedTrueTypeFonts,
            ref object SaveNativePictureFormat, ref object SaveFormsData, ref object SaveAsAOCELetter, ref object Encoding,
            ref object InsertLineBreaks, ref object AllowSubstitutions, ref object LineEnding, ref object AddBiDiMarks)
        {
            throw Office.NotAvailable();
        }

        public void Close(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument)
        {
        }
    }
}
