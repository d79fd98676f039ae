/*
 * Base event arguments wrapping one FloscPoint and exposing its Id and Location, kept by reference
 * so later changes to the point show through.
 */
using System;

namespace TELVAREN.EyeRIS.Receiver.FloscEvents
{
    public abstract class FloscEventArgs:System.EventArgs
    {
        public long Id
        {
            get
            {
                return FPoint.Id;
            }
        }

        protected FloscPoint FPoint;

        public System.Windows.Point GetPosition()
        {
            return FPoint.Location;
        }

        public FloscEventArgs(FloscPoint point)
        { FPoint = point; }
    }
}
