/*
 * A WPF TouchDevice for one reported point, holding a fixed location and touch action so raised
 * TouchEventArgs can answer position queries.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace TELVAREN.EyeRIS.Receiver
{    
    public class FloscTouchDevice : TouchDevice
    {
        private Point Location;
        private TouchAction LastAction;

        public FloscTouchDevice(Point loc, long id, TouchAction action)
            : base((int)id)
        {
            Location = loc;
            LastAction = action;
        }

        public override TouchPointCollection GetIntermediateTouchPoints(IInputElement relativeTo)
        {
            return null; 
        }

        /// <summary>
        /// Location is in window coordinates. When relativeTo is a visual with a presentation
        /// source, it is mapped from the root visual into that visual's space; otherwise it is
        /// returned unchanged.
        /// </summary>
        public override TouchPoint GetTouchPoint(IInputElement relativeTo)
        {
            Point p = Location;

            if (relativeTo is Visual)
            {
                Visual v = (Visual)relativeTo;
                PresentationSource source = PresentationSource.FromVisual(v);
                if (source != null)
                    p = source.RootVisual.TransformToDescendant(v).Transform(p);
               
            }

            TouchPoint tPoint = new TouchPoint(this, p, new Rect(p, new Point(5.0,5.0)), LastAction);
            return tPoint; 
        }
    }
}
