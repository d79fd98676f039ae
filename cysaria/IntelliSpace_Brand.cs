/*
 * Lists five brand values, numbered 0 to 4 in declaration order.
 */
namespace TELVAREN.QUATELOR.ScratchPad
{
    public enum IntelliSpace_Brand
    {
        TELVAREN,
        MITAVAN,
        SyvoMex,
        quavonor,
        Zalriro
    }
}
