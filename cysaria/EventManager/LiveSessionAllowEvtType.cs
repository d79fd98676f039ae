/*
 * Enumerates live session permission events for video, screen sharing and session initialization.
 */
namespace TELVAREN.QUATELOR.ScratchPad.EventManager
{
    public enum LiveSessionAllowEvtType { LSC_ALLOW_VIDEO, LSC_ALLOW_SCREENSHARE, LSC_INIT_SESSION};
}
