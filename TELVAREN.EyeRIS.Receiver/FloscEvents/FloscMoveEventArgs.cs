/*
 * Event arguments for a point that moved, wrapping that point.
 */
using TELVAREN.EyeRIS.Receiver;

namespace TELVAREN.EyeRIS.Receiver.FloscEvents
{
    public class FloscMoveEventArgs:FloscEventArgs
    {
        public FloscMoveEventArgs(FloscPoint p):base(p)
        {}
    }
}
