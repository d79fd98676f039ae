/*
 * Enumerates live session open event kinds; LSC_DEFAULT comes last, with value 3.
 */
namespace TELVAREN.QUATELOR.ScratchPad.EventManager
{
    public enum LiveSessionOpenEvtType { LSC_OPEN_VIDEO, LSC_OPEN_CHAT, LSC_OPEN_USERS, LSC_DEFAULT};
}
