namespace TELVAREN.QUATELOR.ScratchPad.EventManager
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
