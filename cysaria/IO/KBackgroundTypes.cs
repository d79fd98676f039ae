/*
 * Enumerates the seven background choices; BG_CUSTOM comes last, with value 6.
 */
namespace TELVAREN.QUATELOR.ScratchPad.IO
{
    public enum KBackgroundTypes { BG_DARK, BG_LIGHT, BG_GREEN, BG_LINES, BG_MATH, BG_ENGLISH, BG_CUSTOM }
}
