/*
 * Lists two text placements; Bellow is an alias with the same value as Bottom.
 */
namespace TELVAREN.QUATELOR.ScratchPad.Components
{
    public enum TextPosition
    {
        Top,
        Bottom,
        Bellow = Bottom
    }
}
