/*
 * Four upload outcomes, numbered 0 to 3, each with an alias: NotRequired equals Failed, and
 * StorageExceed equals SignedURLReceived.
 */
namespace TELVAREN.QUATELOR.ScratchPad
{
    public enum eMediaUploadResult
    {
        Failed,
        NotRequired = Failed,
        Successful,
        Success = Successful,
        SignedURLReceived,
        StorageExceed = SignedURLReceived,
        Error,
        UploadError = Error
    }
}
