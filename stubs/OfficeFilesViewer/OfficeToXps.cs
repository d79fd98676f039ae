// Stand-in for OfficeFilesViewer (Office to XPS through Office interop): does no real work; Office is not available.
namespace OfficeFilesViewer
{
    public enum ConversionResult
    {
        OK = 0,
        InvalidFilePath = 1,
        UnexpectedError = 2,
        ErrorUnableToInitializeOfficeApp = 3,
        ErrorUnableToOpenOfficeFile = 4,
        ErrorUnableToAccessOfficeInterop = 5,
        ErrorUnableToExportToXps = 6
    }

    public class OfficeToXpsConversionResult
    {
        public OfficeToXpsConversionResult(ConversionResult result)
        {
            Result = result;
        }

        public ConversionResult Result { get; private set; }
    }

    public static class OfficeToXps
    {
        public static OfficeToXpsConversionResult ConvertToXps(string sourceFilePath, ref string resultFilePath)
        {
            return new OfficeToXpsConversionResult(ConversionResult.ErrorUnableToInitializeOfficeApp);
        }
    }
}
