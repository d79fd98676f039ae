/*
 * Lists the four shape kinds, numbered 0 to 3 in declared order.
 */
namespace TELVAREN.QUATELOR.ScratchPad.DropLayer
{
    public enum ShapeEnum { Rectangle, Ellipse, Triangle, Hexagon}
}
