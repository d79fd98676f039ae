/*
 * Declares recording quality presets, failure codes for a missing executable, device or output
 * path, and a recorder contract with a settable target file plus Start and Stop.
 */
namespace TELVAREN.Utils.IO
{
    public enum EScreenRecordQuality
    {
        QUALITY_DESKTOP,
        QUALITY_DEFAULT,
        QUALITY_WEB,
        LOW,
        MED,
        HIGH,
        HD
    }

    public enum ERROR_CODE
    {
        EXECUTABLE_MISSING,
        VIDEO_DEVICE_MISSING,
        AUDIO_DEVICE_MISSING,
        OUTPUT_PATH_INVALID,
        UNKNOWN
    }

    public interface IScreenRecorder
    {
        string TargetFile { get; set; }
        void Start();
        void Stop();
    }
}
