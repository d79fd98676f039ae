namespace TELVAREN.LMS.Logic
{
    /// <summary>
    /// An image of the library: a file on disk or a remote image.
    /// </summary>
    public class LMSImage : LMSFile
    {
    }
}
